/*
 * Declares a getter and a setter script node for a Piece Data's PieceDestination, a Vector3; the
 * getter pairs one input with a result output, while the setter takes two inputs and has no
 * output.
 */
using CalmScript;
using UnityEngine;

namespace Puzzle.ScriptingNodes
{
    [ScriptNode("Actions/Puzzle/PieceData/Get PieceDestination", "Gets the PieceDestination of a Piece Data.")]
    internal sealed partial class PieceDataGetPieceDestination
    {
        [ScriptPort("pieceData", "The Piece Data.")]
        private readonly InputPort<PieceData> pieceData;

        [ScriptPort("result", "The piece destination.")]
        private readonly OutputPort<Vector3> result;
    }

    [ScriptNode("Actions/Puzzle/PieceData/Set PieceDestination", "Sets the PieceDestination of a Piece Data.")]
    internal sealed partial class PieceDataSetPieceDestination
    {
        [ScriptPort("pieceData", "The Piece Data.")]
        private readonly InputPort<PieceData> pieceData;

        /// <summary>
        /// Its Vector3 type matches the getter's result port.
        /// </summary>
        [ScriptPort("pieceDestination", "The piece destination to set.")]
        private readonly InputPort<Vector3> pieceDestination;
    }
}
