/*
 * Binds one inventory entry to its Item and icon sprite; DragItem reads Item when the entry is
 * clicked or dropped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CurlysWeather
{
    public class UiItem : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        [SerializeField]
        private Parts.Item item;

        public Parts.Item Item { get { return this.item; } }

        public void Initialize(Parts.Item item, Sprite sprite)
        {
            this.item = item;

            // A null sprite keeps the image's current sprite.
            if (sprite != null)
            {
                image.sprite = sprite;
            }
        }
    }
}
