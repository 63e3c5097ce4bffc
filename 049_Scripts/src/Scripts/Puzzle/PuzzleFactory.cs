namespace Puzzle
{
    using UnityEngine;

    public class PuzzleFactory : MonoBehaviour
    {
        // Adjustments to the puzzle guide to make it fit the tray. These values have been acquired through visual observation.
        private const float trayGuideScaleX = 1.18f;
        private const float trayGuideScaleY = 1.29f;
        private const float trayGuideOffsetX = -0.006f;
        private const float trayGuideOffsetY = 0.01f;

        private Vector3 colliderSize = new Vector3(0.4f, 0.02f, 0.4f);
        private bool areMeshesCreated = false;
        public bool AreMeshesCreated {
            get { return areMeshesCreated; }
            set { areMeshesCreated = value; }
        }
        public Vector3 ColliderSize {
            get { return colliderSize; }
            set { colliderSize = value; }
        }

        private GameObject[] pieces;
        internal GameObject[] Pieces { get { return pieces; } }
        // Loading related variables
        private float loadClock;
        /// <summary>
        /// Pieces loaded per second by PuzzleUploadGraphicsGpu.
        /// </summary>
        private float loadFrequency = 25f;
        private int loadCountdown;

        // Variables to fill the puzzle with.
        // 0xX: Index of the the puzzle for which to choose the typedata image
        private int typeIndex;
        private PuzzleMaterials puzzleBinaries;
        // For the guide, the background itself, alpha blended to precede green.
        private GameObject guideObject;
        private MeshFilter guideFilter;
        private MeshRenderer guideRenderer;
        // The guide, containing a black transparent texture on top
        private GameObject creviceObject;
        private MeshFilter creviceFilter;
        private MeshRenderer creviceRenderer;
        // Tray assets
        private GameObject trayObject;
        private MeshFilter trayFilter;
        private MeshRenderer trayRenderer;
        private Mesh quadMesh;
        private Bounds guideBounds;
        private Vector2 guideScale;
        private PieceData pieceData;
        private GameObject pieceObject;
        private GameObject sourceObject;
        private TypeData clusterData;
        private MeshFilter pieceFilter;
        private MeshRenderer pieceRenderer;
        private BoxCollider pieceCollider;
        private ImageLink imageKeeper;
        private Vector3[] vertices;
        private Vector2[] uv;
        private int[] triangles;

        private void Update()
        {
            PuzzleUploadGraphicsGpu();
            MultiTouchSet(true);
        }

        public void PuzzleSetupPieces(GameObject[] piecesIn, GameObject clusterIn, int index)
        {
            if(clusterIn == null)
            {
                throw new System.ArgumentNullException("clusterIn");
            }
            else if (piecesIn == null)
            {
                throw new System.ArgumentNullException("piecesIn");
            }
            // Current (provided) setup
            pieces = piecesIn;
            // Each piece loads over later frames in Update, not here.
            loadCountdown = pieces.Length;
            // Only logged; with zero pieces nothing loads.
            if (loadCountdown == 0) { Debug.LogError("PuzzleSetupPieces() was provided a zero length array, it should be at least 4.\n"); }
            var clusterTransform = clusterIn.transform;
            if(clusterTransform.childCount > 0)
            {
                var childObject = clusterTransform.GetChild(0);
                // See if it has a reference direct to data
                clusterData = childObject.GetComponent<TypeData>();
                if (!clusterData) { Debug.LogError("No TypeData component in cluster keeper.\n"); }
            }
            else
            {
                Debug.LogError("No TypeData children found on cluster keeper.", clusterTransform);
            }
            typeIndex = index;
        }

        // This overrides the puzzle image with a material. Only use this when the puzzle is the same
        public void PuzzleImageApply(Material imageMaterial)
        {
            PuzzleImageApply(imageMaterial.mainTexture);
        }

        public void PuzzleImageApply(GameObject imageObject, int imageId, bool isRandomImage)
        {
            if(imageObject == null)
            {
                // This is the best possible error message I've come up with that sounds sensible to the programmer.
                throw new System.ArgumentNullException("imageObject");
            }
            if (imageObject.transform.childCount > 0)
            {
                var childObject = imageObject.transform.GetChild(0);
                // See if it has a reference direct to data
                imageKeeper = childObject.GetComponent<ImageLink>();
                // The int overload of Random.Range excludes the max, so the id is always a valid
                // index.
                if (isRandomImage) { imageId = UnityEngine.Random.Range(0, imageKeeper.PuzzleImages.Length); }
                else if (imageId >= imageKeeper.PuzzleImages.Length)
                {
                    Debug.LogError("Provided image ID is out of range");
                }
            }
            else
            {
                Debug.LogError("Image object doesn't have any ImageLink children.", imageObject);
            }
            PuzzleImageApply(imageKeeper.PuzzleImages[imageId]);
        }

        private void PuzzleImageApply(Texture texture)
        {
            // Reset so the guide half-extents come only from the current cluster's pieces; maxima
            // below zero stay at zero.
            guideScale = Vector2.zero;
            // Change the actual piece appearance, and find out the guide dimensions.
            ApplyImageToPuzzlePieces(texture);
            ApplyImageToPuzzleGuide(texture);
        }

        private void ApplyImageToPuzzlePieces(Texture texture)
        {
            // Needs PuzzleSetupPieces and PuzzleBinariesReference to have run first, for pieces,
            // clusterData and typeIndex.
            for (int i = pieces.Length, j = 0; j < i; j++)
            {
                pieceRenderer = pieces[j].GetComponent<MeshRenderer>();
                // Renderer.material gives each piece its own material instance, so the texture
                // does not leak onto the shared asset.
                pieceRenderer.material.SetTexture("_MainTex", texture);
                // Get the source texture for the guide. It will take pieces to get bounding box using their renderers, but this is insane inefficient.
                var clusterLocal = clusterData.Clusters[typeIndex];
                if (clusterLocal.transform.childCount > j)
                {
                    var childTransform = clusterLocal.transform.GetChild(j);
                    var childRenderer = childTransform.GetComponent<MeshRenderer>();
                    guideBounds = childRenderer.bounds;
                    // Turned into factory space because the guide quad is a child of the factory.
                    // Factory z becomes the guide's y half-extent.
                    var maxBounds = transform.InverseTransformPoint(guideBounds.max);
                    if(maxBounds.z > guideScale.y)
                    {
                        guideScale.y = maxBounds.z;
                    }
                    if(maxBounds.x > guideScale.x)
                    {
                        guideScale.x = maxBounds.x;
                    }
                }
                else
                {
                    Debug.LogErrorFormat(clusterLocal, "Puzzle cluster doesn't contain a child for piece index {0}.", j);
                }
            }
        }

        private void ApplyImageToPuzzleGuide(Texture texture)
        {
            guideObject = new GameObject("__guide");
            // Reference the factory as the parent, rather than the return reference (for some reason it isn't null at this point...?). This is for mesh manipulation
            guideObject.transform.parent = transform;
            // The guide sits 0.011 below the tray, which stays at local y 0, so the tray draws
            // above it.
            guideObject.transform.localPosition = new Vector3(0, -0.011f, 0);
            guideFilter = guideObject.AddComponent<MeshFilter>();
            guideRenderer = guideObject.AddComponent<MeshRenderer>();
            guideRenderer.material = puzzleBinaries.Materials[2];
            guideRenderer.material.SetTexture("_MainTex", texture);
            // Prepare the guide for the puzzle
            PrepareRendererForPuzzle(guideRenderer);
            // The quad is built only once, from the first guideScale. Its vertices stay in the
            // field for InitializeTray to rescale.
            if (quadMesh == null)
            {
                quadMesh = new Mesh();
                vertices = new[]
                {
                    new Vector3(-guideScale.x,0,-guideScale.y),
                    new Vector3(-guideScale.x,0,guideScale.y),
                    new Vector3(guideScale.x,0,guideScale.y),
                    new Vector3(guideScale.x,0,-guideScale.y)
                };
                quadMesh.vertices = vertices;

                // Vertex 0 (-x,-z) maps to UV (1,1) and vertex 2 (+x,+z) to (0,0), so the image is
                // mirrored on both axes compared with the quad axes.
                uv = new[]
                {
                    new Vector2 (1, 1),
                    new Vector2 (1, 0),
                    new Vector2 (0, 0),
                    new Vector2 (0, 1)
                };
                quadMesh.uv = uv;

                // Both triangles wind clockwise when seen from above, so the quad faces +y and
                // shows from above.
                triangles = new[]
                {
                    3, 1, 2,
                    3, 0, 1
                };
                quadMesh.triangles = triangles;
            }
            // Apply the mesh to the filter
            guideFilter.mesh = quadMesh;

            // start the crevice and tray initalizations
            InitializeCrevice(guideObject.transform.localPosition.y);
            InitializeTray();
        }

        private void InitializeCrevice(float guideHeight)
        {
            creviceObject = new GameObject("__guideCrevice");
            // Reference the factory as the parent, rather than the return reference (for some reason it isn't null at this point...?), just for consistency. Makes mesh manipulation possible as well
            creviceObject.transform.parent = transform;
            creviceObject.transform.localPosition = new Vector3(0, guideHeight, 0);
            creviceFilter = creviceObject.AddComponent<MeshFilter>();
            // Reference the same mesh as the guide, so we don't need to manipulate this mesh
            creviceFilter.mesh = quadMesh;
            // Initialize a renderer
            creviceRenderer = creviceObject.AddComponent<MeshRenderer>();
            creviceRenderer.material = puzzleBinaries.MaterialGuideCrevices;
            // The crevice texture comes from the cluster data for typeIndex, not from the applied
            // image.
            creviceRenderer.material.SetTexture("_MainTex", clusterData.PuzzleImages[typeIndex]);
            // Prepare the guide for the puzzle
            PrepareRendererForPuzzle(creviceRenderer);
        }

        private void InitializeTray()
        {
            // Cloning the crevice brings over its MeshFilter and MeshRenderer, which are then
            // repointed below.
            trayObject = Instantiate(creviceObject);
            trayObject.name = "__tray";
            // Reference the factory as the parent, rather than the return reference, just for consistency. Makes mesh manipulation possible as well.
            trayObject.transform.parent = transform;
            trayObject.transform.localPosition = Vector3.zero;
            trayRenderer = trayObject.GetComponent<MeshRenderer>();
            trayRenderer.material = puzzleBinaries.MaterialTray;
            trayRenderer.material.SetTexture("_MainTex", puzzleBinaries.BorderTextures[0]);
            trayFilter = trayObject.GetComponent<MeshFilter>();
            // This time, copy quad mesh of the guide, and adjust the new mesh. As this will be displayed on top of the upcoming guide, but without a clip texture on top of it.
            quadMesh = trayFilter.mesh;
            // Define the adjustment multiplier
            var trayGuideAdjustment = new Vector2(trayGuideScaleX, trayGuideScaleY);
            // Apply the mesh multiplier and the new adjustments
            vertices[0].x = -guideScale.x * trayGuideAdjustment.x + trayGuideOffsetX;
            vertices[0].z = -guideScale.y * trayGuideAdjustment.y + trayGuideOffsetY;
            vertices[1].x = -guideScale.x * trayGuideAdjustment.x + trayGuideOffsetX;
            vertices[1].z = guideScale.y * trayGuideAdjustment.y + trayGuideOffsetY;
            vertices[2].x = guideScale.x * trayGuideAdjustment.x + trayGuideOffsetX;
            vertices[2].z = guideScale.y * trayGuideAdjustment.y + trayGuideOffsetY;
            vertices[3].x = guideScale.x * trayGuideAdjustment.x + trayGuideOffsetX;
            vertices[3].z = -guideScale.y * trayGuideAdjustment.y + trayGuideOffsetY;
            quadMesh.vertices = vertices;
            trayFilter.mesh = quadMesh;
        }

        // Materials are just not working.  If there's no way to make it move automagically I probably will need to put it into the other script.
        public void PuzzleBinariesReference(GameObject binariesObject)
        {
            if(binariesObject == null)
            {
                throw new System.ArgumentNullException("binariesObject");
            }
            // Only the first child is checked for PuzzleMaterials.
            if(binariesObject.transform.childCount > 0)
            {
                var childObject = binariesObject.transform.GetChild(0);
                // See if it has a reference direct to data
                puzzleBinaries = childObject.GetComponent<PuzzleMaterials>();
            }
            else
            {
                Debug.LogError("Binaries object has no PuzzleMaterials child.", binariesObject);
            }
        }

        // Initialize the puzzle in Update, to please the Unity GPU wizards, as they need to meddle with your meshes.
        private void PuzzleUploadGraphicsGpu()
        {
            // This script should only use the 3D Mesh references that have been provided by the page controller.
            // So, don't add any meshes here afterall.
            if (loadCountdown > 0)
            {
                // loadClock gains loadFrequency per second, so about 25 pieces load per second; a
                // long frame can load several pieces in one pass of the while loop.
                loadClock += Time.deltaTime * loadFrequency;
                while (loadClock >= 1.0f)
                {
                    loadClock -= 1.0f;
                    loadCountdown -= 1;
                    if (loadCountdown >= 0)
                    {
                        // loadCountdown is already decremented here, so with 4 pieces the
                        // countdown goes 3, 2, 1, 0 and index goes 0, 1, 2, 3.
                        var index = pieces.Length - loadCountdown - 1;      // just a substraction to use ascending order onward from index 0.
                        pieceObject = pieces[index];
                        // Index 0 becomes "__PuzzlePiece_01", so names run from 01 and sort by
                        // load order.
                        pieceObject.name = string.Format("__PuzzlePiece_{0}", (index + 1).ToString("D2"));
                        pieceData = pieceObject.GetComponent<PieceData>();
                        if (!pieceData) { Debug.LogError("Missing PuzzlePieceData.cs component, piece prefab is incomplete\n"); }
                        var clusterLocal = clusterData.Clusters[typeIndex];
                        // Get the mesh (located on a child from this index), this second transform is the piece
                        if(clusterLocal.transform.childCount > index)
                        {
                            var childTransform = clusterLocal.transform.GetChild(index);
                            sourceObject = childTransform.gameObject;
                        }
                        else
                        {
                            Debug.LogErrorFormat(clusterLocal, "Puzzle cluster doesn't contain a child for piece index {0}.", index);
                        }
                        // Set the destination from the source piece
                        pieceData.PieceDestination = sourceObject.transform.position;
                        // Pass the mesh data to the object components
                        pieceFilter = pieceObject.AddComponent<MeshFilter>();
                        // Reading MeshFilter.mesh after this gives the piece its own copy of the
                        // shared mesh, so the rename below leaves the source mesh's name as it
                        // was.
                        pieceFilter.mesh = sourceObject.GetComponent<MeshFilter>().sharedMesh;
                        pieceFilter.mesh.name = "__puzzlePiece";
                        // Add in a renderer, with one material instance, as we are going to differentiate them by their material data (like which image).
                        pieceRenderer = pieceObject.AddComponent<MeshRenderer>();
                        if (!puzzleBinaries) { Debug.LogWarning("Puzzle various binaries has not been loaded yet. Materials will be wrong\n"); }
                        else
                        {
                            pieceRenderer.material = puzzleBinaries.MaterialPieces;
                        }
                        PrepareRendererForPuzzle(pieceRenderer);
                        // And finally any physics. Collision check will be project wide, so don't assume we need a rigidbody as well. This will remain post basic proto though, where each box collider shape will need to be the shape of the mesh.
                        pieceCollider = pieceObject.AddComponent<BoxCollider>();
                        pieceCollider.size = colliderSize;
                        // Align the collider with the meshes origin
                        pieceCollider.center = Vector3.zero;
                    }
                }
                // Runs once, on the pass where the last piece loads. With a zero-length array the
                // outer check never passes, so AreMeshesCreated stays false.
                if (!areMeshesCreated && loadCountdown <= 0)
                {
                    areMeshesCreated = true;
                    // We are setting this when an array issue occurs, prevent to load more pieces.
                    loadCountdown = 0;
                }
            }
        }

        /// <summary>
        /// Shadows, reflection probes and light probes are all off, so every puzzle surface ignores
        /// scene lighting probes.
        /// </summary>
        private void PrepareRendererForPuzzle(Renderer renderer)
        {
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            renderer.receiveShadows = false;
            renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        }

        private void OnDestroy()
        {
            if (quadMesh != null)
            {
                // A Mesh made with new is not freed with its GameObject, so it is destroyed here.
                Destroy(quadMesh);
                quadMesh = null;
            }
            // Turns multi-touch off again when the factory goes away.
            MultiTouchSet(false);
        }

        private void MultiTouchSet(bool isMultiTouchActive)
        {
            // Writes only when the current setting differs. Update calls this every frame, so the
            // property is not set again each frame.
            if (Input.touchSupported && Input.multiTouchEnabled == !isMultiTouchActive)
            {
                // This should only be called once per state change
                Input.multiTouchEnabled = isMultiTouchActive;
            }
        }
    }
}
