/*
 * Stores a per-object target position that PuzzleLogic subtracts from the transform's world
 * position to test whether pieces are placed.
 */
namespace Puzzle
{
    using UnityEngine;

    public class PieceData : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Final destination for this puzzlepiece.")]
        private Vector3 pieceDestination;
        public Vector3 PieceDestination
        {
            get { return pieceDestination; }
            set { pieceDestination = value; }
        }
    }
}
