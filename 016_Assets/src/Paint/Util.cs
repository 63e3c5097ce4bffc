/*
 * Takes a screenshot by rendering captureCamera into an offscreen texture and saves it as a PNG
 * named after the first child of paintingObject. It then plays a short shrink-and-grow animation
 * of the captured image. CaptureScreen checks three references before starting RenderToTexture,
 * which captures and writes the file before its first yield. RenderToTexture then starts
 * ScreenCaptureAnimation, which reads the image through the shared screenImage field.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using UnityEngine.UI;

namespace Exercise.Paint
{
    public class Util : MonoBehaviour
    {
        [SerializeField]
        private Camera captureCamera;

        [SerializeField]
        private GameObject paintingObject;

        [SerializeField]
        private Canvas screenShotCanvas;

        [SerializeField]
        private GameObject screenShotAnimationBackground;

        [SerializeField]
        private GameObject paintBuckets;

        [SerializeField]
        private RawImage screenShotAnimation;

        public const float AnimationTimeMax = 0.3f;
        /// <summary>
        /// Half of AnimationTimeMax: the image shrinks during the first half and grows back during
        /// the second.
        /// </summary>
        public const float AnimationTimeHalf = 0.15f;

        private Texture2D screenImage;

        /// <summary>
        /// Capture a screenshot from the scene.
        /// </summary>
        public void CaptureScreen()
        {
            if (screenShotCanvas == null)
            {
                return;
            }

            if (captureCamera == null)
            {
                return;
            }

            if (paintingObject == null)
            {
                return;
            }

            // The current screen size is passed in, so the saved image matches the display
            // resolution.
            StartCoroutine(RenderToTexture(Screen.width, Screen.height));
        }

        /// <summary>
        /// Renders to texture.
        /// </summary>
        /// <returns>The texture.</returns>
        IEnumerator RenderToTexture(int ScreenWidth, int ScreenHeight)
        {
            Texture2D image = new Texture2D(ScreenWidth, ScreenHeight, TextureFormat.RGB24, false);
            // Created with a 24-bit depth buffer, so depth testing works while the camera renders
            // offscreen.
            RenderTexture RT = new RenderTexture(ScreenWidth, ScreenHeight, 24);

            // The paint buckets are hidden and the screenshot canvas is shown only for the single
            // Render call, so the image includes the canvas but not the buckets.
            paintBuckets.SetActive(false);

            screenShotCanvas.gameObject.SetActive(true);
            captureCamera.targetTexture = RT;
            captureCamera.Render();
            // ReadPixels copies from the active render texture, so RT must be active here; Apply
            // then uploads the read pixels to the texture.
            RenderTexture.active = RT;
            image.ReadPixels(new Rect(0, 0, ScreenWidth, ScreenHeight), 0, 0);
            image.Apply();
            screenShotCanvas.gameObject.SetActive(false);

            paintBuckets.SetActive(true);

            // The active target and the camera's target are cleared before RT is destroyed, so
            // later frames render to the screen again.
            RenderTexture.active = null;
            captureCamera.targetTexture = null;
            GameObject.Destroy(RT);

            byte[] bytes = image.EncodeToPNG();
            WriteStringToFile(bytes, FindName());

            // The texture is kept instead of destroyed because the animation displays it.
            screenImage = image;
            StartCoroutine(ScreenCaptureAnimation());

            yield return 0;
        }

        /// <summary>
        /// Plays an effect to visualize the screenshot.
        /// </summary>
        /// <returns>The coroutine</returns>
        IEnumerator ScreenCaptureAnimation()
        {
            screenShotAnimationBackground.SetActive(true);
            screenShotAnimation.texture = screenImage;

            float animationTimer = 0;
            // Both branches reduce to the time elapsed within their half. At 0.075 s the scale is
            // 1 - 0.075 = 0.925, at 0.15 s the else branch gives 0.85, and at 0.3 s it reaches
            // 0.85 + 0.15 = 1.0.
            while (animationTimer < AnimationTimeMax)
            {
                animationTimer += Time.deltaTime;
                if (animationTimer < AnimationTimeHalf)
                {
                    float animate = (animationTimer / AnimationTimeHalf) * AnimationTimeHalf;
                    screenShotAnimation.rectTransform.localScale = new Vector2(1.0f - animate, 1.0f - animate);
                }
                else
                {
                    float animate = ((animationTimer - AnimationTimeHalf) / AnimationTimeHalf) * AnimationTimeHalf;
                    screenShotAnimation.rectTransform.localScale = new Vector2(0.85f + animate, 0.85f + animate);
                }

                yield return new WaitForEndOfFrame();
            }

            screenShotAnimationBackground.SetActive(false);

            yield return 0;
        }

        /// <summary>
        /// Record the screenshot to a file.
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="filename"></param>
        void WriteStringToFile(byte[] bytes, string filename)
        {
            var path = PathForDocumentsFile();
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);
                if (!dir.Exists)
                {
                    dir.Create();
                }

                // The object name is followed by year, month, day, hour, minute and second, joined
                // without separators or zero padding.
                string filename1 = string.Format(@"{0}_{1}{2}{3}{4}{5}{6}.png", filename, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                var filePath = Path.Combine(path, filename1);
                File.WriteAllBytes(filePath, bytes);

                IOUtils.IOUtils.SaveImageToCameraRoll(filePath);
            }
            catch (Exception e)
            {
                // Any I/O failure is only logged, so RenderToTexture continues and the capture
                // animation still plays.
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Returns the path to the screenshot directory.
        /// </summary>
        /// <returns></returns>
        string PathForDocumentsFile()
        {
            return Path.Combine(IOUtils.IOUtils.GetPictureMediaDirectory(),"Screenshots");
        }

        /// <summary>
        /// Returns the name of the object.
        /// </summary>
        /// <returns></returns>
        string FindName()
        {
            // Requires paintingObject to have at least one child, otherwise GetChild throws.
            return paintingObject.transform.GetChild(0).name;
        }
    }
}
