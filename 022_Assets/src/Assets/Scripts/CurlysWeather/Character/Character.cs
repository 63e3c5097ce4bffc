using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// Curly, the character of the game. (Its first child holds its Animator.)
    /// </summary>
    public class Character : MonoBehaviour
    {
        private bool hasItem;

        // Whether the character holds an item (kite, umbrella...) in its hands.
        public bool HasItem
        {
            get { return hasItem; }
            set
            {
                if (hasItem == value) return;

                hasItem = value;
                GlobalGameEvents.ChangedHasItem(value);
            }
        }
    }
}
