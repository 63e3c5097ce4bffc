/*
 * Turns a Texture2D into a new texture of another size. The work runs either on the calling thread
 * or split into row bands, which are queued to background workers. CreateResamplingThreads sets up
 * the job queue and the workers, which drain it through RunJobs. DestroyResamplingThreads closes
 * the queue and joins the workers, and ResampleBilinear then falls back to the calling thread. The
 * source pixels are read once, each band writes its own rows of one shared array, and a countdown
 * holds the caller until every band is done.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Webcam
{
    /// <summary>
    /// Resamples a picture to another size with bilinear filtering, optionally flipped vertically. With resampling
    /// threads, the rows are shared out between them and the call waits for all of them.
    /// </summary>
    public class WebcamTextureResample
    {
        /// <summary>
        /// Workers of the current queue; the list is cleared only after each of them has been
        /// joined.
        /// </summary>
        private readonly List<Thread> threads = new List<Thread>();
        /// <summary>
        /// Null when there are no workers; ResampleBilinear checks it to choose between the calling
        /// thread and the queue.
        /// </summary>
        private BlockingCollection<Action> jobs;

        public void CreateResamplingThreads(int count)
        {
            // Stops any earlier workers first, so each call replaces the pool rather than adding
            // to it.
            DestroyResamplingThreads();
            jobs = new BlockingCollection<Action>();
            for (int i = 0; i < count; i++)
            {
                // Background threads, so a worker still blocked on the queue doesn't keep the
                // process alive.
                Thread thread = new Thread(RunJobs) { IsBackground = true, Name = "Webcam resampling " + i };
                // The queue is the start argument, so each worker keeps taking from the queue it
                // was started with, even after the field is replaced.
                thread.Start(jobs);
                threads.Add(thread);
            }
        }

        public void DestroyResamplingThreads()
        {
            if (jobs == null)
            {
                return;
            }

            // Lets each worker finish the jobs already queued and leave its loop, so the joins
            // below return.
            jobs.CompleteAdding();
            foreach (Thread thread in threads)
            {
                thread.Join();
            }

            threads.Clear();
            jobs.Dispose();
            jobs = null;
        }

        /// <summary>
        /// Returns a new texture of the size, resampled from the source; null without a source or with an empty size.
        /// </summary>
        public Texture2D ResampleBilinear(Texture2D source, int width, int height, bool flipY)
        {
            if (source == null || width <= 0 || height <= 0)
            {
                return null;
            }

            // Read once on the calling thread; workers only read this array and the captured
            // sizes.
            Color[] sourcePixels = source.GetPixels();
            Color[] pixels = new Color[width * height];
            if (jobs == null)
            {
                ResampleRows(sourcePixels, source.width, source.height, pixels, width, height, flipY, 0, height);
            }
            else
            {
                int bands = threads.Count;
                using (CountdownEvent done = new CountdownEvent(bands))
                {
                    for (int i = 0; i < bands; i++)
                    {
                        // Rows split evenly with integer division: a height of 10 over 3 bands
                        // gives rows 0 to 3, 3 to 6 and 6 to 10, so every row is written exactly
                        // once.
                        int firstRow = height * i / bands;
                        int endRow = height * (i + 1) / bands;
                        jobs.Add(() =>
                        {
                            // The countdown is signalled even if resampling throws, so the wait
                            // below still returns.
                            try
                            {
                                ResampleRows(sourcePixels, source.width, source.height, pixels, width, height, flipY, firstRow, endRow);
                            }
                            finally
                            {
                                done.Signal();
                            }
                        });
                    }

                    // Blocks the caller until every band has run; the CountdownEvent is disposed
                    // only after this.
                    done.Wait();
                }
            }

            Texture2D result = new Texture2D(width, height);
            result.SetPixels(pixels);
            result.Apply();
            return result;
        }

        private static void RunJobs(object queue)
        {
            // Blocks while the queue is empty and ends once the queue is marked complete and
            // drained.
            foreach (Action job in ((BlockingCollection<Action>)queue).GetConsumingEnumerable())
            {
                job();
            }
        }

        // Each target pixel takes the four source pixels around its centre, weighted by distance.
        private static void ResampleRows(Color[] source, int sourceWidth, int sourceHeight, Color[] target, int width, int height, bool flipY, int firstRow, int endRow)
        {
            float scaleX = (float)sourceWidth / width;
            float scaleY = (float)sourceHeight / height;
            for (int y = firstRow; y < endRow; y++)
            {
                // Maps the centre of the target row into source rows. Halving a height of 4 to 2
                // gives v = 0.5 for row 0, which samples rows 0 and 1 equally. When upscaling,
                // values below 0 are clamped to the first row.
                float v = Mathf.Clamp((y + 0.5f) * scaleY - 0.5f, 0f, sourceHeight - 1);
                int y0 = (int)v;
                // At the last source row, y1 repeats y0, so the reads stay in range.
                int y1 = Math.Min(y0 + 1, sourceHeight - 1);
                float fy = v - y0;
                // Flipping changes only which row is written; the sampling is the same.
                int targetRow = (flipY ? height - 1 - y : y) * width;
                for (int x = 0; x < width; x++)
                {
                    float u = Mathf.Clamp((x + 0.5f) * scaleX - 0.5f, 0f, sourceWidth - 1);
                    int x0 = (int)u;
                    int x1 = Math.Min(x0 + 1, sourceWidth - 1);
                    float fx = u - x0;
                    Color lower = Color.Lerp(source[y0 * sourceWidth + x0], source[y0 * sourceWidth + x1], fx);
                    Color upper = Color.Lerp(source[y1 * sourceWidth + x0], source[y1 * sourceWidth + x1], fx);
                    target[targetRow + x] = Color.Lerp(lower, upper, fy);
                }
            }
        }
    }
}
