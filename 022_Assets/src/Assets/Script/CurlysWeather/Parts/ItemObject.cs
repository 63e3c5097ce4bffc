/*
 * Holds the data for one object worn or held by the character: the body area it takes, whether it
 * belongs to a set, an animator integer, and the Item whose weather condition decides if it may
 * stay. Initialize copies the Item from a template ItemObject and marks the character as holding
 * something. DestroyMyItem runs only once per object; it hands removal to a child IDestroyable
 * when one exists, otherwise destroys the GameObject itself, and then clears the character's
 * holding flag.
 */
using UnityEngine;

namespace CurlysWeather
{
    namespace Parts
    {
        public class ItemObject : MonoBehaviour
        {
            [SerializeField]
            private string id = string.Empty;

            [SerializeField]
            private ItemArea fitPosition = ItemArea.FACE;

            [SerializeField]
            private bool isPartOfSet = false;

            [SerializeField]
            private int animationIntParamValue;

            [SerializeField]
            private float waitTimeBeforeDestroy = 0;

            /// <summary>
            /// Looked up once in Awake on this object and its children; when it is null,
            /// DestroyMyItem falls back to Unity's Destroy with the configured delay.
            /// </summary>
            private IDestroyable behaviourOfItem;

            private Item item;

            /// <summary>
            /// Set on the first DestroyMyItem call so later calls return at once, without a second
            /// destroy or a second change to HasItem.
            /// </summary>
            private bool isDestroying = false;

            public string ID { get { return id; } set { id = value; } }

            public ItemArea FitPosition { get { return fitPosition; } }

            public Item Item { get { return item; } set { this.item = value; } }

            public int AnimationIntParamValue { get { return animationIntParamValue; } }

            public bool IsPartOfSet { get { return isPartOfSet; } }

            private void Awake()
            {
                this.behaviourOfItem = GetComponentInChildren<IDestroyable>();
            }

            public bool IsCondtionMatchWithCurrentWeather()
            {
                if (this.Item == null)
                {
                    LogManager.LogWarningFormat("ID {0} in ItemObject is null.", id);
                    return false;
                }

                return this.Item.IsCondtionMatchWithCurrentWeather();
            }

            public void DestroyMyItem(Character character)
            {
                if (this.isDestroying)
                    return;

                this.isDestroying = true;

                if (this.behaviourOfItem != null)
                {
                    this.behaviourOfItem.Destroy(this.waitTimeBeforeDestroy);
                }
                else if (this.waitTimeBeforeDestroy <= 0)
                {
                    Destroy(this.gameObject);
                }
                else
                {
                    Destroy(this.gameObject, this.waitTimeBeforeDestroy);
                }

                // A negative animation value means the object does not count as held, so HasItem
                // is left alone both here and in Initialize; the two checks must stay in step.
                if (AnimationIntParamValue >= 0)
                    character.HasItem = false;
            }

            public void Initialize(ItemObject item, Character character)
            {
                Item = item.Item;
                if (AnimationIntParamValue >= 0)
                    character.HasItem = true;
            }

            /// <summary>
            /// NONE and WHOLEBODY never count as overlapping, so two WHOLEBODY objects can coexist;
            /// any other area overlaps only an object on exactly the same area, such as FACE with
            /// FACE.
            /// </summary>
            public bool IsOverlapArea(ItemObject item)
            {
                if (this.fitPosition == ItemArea.NONE ||
                    this.fitPosition == ItemArea.WHOLEBODY)
                    return false;

                return this.fitPosition == item.fitPosition;
            }
        }
    }
}
