/*
 * Declares getter and setter script nodes for three array properties of a Type Data: Clusters as
 * GameObject[], PieceAmounts as int[] and PuzzleImages as Texture2D[]. Every node takes the Type
 * Data through a port named typeData; getters add one result output, and setters add one input
 * named after the property.
 */
using CalmScript;
using UnityEngine;

namespace Puzzle.ScriptingNodes
{
    [ScriptNode("Actions/Puzzle/TypeData/Get Clusters", "Gets the Clusters of a Type Data.")]
    internal sealed partial class TypeDataGetClusters
    {
        [ScriptPort("typeData", "The Type Data.")]
        private readonly InputPort<TypeData> typeData;

        [ScriptPort("result", "The clusters.")]
        private readonly OutputPort<GameObject[]> result;
    }

    [ScriptNode("Actions/Puzzle/TypeData/Get PieceAmounts", "Gets the PieceAmounts of a Type Data.")]
    internal sealed partial class TypeDataGetPieceAmounts
    {
        [ScriptPort("typeData", "The Type Data.")]
        private readonly InputPort<TypeData> typeData;

        /// <summary>
        /// An int array; nothing in the port declaration ties its length to that of the clusters
        /// array.
        /// </summary>
        [ScriptPort("result", "The piece amounts.")]
        private readonly OutputPort<int[]> result;
    }

    [ScriptNode("Actions/Puzzle/TypeData/Get PuzzleImages", "Gets the PuzzleImages of a Type Data.")]
    internal sealed partial class TypeDataGetPuzzleImages
    {
        [ScriptPort("typeData", "The Type Data.")]
        private readonly InputPort<TypeData> typeData;

        /// <summary>
        /// PuzzleImages appears on both the Type Data and the Image Link nodes, with the same
        /// Texture2D array type.
        /// </summary>
        [ScriptPort("result", "The puzzle images.")]
        private readonly OutputPort<Texture2D[]> result;
    }

    [ScriptNode("Actions/Puzzle/TypeData/Set Clusters", "Sets the Clusters of a Type Data.")]
    internal sealed partial class TypeDataSetClusters
    {
        [ScriptPort("typeData", "The Type Data.")]
        private readonly InputPort<TypeData> typeData;

        /// <summary>
        /// Takes the whole GameObject array; no node here sets a single element.
        /// </summary>
        [ScriptPort("clusters", "The clusters to set.")]
        private readonly InputPort<GameObject[]> clusters;
    }

    [ScriptNode("Actions/Puzzle/TypeData/Set PieceAmounts", "Sets the PieceAmounts of a Type Data.")]
    internal sealed partial class TypeDataSetPieceAmounts
    {
        [ScriptPort("typeData", "The Type Data.")]
        private readonly InputPort<TypeData> typeData;

        [ScriptPort("pieceAmounts", "The piece amounts to set.")]
        private readonly InputPort<int[]> pieceAmounts;
    }

    [ScriptNode("Actions/Puzzle/TypeData/Set PuzzleImages", "Sets the PuzzleImages of a Type Data.")]
    internal sealed partial class TypeDataSetPuzzleImages
    {
        [ScriptPort("typeData", "The Type Data.")]
        private readonly InputPort<TypeData> typeData;

        /// <summary>
        /// The same Texture2D array type that the Get PuzzleImages node gives.
        /// </summary>
        [ScriptPort("puzzleImages", "The puzzle images to set.")]
        private readonly InputPort<Texture2D[]> puzzleImages;
    }
}
