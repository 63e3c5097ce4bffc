/*
 * Exposes a serialized, Inspector-editable texture array that other code can read, or swap out
 * entirely through the property.
 */
namespace Puzzle
{
    using UnityEngine;

    public class ImageLink : MonoBehaviour
    {
        [Tooltip("References to available images contained in this bundle.")]
        [SerializeField]
        private Texture2D[] puzzleImages;
        public Texture2D[] PuzzleImages
        {
            get { return puzzleImages; }
            set { puzzleImages = value; }
        }
    }
}
