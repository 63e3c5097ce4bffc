/*
 * Collects the rendering assets for the puzzle, all assigned in the Inspector. The two arrays are
 * public and settable. The four single materials can only be read, and only from inside this
 * assembly.
 */
namespace Puzzle
{
    using UnityEngine;

    public class PuzzleMaterials : MonoBehaviour
    {
        [Tooltip("Materials for tray, pieces, guide etc.")]
        [SerializeField]
        private Material[] materials;
        /// <summary>
        /// The setter replaces the whole array reference, so anything still holding the old array
        /// keeps its former contents.
        /// </summary>
        public Material[] Materials
        {
            get { return materials; }
            set { materials = value; }
        }

        [Tooltip("Tray texture(s) for puzzle.")]
        [SerializeField]
        private Texture2D[] borderTextures;
        public Texture2D[] BorderTextures
        {
            get { return borderTextures; }
            set { borderTextures = value; }
        }

        [SerializeField]
        [Tooltip("Material for puzzle pieces.")]
        private Material materialPieces;
        /// <summary>
        /// This property has no setter, so code outside the class can read this field but cannot
        /// assign it.
        /// </summary>
        internal Material MaterialPieces { get { return materialPieces; } }

        [SerializeField]
        [Tooltip("Material for the puzzle piece tray.")]
        private Material materialTray;
        internal Material MaterialTray { get { return materialTray; } }

        [SerializeField]
        [Tooltip("Material for the puzzle piece guide.")]
        private Material materialGuide;
        internal Material MaterialGuide { get { return materialGuide; } }

        [SerializeField]
        [Tooltip("Material for the puzzle piece guide crevices.")]
        private Material materialGuideCrevices;
        internal Material MaterialGuideCrevices { get { return materialGuideCrevices; } }
    }
}
