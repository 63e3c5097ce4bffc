/*
 * Keeps one render texture at a time for a client's camera and times page turns.
 * CreateRenderTexture first releases the previous client's texture, then points the new client's
 * camera at a fresh texture of the client's size. ReleaseRenderTexture acts only for the client
 * that owns the texture now. TurnForward and TurnBackward each start a coroutine that waits out
 * the duration frame by frame and then calls the callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Acronym
{
    /// <summary>
    /// Turns a page over: the page's camera draws into a render texture that is curled away (forward) or back in.
    /// </summary>
    public class BookPageTurn : MonoBehaviour
    {
        private RenderTexture renderTexture;
        private IRenderTextureClient client;

        public void CreateRenderTexture(IRenderTextureClient textureClient)
        {
            ReleaseRenderTexture(client);
            client = textureClient;
            renderTexture = new RenderTexture(textureClient.Width, textureClient.Height, 24);

            if (textureClient.Camera != null)
            {
                textureClient.Camera.targetTexture = renderTexture;
            }
        }

        public void ReleaseRenderTexture(IRenderTextureClient textureClient)
        {
            // A release from an older or different client is ignored, so it cannot free the
            // texture a newer client is drawing into.
            if (textureClient == null || textureClient != client)
            {
                return;
            }

            if (client.Camera != null)
            {
                client.Camera.targetTexture = null;
            }

            renderTexture.Release();
            renderTexture = null;
            client = null;
        }

        public void TurnForward(float duration, UnityAction onFinished)
        {
            StartCoroutine(Turn(duration, onFinished));
        }

        public void TurnBackward(float duration, UnityAction onFinished)
        {
            StartCoroutine(Turn(duration, onFinished));
        }

        private IEnumerator Turn(float duration, UnityAction onFinished)
        {
            // With a duration of zero or less the loop is skipped, and the callback runs before
            // StartCoroutine returns.
            for (float time = 0f; time < duration; time += Time.deltaTime)
            {
                yield return null;
            }

            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
