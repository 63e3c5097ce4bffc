/*
 * Merges every SkinnedMeshRenderer found under a source prefab into one skinned mesh on a copied
 * skeleton. It then shows only the triangles of the parts flagged active. CharacterCreate runs the
 * build: CharacterBonesUpdate collects the bone names the meshes use and the ones to strip,
 * CharacterPartsFindAll sizes the buffers, and then vertices, UVs, weights and bindposes are
 * copied with bone indices remapped to one shared list. The serialized hidden arrays keep that
 * built data. Each frame, Update calls CharacterPartsCheck, which rewrites the index buffer from
 * partsTriMap ranges only when active flags change or a rebuild is forced. Fur is driven through
 * furRef after body changes and whenever IsFurApplied flips.
 */
using UnityEngine;

namespace Character
{
    public class CharacterManager : MonoBehaviour
    {
        [SerializeField, Tooltip("The source prefab of this character composition.")]
        private GameObject source;
        [SerializeField, Tooltip("An exclusion texture that map unused/used vertices.")]
        private Texture2D furExclude;
        [SerializeField, HideInInspector]
        private string nameBuffer = "Bip001";
        [SerializeField, HideInInspector]
        private Vector3[] vertices;
        [SerializeField, HideInInspector]
        private Vector3[] normals;
        [SerializeField, HideInInspector]
        private Vector2[] uv;
        [SerializeField, HideInInspector]
        private Matrix4x4[] bindposes;
        [SerializeField, HideInInspector]
        private BoneWeight[] boneWeights;
        [SerializeField, HideInInspector]
        private SkinnedMeshRenderer[] sourceRend;
        [SerializeField, Tooltip("Maxium triangles rendered on body, requires prepare.")]
        private int trianglesMaxCharacter = 4000;

        /// <summary>
        /// Maps a renderer's local bone index to its position in goodBones; it is not serialized
        /// and is allocated only by CharacterPartsFindAll.
        /// </summary>
        private int[] boneIndexBuffer;
        private GameObject skeleton;
        [SerializeField, HideInInspector]
        private int[] partsTriMap;
        [SerializeField, HideInInspector]
        private string[] goodBones;
        [SerializeField, HideInInspector]
        private string[] partNames;
        [SerializeField, HideInInspector]
        private bool isPrepared = false;
        [SerializeField, HideInInspector]
        private CharacterFur furRef;
        [SerializeField, HideInInspector]
        private GameObject character;
        [SerializeField, HideInInspector]
        private int[] triangles;
        [SerializeField, Tooltip("Bones that aren't removed when rebuilding the rig.")]
        private string[] includedBones;
        [SerializeField, Tooltip("Bones that will be removed from the final rig.")]
        private string[] badBones;
        [SerializeField, Tooltip("The character material.")]
        private Material characterMat;
        [SerializeField, Tooltip("List of active parts, can be interacted with.")]
        private bool[] isPartActive;
        [SerializeField, Tooltip("Main controller for fur activation.")]
        private bool isFurApplied = true;
        [SerializeField, Tooltip("The material applied to this characters fur.")]
        private Material furMat;
        [SerializeField, Tooltip("Maxium triangles rendered on fur, requires prepare.")]
        private int trianglesMaxFur = 10000;

        public GameObject Source
        {
            get { return source; }
        }

        public Texture2D FurExclude
        {
            get { return furExclude; }
        }

        public string NameBuffer
        {
            get { return nameBuffer; }
        }

        public GameObject Character
        {
            get { return character; }
        }

        public Material CharacterMat
        {
            get { return characterMat; }
        }

        public bool IsPrepared
        {
            get { return isPrepared; }
            set { isPrepared = value; }
        }

        public CharacterFur FurRef
        {
            get { return furRef; }
            set { furRef = value; }
        }

        public bool[] IsPartActive
        {
            get { return isPartActive; }
            set { isPartActive = value; }
        }

        public bool IsFurApplied
        {
            get { return isFurApplied; }
        }

        public Material FurMat
        {
            get { return furMat; }
        }

        public int TrianglesMaxFur
        {
            get { return trianglesMaxFur; }
        }

        public string[] GoodBones
        {
            get { return goodBones; }
        }

        public Mesh TargetMesh
        {
            get { return targetMesh; }
        }

        /// <summary>
        /// Flips one part's flag; an out-of-range index changes nothing but still runs the change
        /// check.
        /// </summary>
        public void PartToggle(int partIndex)
        {
            if (partIndex < isPartActive.Length && partIndex >= 0)
            {
                this.isPartActive[partIndex] = !this.isPartActive[partIndex];
            }

            CharacterPartsCheck();
        }

