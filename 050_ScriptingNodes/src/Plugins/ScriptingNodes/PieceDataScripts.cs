/*
 * Getter and setter nodes for the PieceDestination vector of a PieceData input; both finish
 * through SetAsDone whether or not the input was null.
 */
using CalmScript;
using Puzzle;
using UnityEngine;

namespace Puzzle.ScriptingNodes
{
    internal sealed partial class PieceDataGetPieceDestination : ScriptAction
    {
        protected override void OnExecuted()
        {
            PieceData s = this.pieceData.GetValue();
            if (s != null)
            {
                this.result.Value = s.PieceDestination;
            }
            else
            {
                // Vector3.zero stands in for a missing PieceData, so downstream a null input and a
                // real destination at the origin look the same.
                this.result.Value = Vector3.zero;
            }
            SetAsDone();
        }
        public PieceDataGetPieceDestination()
        {
            pieceData = new InputPort<PieceData>();
            result = new OutputPort<Vector3>();
        }
    }
    internal sealed partial class PieceDataSetPieceDestination : ScriptAction
    {
        protected override void OnExecuted()
        {
            PieceData s = this.pieceData.GetValue();
            if (s != null)
            {
                // Reached only with a live PieceData; otherwise the destination port is never
                // read.
                s.PieceDestination = pieceDestination.GetValue();
            }
            SetAsDone();
        }
        public PieceDataSetPieceDestination()
        {
            pieceData = new InputPort<PieceData>();
            pieceDestination = new InputPort<Vector3>();
        }

    }
}
