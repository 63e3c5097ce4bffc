/*
 * Resamples a Texture2D to the requested width and height with bilinear filtering, optionally
 * flips it vertically, and outputs the result. Init rebuilds the WebcamTextureResample and may
 * start background resampling threads, and deinit tears those threads down. Each execution reads
 * size, flip and source afresh, but the thread count is fixed when the node initialises.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Resample/Webcam Resample (Bilinear)", "Resample texture to different size with bilinear filtering.")]
    class WebcamResampleAction : ScriptAction
    {
        [ScriptPort("sourceImage", "Reference to the source texture2d.")]
        InputPort<Texture2D> sourceImagePort = new InputPort<Texture2D>();

        [ScriptPort("imageWidth", "The width snapshot should be resampled to.")]
        InputPort<int> imageWidthPort = new InputPort<int>();

        [ScriptPort("imageHeight", "The height snapshot should be resampled to.")]
        InputPort<int> imageHeightPort = new InputPort<int>();

        [ScriptPort("backgroundThreads", "Number of background threads that should be created and used for resampling.")]
        InputPort<int> backgroundThreadsPort = new InputPort<int>();

        [ScriptPort("flipVertically", "Should image be flipped vertically?")]
        InputPort<bool> flipVerticallyPort = new InputPort<bool>();

        [ScriptPort("outputImage", "The resampled texture2d image.")]
        OutputPort<Texture2D> outputImagePort = new OutputPort<Texture2D>();

        private WebcamTextureResample resample = new WebcamTextureResample();

        protected override void OnInit(bool stage)
        {
            if (!stage)
            {
                resample = new WebcamTextureResample();
                // The thread count is read during init, before any execution, so a value that
                // arrives on the port later has no effect until the node is initialised again.
                int numBackgroundThreads = backgroundThreadsPort.GetValue();
                // Zero or a negative count starts no threads. For example, 4 asks
                // CreateResamplingThreads for four workers, while 0 leaves the resampler without
                // any.
                if (numBackgroundThreads > 0)
                {
                    resample.CreateResamplingThreads(numBackgroundThreads);
                }
            }

            base.OnInit(stage);
        }

        /// <summary>
        /// This runs for each deinit stage, not just one, so DestroyResamplingThreads is called
        /// once per stage.
        /// </summary>
        protected override void OnDeinit(bool stage)
        {
            if (resample != null)
            {
                resample.DestroyResamplingThreads();
            }

            base.OnDeinit(stage);
        }

        protected override void OnExecuted()
        {
            Texture2D sourceImage = sourceImagePort.GetValue();
            int imageWidth = imageWidthPort.GetValue();
            int imageHeight = imageHeightPort.GetValue();
            bool flipVertically = flipVerticallyPort.GetValue();

            // Width, height and flip are taken as read on this run. For example, a 1280×720 source
            // with width 320 and height 180 is resampled to a 320×180 output.
            Texture2D output = resample.ResampleBilinear(sourceImage, imageWidth, imageHeight, flipVertically);

            outputImagePort.Value = output;

            SetAsDone();
        }
    }
}
