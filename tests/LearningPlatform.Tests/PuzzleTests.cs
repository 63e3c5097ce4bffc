/*
 * Builds a 2x2 jigsaw scene and tests the puzzle factory and logic on it. The factory takes the
 * materials and the cluster keeper, then gives the four pieces meshes, destinations and colliders
 * over several frames. It then applies a chosen image to the pieces and to the guide, crevice and
 * tray it creates under itself. PuzzleCompleteCheck is then checked against pieces placed just
 * inside and just outside their tolerance.
 */
using System;
using System.Linq;
using Puzzle;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// Scene set-up of the puzzle tests: a 2x2 jigsaw as its page holds it. The cluster keeper's first child holds the
    /// TypeData whose cluster has the four piece meshes (0.4 squares) at their places; the binaries object's first
    /// child holds the PuzzleMaterials; the image object's first child holds the ImageLink.
    /// </summary>
    sealed class PuzzleScene
    {
        public readonly PuzzleFactory Factory;
        public readonly PuzzleLogic Logic;
        public readonly GameObject[] Pieces;
        public readonly GameObject Cluster, ClusterKeeper, Binaries, Images;
        public readonly Texture2D Image = new Texture2D(4, 4) { name = "Picture" };
        public readonly Texture2D Guide = new Texture2D(4, 4) { name = "Guide" };
        public readonly Texture2D Border = new Texture2D(4, 4) { name = "Border" };

        public PuzzleScene()
        {
            // A 0.4 square in the XZ plane centred on the origin, made of two triangles.
            var mesh = new Mesh { name = "Piece", vertices = new[] { new Vector3(-0.2f, 0f, -0.2f), new Vector3(-0.2f, 0f, 0.2f), new Vector3(0.2f, 0f, 0.2f), new Vector3(0.2f, 0f, -0.2f) }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };
            Cluster = new GameObject("Cluster 2x2");
            for (int i = 0; i < 4; i++)
            {
                var place = new GameObject("Place " + i, typeof(MeshFilter), typeof(MeshRenderer));
                place.GetComponent<MeshFilter>().sharedMesh = mesh;
                place.transform.parent = Cluster.transform;
                // Place 0 lands at (-0.2, 0.2), 1 at (0.2, 0.2), 2 at (-0.2, -0.2) and 3 at (0.2,
                // -0.2), so the places cover -0.4 to 0.4 on both axes.
                place.transform.position = new Vector3(i % 2 == 0 ? -0.2f : 0.2f, 0f, i < 2 ? 0.2f : -0.2f);
            }
            ClusterKeeper = Keeper("Clusters", typeof(TypeData), ("clusters", new[] { Cluster }), ("puzzleImages", new[] { Guide }), ("pieceAmounts", new[] { 4 }));
            Material Named(string name) { return new Material(Shader.Find("Puzzle/" + name)); }
            Binaries = Keeper("Binaries", typeof(PuzzleMaterials), ("materials", new[] { Named("Tray"), Named("Pieces"), Named("Guide") }), ("borderTextures", new[] { Border }),
                ("materialPieces", Named("Pieces")), ("materialTray", Named("Tray")), ("materialGuide", Named("Guide")), ("materialGuideCrevices", Named("Crevices")));
            // Image sits at index 1, which is the index the test applies.
            Images = Keeper("Images", typeof(ImageLink), ("puzzleImages", new[] { new Texture2D(4, 4), Image }));
            Pieces = Enumerable.Range(0, 4).Select(i => new GameObject("Piece " + (i + 1), typeof(PieceData))).ToArray();
            // The pieces start at x 2 to 5, away from every destination, so the puzzle starts
            // incomplete.
            for (int i = 0; i < 4; i++) Pieces[i].transform.position = new Vector3(2f + i, 0f, -1f);
            var puzzle = new GameObject("Puzzle");
            Factory = puzzle.AddComponent<PuzzleFactory>();
            // Factory and logic share one object, whose transform is the parent of the guide,
            // crevice and tray.
            Logic = puzzle.AddComponent<PuzzleLogic>();
        }

        static GameObject Keeper(string name, Type dataType, params (string, object)[] fields)
        {
            var keeper = new GameObject(name);
            var data = new GameObject(name + " Data");
            data.transform.parent = keeper.transform;
            // The data component goes on the child with the given field values, since the factory
            // looks in the keeper's first child.
            Boot.Add(data, dataType, fields);
            return keeper;
        }
    }

    [Collection("Engine")]
    public class PuzzleTests
    {
        public PuzzleTests()
        {
            // xUnit makes a new instance for each test, so every test starts from a fresh boot.
            Boot.Fresh();
        }

        static Vector3[] Vertices(Transform quad) { return quad.GetComponent<MeshFilter>().sharedMesh.vertices; }

        [Fact]
        public void PuzzleFactorySetsUpPiecesOverFramesAndAppliesTheImage()
        {
            var scene = new PuzzleScene();
            // Cleared here so the assertion at 605 shows the factory turning multi-touch on, and
            // 633 shows destroying it turning it off.
            Input.multiTouchEnabled = false;
            scene.Factory.PuzzleBinariesReference(scene.Binaries);
            scene.Factory.PuzzleSetupPieces(scene.Pieces, scene.ClusterKeeper, 0);

            Engine.RunFrames(2);
            // After two frames the fourth piece has no mesh yet; ten frames are allowed for all
            // four.
            Assert.Null(scene.Pieces[3].GetComponent<MeshFilter>()); // not all at once
            Assert.True(Input.multiTouchEnabled);
            Assert.True(Engine.RunUntil(() => scene.Factory.AreMeshesCreated, 10));

            for (int i = 0; i < 4; i++)
            {
                GameObject piece = scene.Pieces[i];
                Assert.Equal("__PuzzlePiece_0" + (i + 1), piece.name);
                // Each piece's destination is the position of the cluster place with the same
                // index.
                InputScene.Near(scene.Cluster.transform.GetChild(i).position, piece.GetComponent<PieceData>().PieceDestination, 1e-4f);
                Assert.Equal(4, piece.GetComponent<MeshFilter>().sharedMesh.vertexCount);
                // The collider spans the piece's 0.4 square with a thickness of 0.02.
                Assert.Equal(new Vector3(0.4f, 0.02f, 0.4f), piece.GetComponent<BoxCollider>().size);
            }
            Assert.Equal("Piece", scene.Cluster.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.name); // the pieces have their own copies

            scene.Factory.PuzzleImageApply(scene.Images, 1, false);

            Assert.All(scene.Pieces, p => Assert.Same(scene.Image, p.GetComponent<MeshRenderer>().material.mainTexture));
            // Each piece gets its own material instance, not one shared material.
            Assert.NotSame(scene.Pieces[0].GetComponent<MeshRenderer>().sharedMaterial, scene.Pieces[1].GetComponent<MeshRenderer>().sharedMaterial);
            Transform guide = scene.Factory.transform.Find("__guide"), crevice = scene.Factory.transform.Find("__guideCrevice"), tray = scene.Factory.transform.Find("__tray");
            Assert.Same(scene.Image, guide.GetComponent<MeshRenderer>().material.mainTexture);
            Assert.Same(scene.Guide, crevice.GetComponent<MeshRenderer>().material.mainTexture);
            Assert.Same(scene.Border, tray.GetComponent<MeshRenderer>().material.mainTexture);
            // the guide spans the pieces' places, the tray a little more
            InputScene.Near(new Vector3(-0.4f, 0f, -0.4f), Vertices(guide)[0], 1e-4f);
            InputScene.Near(new Vector3(0.4f, 0f, 0.4f), Vertices(crevice)[2], 1e-4f);
            // The tray corner sits at 0.4·1.18 - 0.006 = 0.466 on x and 0.4·1.29 + 0.01 = 0.526 on
            // z.
            InputScene.Near(new Vector3(0.4f * 1.18f - 0.006f, 0f, 0.4f * 1.29f + 0.01f), Vertices(tray)[2], 1e-4f);
            Assert.Equal(-0.011f, guide.localPosition.y, 4);

            UnityEngine.Object.DestroyImmediate(scene.Factory.gameObject);
            Assert.False(Input.multiTouchEnabled);
        }

        [Fact]
        public void PuzzleIsCompleteWhenEveryPieceIsWithinItsTolerance()
        {
            var scene = new PuzzleScene();
            scene.Factory.PuzzleSetupPieces(scene.Pieces, scene.ClusterKeeper, 0);
            Assert.True(Engine.RunUntil(() => scene.Factory.AreMeshesCreated, 10));
            Assert.False(scene.Logic.PuzzleCompleteCheck());

            // Offsetting x and z by 0.006 puts each piece √2·0.006 ≈ 0.0085 from its destination,
            // which counts as in place.
            foreach (GameObject piece in scene.Pieces) piece.transform.position = piece.GetComponent<PieceData>().PieceDestination + new Vector3(0.006f, 0f, 0.006f);
            Assert.True(scene.Logic.PuzzleCompleteCheck());
            Assert.True(scene.Logic.IsPuzzleFinished);

            // Adding 0.006 on y makes the distance √3·0.006, outside the tolerance, so the limit
            // lies between about 0.0085 and 0.0104.
            scene.Pieces[2].transform.position += new Vector3(0f, 0.006f, 0f); // 0.0104 away
            Assert.False(scene.Logic.PuzzleCompleteCheck());
            // IsPuzzleFinished follows the latest check and turns back to false.
            Assert.False(scene.Logic.IsPuzzleFinished);
        }
    }
}
