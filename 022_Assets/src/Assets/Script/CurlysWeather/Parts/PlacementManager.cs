/*
 * Places prop objects in the scene when a prop item is dropped from the UI, and removes them when
 * weather, temperature or wind level stops matching them. A dropped Item is resolved through
 * loadedItems into prefab PropObjects kept in newProps. The next Update instantiates them at
 * random positions under per-ID and total count limits, then prunes every placed prop that is
 * outside its area or no longer matches the current weather. propList holds all live props and is
 * the single record used for counting and removal; each WeatherCenter handler filters it by one
 * value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    namespace Parts
    {
        [ExecuteInEditMode]
        public class PlacementManager : MonoBehaviour
        {
            [SerializeField]
            private ItemObjectList loadedItems;

            [SerializeField]
            private int allItemCountLimit = 10;

            /// <summary>
            /// Pending prefab components queued by SetNewPartFormIcon; set between a drop and the
            /// next Update, which consumes them and sets the field back to null.
            /// </summary>
            private PropObject[] newProps;

            private List<PropObject> propList = new List<PropObject>();

            private void Awake()
            {
                // Subscribed in Awake and removed in OnDestroy so the static WeatherCenter events
                // stop calling into a destroyed manager.
                WeatherCenter.OnWeatherChanged += WeatherCenter_OnWeatherChanged;
                WeatherCenter.OnTemperatureChanged += WeatherCenter_OnTemperatureChanged;
                WeatherCenter.OnWindLevelChanged += WeatherCenter_OnWindLevelChanged;
            }

            private void OnDestroy()
            {
                WeatherCenter.OnWeatherChanged -= WeatherCenter_OnWeatherChanged;
                WeatherCenter.OnTemperatureChanged -= WeatherCenter_OnTemperatureChanged;
                WeatherCenter.OnWindLevelChanged -= WeatherCenter_OnWindLevelChanged;
            }

            private void WeatherCenter_OnWeatherChanged(int prevValue, int currentValue)
            {
                if (this.propList == null || this.propList.Count <= 0)
                    return;

                // Props are gathered first and destroyed afterwards because DestroyPropObject
                // removes from propList, which must not change while foreach enumerates it.
                var removeList = new List<PropObject>();
                foreach (var item in this.propList)
                {
                    if (item.IsMatchWithWeatherCondition(currentValue) == false)
                        removeList.Add(item);
                }

                foreach (var item in removeList)
                {
                    DestroyPropObject(item);
                }
            }

            private void WeatherCenter_OnTemperatureChanged(int prevValue, int currentValue)
            {
                if (this.propList == null || this.propList.Count <= 0)
                    return;

                var removeList = new List<PropObject>();
                foreach (var item in this.propList)
                {
                    if (item.IsMatchWithTemperatureCondition(currentValue) == false)
                        removeList.Add(item);
                }

                foreach (var item in removeList)
                {
                    DestroyPropObject(item);
                }
            }

            private void WeatherCenter_OnWindLevelChanged(int prevValue, int currentValue)
            {
                if (this.propList == null || this.propList.Count <= 0)
                    return;

                var removeList = new List<PropObject>();
                foreach (var item in this.propList)
                {
                    if (item.IsMatchWithWindLevelCondition(currentValue) == false)
                        removeList.Add(item);
                }

                foreach (var item in removeList)
                {
                    DestroyPropObject(item);
                }
            }

            private void Start()
            {
                // Forwards each prop dropped from the UI to SetNewPartFormIcon; the actual spawn
                // happens in the next Update.
                GlobalGameEvents.OnDroppedProp += (Item prop) =>
                {
                    SetNewPartFormIcon(prop);
                };
            }

            private void Update()
            {
                Debug.DrawLine(new Vector3(-4, -6), new Vector3(-4, 6), Color.red);

                ChangeProps();
            }

            private void ChangeProps()
            {
                if (this.newProps == null || this.newProps.Length == 0)
                    return;

                for (int i = 0; i < this.newProps.Length; i++)
                {
                    var newProp = this.newProps[i];
                    // Spawning stops at the first pending prop already shown VisibleCount times,
                    // or once propList reaches allItemCountLimit; with the default limit of 10 and
                    // 9 props placed, one more is added and the rest of newProps is discarded when
                    // it is cleared.
                    var propCount = CalculatePropCountByID(newProp.ID);

                    // this prop count is over visible count
                    // or item count is over allItemCountLimit.
                    if (propCount >= newProp.VisibleCount || this.propList.Count >= this.allItemCountLimit)
                        break;

                    this.propList.Add(InstantiateNewProp(newProp));
                }

                // Runs after spawning, so a new prop whose random position falls outside its area
                // or whose weather no longer matches is removed in the same frame.
                DestroyPropsNotInConditions();
                this.newProps = null;
            }

            private void DestroyPropsNotInConditions()
            {
                var removeList = new List<PropObject>();
                foreach (var propObject in this.propList)
                {
                    // if item is inside area, keep.
                    if (propObject.IsInsideOfArea() && propObject.IsMatchWithCurrentWeather())
                        continue;

                    removeList.Add(propObject);
                }

                removeList.ForEach((PropObject prop) =>
                {
                    DestroyPropObject(prop);
                });
            }

            private PropObject InstantiateNewProp(PropObject propObject)
            {
                Vector3 position = GetRandomPosition();

                // The clone is parented under this manager, and the prefab's own PropObject is
                // passed to Initialize so the clone can take its data.
                var obj = Instantiate(propObject.gameObject, position, Quaternion.identity, this.transform);

                var script = obj.GetComponent<PropObject>();
                script.Initialize(propObject);

                return script;
            }

            private Vector3 GetRandomPosition()
            {
                // X is drawn from -3 to 7 and Y from -3.2 to -2, both ends included for float
                // Random.Range, at a fixed Z of 30.
                float width = UnityEngine.Random.Range(-3.0f, 7.0f);
                float height = UnityEngine.Random.Range(-3.2f, -2.0f);
                return new Vector3(width, height, 30);
            }

            private int CalculatePropCountByID(string id)
            {
                int count = 0;
                for (int i = 0; i < this.propList.Count; i++)
                {
                    if (id == this.propList[i].ID)
                        count++;
                }
                return count;
            }

            public void SetNewPartFormIcon(Item item)
            {
                // The item's Id must name an entry in loadedItems, and every GameObject in its
                // Items needs a PropObject component.
                var objects = this.loadedItems.FindByName(item.Id).Items;

                for (int i = 0; i < objects.Length; i++)
                {
                    // newProps is allocated only when empty, so a second drop before Update
                    // consumes the queue overwrites the pending entries by index.
                    if (this.newProps == null || this.newProps.Length == 0)
                    {
                        this.newProps = new PropObject[objects.Length];
                    }

                    if (this.newProps != null)
                    {
                        this.newProps[i] = objects[i].GetComponent<PropObject>();
                    }
                    this.newProps[i].Item = item;
                }
            }

            public void DestroyPropObject(PropObject prop)
            {
                for (int i = 0; i < this.propList.Count; i++)
                {
                    if (this.propList[i].IsSame(prop))
                    {
                        this.propList[i].Destroy();
                        // Decrementing i keeps the index on the element that shifted into the
                        // removed slot, so every prop for which IsSame is true is destroyed, not
                        // just the first.
                        this.propList.RemoveAt(i--);
                    }
                }
            }
        }
    }
}
