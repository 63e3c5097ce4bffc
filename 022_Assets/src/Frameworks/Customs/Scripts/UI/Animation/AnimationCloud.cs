/*
 * Drifts the object sideways about its start position along a sine with random amplitude and
 * starting phase.
 */
using UnityEngine;

namespace ApplicationUI
{
    public class AnimationCloud : MonoBehaviour
    {
        Vector3 defaultPos = Vector3.zero;
        float animationPos;
        float timer;
        const float TimeMax = 55f;

        void Start()
        {
            defaultPos = transform.localPosition;
            animationPos = Random.Range(80f, 200f);
            timer = Random.Range(0f, TimeMax / 2f);
        }

        void Update()
        {
            timer += Time.deltaTime;
            // The sine repeats every 2*TimeMax (110 s), so wrapping keeps the timer small; e.g.
            // 110.5 becomes 0.5.
            if (timer > TimeMax * 2)
            {
                timer -= TimeMax * 2;
            }
            transform.localPosition = defaultPos + new Vector3(animationPos * Mathf.Sin(timer * 3.1415f / TimeMax), 0, 0);
        }
    }
}
