/*
 * Animates one UI image particle. Set places it, converts the angle to radians and draws the first
 * frame. Each Update then advances elapsed time and re-evaluates the distance, alpha and scale
 * curves. Once the ratio passes 1, the object destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IntroduceSightword
{
    public class IntroduceEffect : MonoBehaviour
    {
        [SerializeField] private Sprite sprite;
        [SerializeField] private AnimationCurve distanceCurve;
        [SerializeField] private AnimationCurve alphaCurve;
        [SerializeField] private AnimationCurve scaleCurve;
        private float angle;
        private float time;
        private float size;
        private float timeMax;

        [SerializeField]
        private float rotateSpeed = 1f;
        private Vector3 rotate = Vector3.zero;
        private Vector3 pos = Vector3.zero;

        private Image image;

        public void Set(float angle, Vector3 vecter, float timeMax, float size = 1f)
        {
            image = GetComponent<Image>();
            image.sprite = sprite;
            rotate = new Vector3(0f, 0f, rotateSpeed);

            this.angle = angle * Mathf.PI / 180f;
            transform.localPosition = vecter;
            // Each frame's offset is measured from this start point, not from the current
            // position.
            pos = transform.localPosition;

            this.time = 0f;
            this.timeMax = timeMax;
            this.size = size;

            transform.localScale = new Vector3(size, size, 1f);
            AnimationPlay(0f);
        }

        private void Update()
        {
            time += Time.deltaTime;

            // With timeMax 0.5 and time 0.25 this is 0.5, the input to all three curves.
            float ratio = time / timeMax;

            if (ratio > 1)
            {
                Destroy(gameObject);
            }
            else
            {
                AnimationPlay(ratio);
            }
        }

        private void AnimationPlay(float ratio)
        {
            float distance = distanceCurve.Evaluate(ratio);
            float alpha = alphaCurve.Evaluate(ratio);
            float scale = scaleCurve.Evaluate(ratio);

            if (rotateSpeed != 0)
            {
                // This runs once per frame, so the spin rate depends on frame rate.
                transform.Rotate(rotate);
            }

            // With angle 90 degrees, distance 2 and size 1, the image sits 2 units above pos.
            transform.localPosition = new Vector3(pos.x + Mathf.Cos(angle) * distance * size, pos.y + Mathf.Sin(angle) * distance * size, 0f);
            // Only alpha changes; the image's existing RGB is kept.
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            transform.localScale = new Vector3(size * scale, size * scale, 1f);
        }
    }
}
