/*
 * Six nodes that get and set the Clusters, PieceAmounts and PuzzleImages arrays of a TypeData
 * input. Getters publish the property's array, or null when no TypeData is connected. Setters
 * assign the incoming array only to a non-null TypeData and otherwise leave the value port unread.
 * Every node calls SetAsDone on each path, so execution continues either way.
 */
using CalmScript;
using UnityEngine;

namespace Puzzle.ScriptingNodes
{
    internal sealed partial class TypeDataGetClusters : ScriptAction
    {
        protected override void OnExecuted()
        {
            TypeData s = this.typeData.GetValue();
            if (s != null)
            {
                this.result.Value = s.Clusters;
            }
            else
            {
                // Null for a missing TypeData; this overwrites any cluster array left on the
                // output from an earlier run.
                this.result.Value = null;
            }
            SetAsDone();
        }
        public TypeDataGetClusters()
        {
            typeData = new InputPort<TypeData>();
            result = new OutputPort<GameObject[]>();
        }
    }
    internal sealed partial class TypeDataGetPieceAmounts : ScriptAction
    {
        protected override void OnExecuted()
        {
            TypeData s = this.typeData.GetValue();
            if (s != null)
            {
                this.result.Value = s.PieceAmounts;
            }
            else
            {
                // The int[] output is null, not empty, when there is no TypeData; check it before
                // indexing or reading Length.
                this.result.Value = null;
            }
            SetAsDone();
        }
        public TypeDataGetPieceAmounts()
        {
            typeData = new InputPort<TypeData>();
            result = new OutputPort<int[]>();
        }
    }
    internal sealed partial class TypeDataGetPuzzleImages : ScriptAction
    {
        protected override void OnExecuted()
        {
            TypeData s = this.typeData.GetValue();
            if (s != null)
            {
                // Reads PuzzleImages from TypeData; this is a different property from the one the
                // ImageLink nodes use, though both give Texture2D[].
                this.result.Value = s.PuzzleImages;
            }
            else
            {
                this.result.Value = null;
            }
            SetAsDone();
        }
        public TypeDataGetPuzzleImages()
        {
            typeData = new InputPort<TypeData>();
            result = new OutputPort<Texture2D[]>();
        }
    }
    internal sealed partial class TypeDataSetClusters : ScriptAction
    {
        protected override void OnExecuted()
        {
            TypeData s = this.typeData.GetValue();
            if (s != null)
            {
                // Assigned as given; nothing here checks that the cluster count matches the
                // PieceAmounts length.
                s.Clusters = clusters.GetValue();
            }
            SetAsDone();
        }
        public TypeDataSetClusters()
        {
            typeData = new InputPort<TypeData>();
            clusters = new InputPort<GameObject[]>();
        }

    }
    internal sealed partial class TypeDataSetPieceAmounts : ScriptAction
    {
        protected override void OnExecuted()
        {
            TypeData s = this.typeData.GetValue();
            if (s != null)
            {
                // Null or any length is accepted; the array replaces the previous one on the
                // TypeData.
                s.PieceAmounts = pieceAmounts.GetValue();
            }
            SetAsDone();
        }
        public TypeDataSetPieceAmounts()
        {
            typeData = new InputPort<TypeData>();
            pieceAmounts = new InputPort<int[]>();
        }

    }
    internal sealed partial class TypeDataSetPuzzleImages : ScriptAction
    {
        protected override void OnExecuted()
        {
            TypeData s = this.typeData.GetValue();
            if (s != null)
            {
                // As with the other setters, the image array is read and stored only when a
                // TypeData is connected.
                s.PuzzleImages = puzzleImages.GetValue();
            }
            SetAsDone();
        }
        public TypeDataSetPuzzleImages()
        {
            typeData = new InputPort<TypeData>();
            puzzleImages = new InputPort<Texture2D[]>();
        }

    }
}
