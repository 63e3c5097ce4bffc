/*
 * Declares a getter and a setter script node for an Image Link's PuzzleImages; each is a sealed
 * partial class whose ports are readonly fields tagged with ScriptPort under the same name as the
 * field.
 */
using CalmScript;
using UnityEngine;

namespace Puzzle.ScriptingNodes
{
    [ScriptNode("Actions/Puzzle/ImageLink/Get PuzzleImages", "Gets the PuzzleImages of an Image Link.")]
    internal sealed partial class ImageLinkGetPuzzleImages
    {
        [ScriptPort("imageLink", "The Image Link.")]
        private readonly InputPort<ImageLink> imageLink;

        [ScriptPort("result", "The puzzle images.")]
        private readonly OutputPort<Texture2D[]> result;
    }

    [ScriptNode("Actions/Puzzle/ImageLink/Set PuzzleImages", "Sets the PuzzleImages of an Image Link.")]
    internal sealed partial class ImageLinkSetPuzzleImages
    {
        [ScriptPort("imageLink", "The Image Link.")]
        private readonly InputPort<ImageLink> imageLink;

        /// <summary>
        /// Takes the same Texture2D array type that the getter's result port gives.
        /// </summary>
        [ScriptPort("puzzleImages", "The puzzle images to set.")]
        private readonly InputPort<Texture2D[]> puzzleImages;
    }
}
