/*
 * Two graph nodes that read and write the PuzzleImages texture array of an ImageLink that arrives
 * on an input port. Each node pulls its inputs when executed and acts only if the ImageLink is
 * non-null. It then calls SetAsDone on every path, so a missing link never holds up the graph.
 */
using CalmScript;
using UnityEngine;

namespace Puzzle.ScriptingNodes
{
    internal sealed partial class ImageLinkGetPuzzleImages : ScriptAction
    {
        protected override void OnExecuted()
        {
            ImageLink s = this.imageLink.GetValue();
            if (s != null)
            {
                this.result.Value = s.PuzzleImages;
            }
            else
            {
                // A null link publishes null instead of leaving the previous run's array on the
                // output.
                this.result.Value = null;
            }
            SetAsDone();
        }
        public ImageLinkGetPuzzleImages()
        {
            imageLink = new InputPort<ImageLink>();
            result = new OutputPort<Texture2D[]>();
        }
    }
    internal sealed partial class ImageLinkSetPuzzleImages : ScriptAction
    {
        protected override void OnExecuted()
        {
            ImageLink s = this.imageLink.GetValue();
            if (s != null)
            {
                // The new array is read only when there is a target; with a null link the node
                // just finishes.
                s.PuzzleImages = puzzleImages.GetValue();
            }
            SetAsDone();
        }
        public ImageLinkSetPuzzleImages()
        {
            imageLink = new InputPort<ImageLink>();
            puzzleImages = new InputPort<Texture2D[]>();
        }

    }
}