        /// <summary>
        /// Depth-first search that includes obj itself and skips inactive children; returns the
        /// first exact name match, or null when there is none.
        /// </summary>
        public GameObject FindInObject(GameObject obj, string search)
        {
            GameObject result = null;

            Transform[] children = obj.GetComponentsInChildren<Transform>();
            int length = children.Length;
            for (int ii = 0; ii < length; ++ii)
            {
                if (children[ii].name == search)
                {
                    result = children[ii].gameObject;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares the active flags with the copy kept from the last call and rebuilds the body
        /// indices when any differ or isForced is set. It also mirrors IsFurApplied onto the fur
        /// object when it changed; isFurAppliedLast starts false, so with fur applied the first
        /// call activates and updates it.
        /// </summary>
        public void CharacterPartsCheck(bool isForced)
        {
            // Scan to see if there are changes.
            if (this.isPartActiveLast == null || this.isPartActiveLast.Length < 1 ||
                this.isPartActiveLast.Length != this.isPartActive.Length)
            {
                // A fresh copy is all false, so every part already active counts as changed on the
                // first call or after the part count changes.
                this.isPartActiveLast = new bool[this.isPartActive.Length];
            }
            bool isDirty = false;

            int length = this.isPartActive.Length;
            for (int ii = 0; ii < length; ++ii)
            {
                if (this.isPartActiveLast[ii] != this.isPartActive[ii])
                {
                    this.isPartActiveLast[ii] = this.isPartActive[ii];
                    isDirty = true;
                }
            }

            // Check where any changes occured.
            if (isDirty || isForced)
            {
                // CharacterUpdate also updates the fur, so a change to both parts and fur state in
                // one call updates the fur twice.
                CharacterUpdate(isForced);
            }

            // Check to see if the fur is applied state changed.
            if (this.isFurAppliedLast != this.IsFurApplied)
            {
                this.isFurAppliedLast = this.IsFurApplied;

                this.furRef.Fur.SetActive(this.IsFurApplied);

                // Hiding the fur only deactivates its object; FurUpdate runs only when the fur is
                // being shown.
                if (this.IsFurApplied)
                {
                    this.furRef.FurUpdate(this, isForced);
                }
            }
        }

        public void CharacterPartsCheck()
        {
            CharacterPartsCheck(false);
        }

        private void Update()
        {
            // The flag is set by CharacterBonesUpdate and saved with the component; until then
            // this error is logged every frame.
            if (!this.isPrepared)
            {
                Debug.LogErrorFormat("Character \"{0}\" is not prepared correctly.\n", base.name);
                return;
            }

            CharacterPartsCheck();
        }

        /// <summary>
        /// Rebuilds the fixed-size index buffer from the active parts' ranges and assigns it to the
        /// mesh. Example: with partsTriMap {0, 300, 900} and 1200 triangle indices, an active part
        /// 1 copies indices 300 to 899 (600 values) and part 2 copies 900 to 1199.
        /// </summary>
        private void CharacterUpdate(bool isForced)
        {
            if (this.trianglesApplied == null || this.trianglesApplied.Length < 1)
            {
                // trianglesApplied is not serialized, so it is recreated here when missing; only
                // CharacterPartsFindAll replaces an existing buffer.
                this.trianglesApplied = new int[(this.trianglesMaxCharacter * 3)];
            }

            // Check to see if target mesh exists, if not, setup it.
            if (!targetMesh)
            {
                // The mesh reference is not serialized either, so it is taken back from the
                // renderer that CharacterCreate built.
                targetMesh = character.GetComponent<SkinnedMeshRenderer>().sharedMesh;
            }

            this.error = "";

            int index = 0;
            int max = this.isPartActive.Length;
            for (int ii = 0; ii < max; ++ii)
            {
                if (this.isPartActive[ii])
                {
                    int start = ii > 0 ? this.partsTriMap[ii] : 0;
                    int end = ii + 1 < max ? this.partsTriMap[ii + 1] : triangles.Length;
                    int triCount = (end - start);

                    // The test is strict, so the copied total always stays below the buffer
                    // length: with 4000 triangles (12000 slots), parts totalling exactly 12000
                    // indices are refused.
                    if ((index + triCount) < this.trianglesApplied.Length)
                    {
                        for (int jj = this.partsTriMap[ii]; jj < end; ++jj)
                        {
                            this.trianglesApplied[index] = triangles[jj];
                            ++index;
                        }
                    }
                    else
                    {
                        this.error = string.Format("Character \"{0}\" requires a greater triangle buffer. Forcing pink!\n", this.name);
                        // On overflow the remaining parts are skipped and the renderer's material
                        // is cleared, as the logged message describes.
                        character.GetComponent<SkinnedMeshRenderer>().material = null;
                        break;
                    }
                }
            }

            if (this.error.Length > 0)
            {
                Debug.LogWarning(this.error);
            }

            // Example: if the last call filled 900 slots and this one fills 600, slots 600 to 899
            // become 0, which gives triangles with three equal indices and no area.
            if (index < this.indicesUsed)
            {
                for (int jj = index; jj < this.indicesUsed; ++jj)
                {
                    this.trianglesApplied[jj] = 0;
                }
            }
            this.indicesUsed = index;

            // The whole buffer is assigned every time, so the mesh always carries
            // trianglesMaxCharacter triangles, with the unused ones degenerate.
            this.targetMesh.triangles = this.trianglesApplied;

            // Update the fur.
            if (furRef)
            {
                furRef.FurUpdate(this, isForced);
            }
        }

        /// <summary>
        /// Rebuilds the composed character from scratch, destroying any earlier skeleton and
        /// __character child first. The order matters: the bone lists must exist before
        /// CharacterPartsFindAll sizes bindposes and boneIndexBuffer, and badBones must exist
        /// before the copied skeleton is pruned.
        /// </summary>
        public void CharacterCreate()
        {
            this.CharacterBonesUpdate();
            this.CharacterPartsFindAll();

            if (!this.skeleton)
            {
                this.skeleton = FindInObject(base.gameObject, this.nameBuffer);
            }

            if (this.skeleton)
            {
                // DestroyImmediate removes the object at once and also works outside play mode.
                DestroyImmediate(this.skeleton);
            }

            // Only the source's skeleton hierarchy is copied; the meshes go into a new renderer
            // created below.
            this.skeleton = Object.Instantiate(FindInObject(this.source, this.nameBuffer), base.transform);
            this.skeleton.name = this.nameBuffer;
            Transform[] bones = this.skeleton.GetComponentsInChildren<Transform>();

            if (!this.character)
            {
                this.character = FindInObject(base.gameObject, "__character");
            }

            if (this.character)
            {
                DestroyImmediate(this.character);
            }

            this.character = new GameObject("__character");
            this.character.transform.parent = base.transform;

            SkinnedMeshRenderer body = character.AddComponent<SkinnedMeshRenderer>();
            body.quality = SkinQuality.Bone4;
            body.sharedMaterial = characterMat;
            body.rootBone = FindInObject(this.skeleton, "Bip001 Pelvis").transform;
            body.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            body.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            body.receiveShadows = false;

            targetMesh = new Mesh();
            // The index buffer of this mesh is rewritten whenever parts change, which MarkDynamic
            // is meant for.
            targetMesh.MarkDynamic();
            targetMesh.name = "__mesh";

            int nt = bones.Length;
            string lastName = "";
            string parent = "";
            for (int ii = 0; ii < nt; ++ii)
            {
                // Children follow their parent in this array, so destroying a bad parent leaves
                // its children as destroyed objects that test false. Reaching one stops pruning
                // with this error, and later bones are not checked.
                if (!bones[ii])
                {
                    Debug.LogErrorFormat("Ops, you removed a parent bone. Probably \"{0}\", try adding it to the included bones list.\n", parent);
                    break;
                }

                lastName = bones[ii].name;
                parent = lastName;
                int nb = this.badBones.Length;
                for (int jj = 0; jj < nb; ++jj)
                {
                    if (lastName == this.badBones[jj])
                    {
                        DestroyImmediate(bones[ii].gameObject);
                        break;
                    }
                }
            }

            nt = this.goodBones.Length;
            Transform[] gBoneTrans = new Transform[nt];
            // gBoneTrans follows goodBones order, which matches the remapped weight indices
            // written below.
            for (int ii = 0; ii < nt; ++ii)
            {
                gBoneTrans[ii] = FindInObject(this.skeleton, this.goodBones[ii]).transform;
            }

            nt = this.isPartActive.Length;
            this.partsTriMap = new int[nt];

            int index = 0;
            int indexTri = 0;
            for (int ii = 0; ii < nt; ++ii)
            {
                CharacterPart cp = this.sourceRend[ii].GetComponent<CharacterPart>();

                Vector2 atlasSlots = cp.AtlasSlots;
                Vector2 atlasOffset = cp.AtlasOffset;

                // Adjust offset for border.
                Vector2 atlasUnit = new Vector2(1.0f / (float)atlasSlots.x, 1.0f / (float)atlasSlots.y);
                // Example: slots (4, 4) and offset (2, 1) give atlasUnit (0.25, 0.25) and an
                // adjusted offset of (2.25, 1.75); each UV is then scaled by atlasUnit and shifted
                // by that offset.
                atlasOffset.x += atlasUnit.x * (atlasOffset.x - 1);
                atlasOffset.y += atlasUnit.y * (atlasSlots.y - atlasOffset.y);

                // The part's start is recorded before its indices are appended.
                this.partsTriMap[ii] = indexTri;

                Mesh mesh = this.sourceRend[ii].sharedMesh;
                int[] loadedTriangles = mesh.triangles;

                int nl = mesh.triangles.Length;
                for (int jj = 0; jj < nl; ++jj)
                {
                    // index counts the vertices merged so far, so local ids move into the combined
                    // array; after a 100-vertex part, local index 5 becomes 105.
                    this.triangles[indexTri] = loadedTriangles[jj] + index;
                    ++indexTri;
                }

                Vector3[] loadedVertices = mesh.vertices;
                Vector3[] loadedNormals = mesh.normals;
                Vector2[] loadedUV = mesh.uv;
                Transform[] loadedBones = this.sourceRend[ii].bones;
                BoneWeight[] loadedWeights = mesh.boneWeights;
                Matrix4x4[] loadedBindposes = mesh.bindposes;

                // Remapping bones and bindposes.
                nl = loadedBones.Length;
                // Each name here appears in goodBones, because CharacterBonesUpdate built that
                // list from these same renderers.
                for (int jj = 0; jj < nl; ++jj)
                {
                    string boneName = loadedBones[jj].name;
                    int ng = this.goodBones.Length;
                    for (int kk = 0; kk < ng; ++kk)
                    {
                        if (boneName == this.goodBones[kk])
                        {
                            boneIndexBuffer[jj] = kk;
                            break;
                        }
                    }
                }

                for (int jj = 0; jj < nl; ++jj)
                {
                    // Bindposes are stored by shared index, so when parts share a bone, the last
                    // part's bindpose is kept.
                    bindposes[boneIndexBuffer[jj]] = loadedBindposes[jj];
                }

                nl = mesh.vertexCount;
                for (int jj = 0; jj < nl; ++jj)
                {
                    this.vertices[index] = loadedVertices[jj];

                    this.normals[index] = loadedNormals[jj];

                    // Calculate offsets.
                    BoneWeight weightsBuffer = loadedWeights[jj];
                    // Weights refer to this renderer's own bone list; remapping makes them index
                    // gBoneTrans instead.
                    weightsBuffer.boneIndex0 = boneIndexBuffer[weightsBuffer.boneIndex0];
                    weightsBuffer.boneIndex1 = boneIndexBuffer[weightsBuffer.boneIndex1];
                    weightsBuffer.boneIndex2 = boneIndexBuffer[weightsBuffer.boneIndex2];
                    weightsBuffer.boneIndex3 = boneIndexBuffer[weightsBuffer.boneIndex3];
                    boneWeights[index] = weightsBuffer;

                    this.uv[index].x = (loadedUV[jj].x * atlasUnit.x) + atlasOffset.x;
                    this.uv[index].y = (loadedUV[jj].y * atlasUnit.y) + atlasOffset.y;

                    ++index;
                }
            }

            // Triangles are not set here; CharacterUpdate assigns them from the active parts.
            targetMesh.vertices = this.vertices;
            targetMesh.normals = this.normals;
            targetMesh.uv = this.uv;
            body.bones = gBoneTrans;
            targetMesh.bindposes = this.bindposes;
            targetMesh.boneWeights = this.boneWeights;

            targetMesh.RecalculateBounds();
            body.sharedMesh = targetMesh;

            Animator animator = base.gameObject.GetComponent<Animator>();
            if (!animator)
            {
                animator = base.gameObject.AddComponent<Animator>();
            }

            animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            // The first Animator under source supplies the controller and avatar; index 0 throws
            // if source has none.
            Animator srcAnimator = this.source.GetComponentsInChildren<Animator>()[0];

            animator.runtimeAnimatorController = srcAnimator.runtimeAnimatorController;
            animator.avatar = srcAnimator.avatar;
        }

        /// <summary>
        /// Sets goodBones to the deduplicated bone names of the source renderers. Sets badBones to
        /// every transform under the source skeleton root that is in neither goodBones nor
        /// includedBones, then marks the component prepared.
        /// </summary>
        public void CharacterBonesUpdate()
        {
            this.sourceRend = this.source.GetComponentsInChildren<SkinnedMeshRenderer>();

            // Always keep the root bone.
            if (this.includedBones.Length < 1)
            {
                this.includedBones = new string[1];
                this.includedBones[0] = this.nameBuffer;
            }

            // First, count total bones are here.
            int length = this.sourceRend.Length;
            int nBones = 0;
            for (int ii = 0; ii < length; ++ii)
            {
                nBones += this.sourceRend[ii].bones.Length;
            }
            // nBones counts a shared bone once per renderer, so it is only an upper bound; only
            // the first index entries are kept.
            string[] bones = new string[nBones];

            int index = 0;
            for (int ii = 0; ii < length; ++ii)
            {
                Transform[] loadedBones = this.sourceRend[ii].bones;
                int nl = loadedBones.Length;
                for (int jj = 0; jj < nl; ++jj)
                {
                    bool hasBone = false;
                    // Linear scan of the names kept so far, so duplicates across renderers are
                    // kept once, in first-seen order.
                    for (int kk = 0; kk < index; ++kk)
                    {
                        if (bones[kk] == loadedBones[jj].name)
                        {
                            hasBone = true;
                            break;
                        }
                    }

                    if (!hasBone)
                    {
                        bones[index] = loadedBones[jj].name;
                        ++index;
                    }
                }
            }

            this.goodBones = new string[index];
            for (int ii = 0; ii < index; ++ii)
            {
                this.goodBones[ii] = bones[ii];
            }

            // Find if we have any bones out of the good list.
            Transform[] allBones = FindInObject(this.source, this.nameBuffer).GetComponentsInChildren<Transform>();
            length = allBones.Length;
            bones = new string[length];
            string boneName = "";
            index = 0;
            for (int ii = 0; ii < length; ++ii)
            {
                boneName = allBones[ii].name;
                int nl = this.goodBones.Length;
                bool hasBone = false;
                for (int jj = 0; jj < nl; ++jj)
                {
                    if (this.goodBones[jj] == boneName)
                    {
                        hasBone = true;
                        break;
                    }
                }

                nl = includedBones.Length;
                for (int jj = 0; jj < nl; ++jj)
                {
                    if (includedBones[jj] == boneName)
                    {
                        hasBone = true;
                        break;
                    }
                }

                if (!hasBone)
                {
                    bones[index] = boneName;
                    ++index;
                }
            }

            this.badBones = new string[index];

            for (int ii = 0; ii < index; ++ii)
            {
                this.badBones[ii] = bones[ii];
            }

            isPrepared = true;
        }

        /// <summary>
        /// Sizes every build buffer from the totals of all source meshes and reloads each part's
        /// active flag from its CharacterPart, which discards current toggles. It needs goodBones
        /// already set.
        /// </summary>
        private void CharacterPartsFindAll()
        {
            this.sourceRend = this.source.GetComponentsInChildren<SkinnedMeshRenderer>();

            int vertexCount = 0;
            int triCount = 0;
            int rendCount = this.sourceRend.Length;

            this.isPartActive = new bool[rendCount];
            this.partNames = new string[rendCount];
            for (int ii = 0; ii < rendCount; ++ii)
            {
                Mesh m = this.sourceRend[ii].sharedMesh;
                vertexCount += m.vertexCount;
                triCount += m.triangles.Length;

                CharacterPart cp = this.sourceRend[ii].GetComponent<CharacterPart>();
                this.isPartActive[ii] = cp.IsPartActive;
                this.partNames[ii] = cp.name;
            }

            this.vertices = new Vector3[vertexCount];
            this.normals = new Vector3[vertexCount];
            this.bindposes = new Matrix4x4[this.goodBones.Length];
            this.uv = new Vector2[vertexCount];
            this.triangles = new int[triCount];
            // Replacing the buffer here is what makes a changed trianglesMaxCharacter take effect.
            this.trianglesApplied = new int[(this.trianglesMaxCharacter * 3)];
            this.boneWeights = new BoneWeight[vertexCount];
            this.boneIndexBuffer = new int[this.goodBones.Length];
        }

        /// <summary>
        /// Not serialized; CharacterUpdate recovers it from the renderer when it is null.
        /// </summary>
        private Mesh targetMesh;
        private int[] trianglesApplied;
        /// <summary>
        /// Number of slots filled by the last CharacterUpdate, used to clear leftovers when fewer
        /// are filled.
        /// </summary>
        private int indicesUsed;
        /// <summary>
        /// Flags seen on the last check; only differences from them trigger a rebuild.
        /// </summary>
        private bool[] isPartActiveLast;
        private string error;
        private bool isFurAppliedLast;
    }
}
