using UnityEngine;

namespace CurlysWeather
{
    namespace Parts
    {
        /// <summary>
        /// The area of the scene where an object can stand (x and y of the world), and keeping it there.
        /// </summary>
        public class ItemSpecifyPosition : MonoBehaviour
        {
            [SerializeField]
            private Rect area = new Rect(-4f, -6f, 12f, 12f);

            // Puts the object inside its area; a dragged object may leave it.
            public void SpecifyPosition(bool isDragging)
            {
                if (isDragging)
                    return;

                Vector3 position = transform.position;
                position.x = Mathf.Clamp(position.x, area.xMin, area.xMax);
                position.y = Mathf.Clamp(position.y, area.yMin, area.yMax);
                transform.position = position;
            }

            public bool IsInsideOfArea()
            {
                return area.Contains(transform.position);
            }
        }
    }
}
