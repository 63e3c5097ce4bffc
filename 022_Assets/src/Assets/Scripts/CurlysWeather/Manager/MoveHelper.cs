/*
 * Sets one axis of a Rigidbody2D's transform local position and leaves the other axes as they
 * were.
 */
using UnityEngine;

namespace CurlysWeather
{
    public static class MoveHelper
    {
        /// <summary>
        /// The body only leads to its transform; this call writes the transform and does not touch
        /// the body's velocity.
        /// </summary>
        public static void ChangeXLocalPosition(Rigidbody2D body, float x)
        {
            Vector3 position = body.transform.localPosition;
            position.x = x;
            body.transform.localPosition = position;
        }

        public static void ChangeYLocalPosition(Rigidbody2D body, float y)
        {
            Vector3 position = body.transform.localPosition;
            position.y = y;
            body.transform.localPosition = position;
        }
    }
}
