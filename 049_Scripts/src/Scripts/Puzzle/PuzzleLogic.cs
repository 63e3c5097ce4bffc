namespace Puzzle
{
    using UnityEngine;

    [RequireComponent(typeof(PuzzleFactory))]
    public class PuzzleLogic : MonoBehaviour
    {
        private PuzzleFactory puzzleFactory;
        private bool isPuzzleFinished = false;
        public bool IsPuzzleFinished
        {
            get { return isPuzzleFinished; }
            set { isPuzzleFinished = value; }
        }

        public bool PuzzleCompleteCheck()
        {
            isPuzzleFinished = true;
            foreach (GameObject piece in puzzleFactory.Pieces)
            {
                var pieceData = piece.GetComponent<PieceData>();
                var vectorDifference = pieceData.PieceDestination - pieceData.transform.position;
                // see if we are close enough to the destination. if not, return false and the puzzle isn't completed yet.
                if (vectorDifference.magnitude >= 0.01f)
                {
                    isPuzzleFinished = false;
                    break;
                }
            }
            return isPuzzleFinished;
        }

        // Use this for initialization
        private void Start()
        {
            puzzleFactory = GetComponent<PuzzleFactory>();
        }
    }
}
