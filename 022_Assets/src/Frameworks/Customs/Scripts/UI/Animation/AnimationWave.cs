/*
 * Bobs the object vertically on a sine with random amplitude and phase, and ties any Image's alpha
 * to that sine.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ApplicationUI
{
    public class AnimationWave : MonoBehaviour
    {
        Vector3 defaultPos = Vector3.zero;
        float animationPos;
        float timer;
        const float TimeMax = 15f;
        float sin;
        [SerializeField]
        bool waveUp = true;
        Image image;

        void Start()
        {
            defaultPos = transform.localPosition;
            animationPos = Random.Range(40f, 100f);
            image = GetComponent<Image>();
            timer = Random.Range(0f, TimeMax / 2f);
        }

        void Update()
        {
            timer += Time.deltaTime;
            // One full wave takes 2*TimeMax, 30 seconds.
            if (timer > TimeMax * 2)
            {
                timer -= TimeMax * 2;
            }
            sin = Mathf.Sin(timer * 3.1415f / TimeMax);
            transform.localPosition = defaultPos + new Vector3(0, animationPos * sin, 0);
            if (image != null)
            {
                // waveUp negates the alpha, so the image shows while below its start position
                // instead of above it.
                if (waveUp)
                {
                    sin *= -1;
                }
                image.color = new Color(1, 1, 1, sin);
            }
            else
            {
                // Looked up again every frame, so an Image added after Start is still picked up.
                image = GetComponent<Image>();
            }
        }
    }
}
