using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// Keeps the character on its ground, between the left and right ends of the scene.
    /// </summary>
    public class CharacterSpecifyPosition : MonoBehaviour
    {
        [SerializeField]
        private float minX = -6f;

        [SerializeField]
        private float maxX = 6f;

        private float groundY;

        private void Awake()
        {
            groundY = transform.localPosition.y;
        }

        private void LateUpdate()
        {
            Vector3 position = transform.localPosition;
            position.x = Mathf.Clamp(position.x, minX, maxX);
            position.y = groundY;
            transform.localPosition = position;
        }
    }
}
