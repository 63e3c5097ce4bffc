/*
 * Animates one particle of a burst: Set places it and gives it a heading, then each frame it
 * drifts outward with shrinking speed, spins, fades once nearly still, and destroys itself after
 * two seconds.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Introduce
{
    public class IntroduceEffect : MonoBehaviour
    {

        float angle = 0, speed = 10, timer = 2;
        Vector3 rotate = new Vector3(0, 0, 2);
        Color alpha = new Color(1, 1, 1, 0);
        Image image;

        public void Set(int i, Vector3 vecter)
        {
            // Headings step by 36 degrees, so i from 0 to 9 spreads ten particles around a full
            // circle.
            angle = i * 36 * Mathf.PI / 180;

            image = GetComponent<Image>();

            transform.localPosition = vecter;
        }
        void Update()
        {
            timer -= Time.deltaTime;
            if (0 < timer)
            {
                transform.localPosition = new Vector3(transform.localPosition.x + Mathf.Cos(angle) * speed, transform.localPosition.y + Mathf.Sin(angle) * speed, 0);

                transform.Rotate(rotate);

                // Speed drops by a tenth each frame (10, 9, 8.1, …) and falls below 1 after about
                // 22 frames.
                speed += (0 - speed) * 0.1f;
                if (Mathf.Abs(speed) < 1)
                {
                    image.color += (alpha - image.color) * 0.02f;
                }
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
