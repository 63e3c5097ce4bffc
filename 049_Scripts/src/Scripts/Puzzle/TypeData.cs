/*
 * Holds three Inspector-filled arrays for loadable puzzles: piece counts, cluster objects and
 * guide textures. Each property hands out and replaces the array itself.
 */
namespace Puzzle
{
    using UnityEngine;

    public class TypeData : MonoBehaviour
    {
        [Tooltip("Prescribed amount of pieces in this puzzle.")]
        [SerializeField]
        private int[] pieceAmounts = null;
        public int[] PieceAmounts
        {
            set { pieceAmounts = value; }
            get { return pieceAmounts; }
        }

        [Tooltip("Referenced mesh for the loadable puzzles.")]
        [SerializeField]
        private GameObject[] clusters = null;
        public GameObject[] Clusters
        {
            set { clusters = value; }
            get { return clusters; }
        }

        [Tooltip("Puzzleguides to corresponding puzzle.")]
        [SerializeField]
        private Texture2D[] puzzleImages = null;
        public Texture2D[] PuzzleImages
        {
            set { puzzleImages = value; }
            get { return puzzleImages; }
        }
    }
}
