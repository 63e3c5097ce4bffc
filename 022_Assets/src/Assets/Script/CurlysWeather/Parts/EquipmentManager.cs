/*
 * Listens for dropped items and equips their prefabs on the character when the item's condition
 * fits the current weather. Each prefab first takes off the equipped objects it conflicts with. It
 * is then instantiated under this object and tracked in equippedItems.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    namespace Parts
    {
        /// <summary>
        /// Puts the items and parts dropped on the character on it, and takes off what no longer fits the weather.
        /// </summary>
        [RequireComponent(typeof(Character))]
        public class EquipmentManager : MonoBehaviour
        {
            [SerializeField]
            private ItemObjectList loadedItems;

            private bool equiptable = true;

            private Character character;

            /// <summary>
            /// Holds the instantiated copies, not the prefabs.
            /// </summary>
            private List<ItemObject> equippedItems = new List<ItemObject>();

            public bool Equiptable { get { return equiptable; } set { equiptable = value; } }

            private void Awake()
            {
                this.character = GetComponent<Character>();
                // The event is static, so the handler added here must be removed in OnDestroy.
                // Otherwise it would keep calling a destroyed component.
                GlobalGameEvents.OnDroppedItem += Equip;
            }

            private void OnDestroy()
            {
                GlobalGameEvents.OnDroppedItem -= Equip;
            }

            private void Equip(Item item)
            {
                if (!this.equiptable || !item.IsCondtionMatchWithCurrentWeather())
                    return;

                var objects = this.loadedItems.FindByName(item.Id);
                if (objects == null)
                {
                    LogManager.LogWarningFormat("Can't find objects of item {0}.", item.Id);
                    return;
                }

                foreach (var prefab in objects.Items)
                {
                    var itemObject = prefab.GetComponent<ItemObject>();
                    // This sets Item on the prefab's own component, which Initialize then receives
                    // as its source.
                    itemObject.Item = item;

                    // Take off what is on the same place, the other set of clothes, or everything to reset.
                    foreach (var equipped in this.equippedItems.FindAll(x =>
                        itemObject.FitPosition == ItemArea.RESET || x.IsOverlapArea(itemObject) || (itemObject.IsPartOfSet && x.IsPartOfSet)))
                    {
                        // FindAll returns a separate list, so TakeOff removing from equippedItems
                        // does not disturb this loop. An earlier prefab of the same item can be
                        // taken off by a later one.
                        TakeOff(equipped);
                    }

                    // A RESET prefab only clears what is equipped; nothing is instantiated for it.
                    if (itemObject.FitPosition == ItemArea.RESET)
                        continue;

                    var obj = Instantiate(prefab, this.transform);
                    var newItem = obj.GetComponent<ItemObject>();
                    newItem.Initialize(itemObject, this.character);
                    this.equippedItems.Add(newItem);
                }

                // Raised once per PART item after all its prefabs, even when they only reset.
                if (item.ObjectType == Item.AddType.PART)
                {
                    GlobalGameEvents.ChangedCloth(true);
                }
            }

            public void DeleteItemIfNotInCondition()
            {
                foreach (var equipped in this.equippedItems.FindAll(x => !x.IsCondtionMatchWithCurrentWeather()))
                {
                    TakeOff(equipped);
                }
            }

            private void TakeOff(ItemObject equipped)
            {
                this.equippedItems.Remove(equipped);
                equipped.DestroyMyItem(this.character);
            }
        }
    }
}
