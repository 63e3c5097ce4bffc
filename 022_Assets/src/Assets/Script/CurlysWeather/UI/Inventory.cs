/*
 * Rebuilds a row of item objects under this RectTransform whenever the weather or the wind level
 * changes. Both handlers call the same reload, which destroys the previous objects, looks up the
 * items for the current weather, resizes the row and creates one prefab instance per item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    [RequireComponent(typeof(RectTransform))]
    public class Inventory : MonoBehaviour
    {
        [SerializeField]
        private ItemSpriteList spriteList;

        [SerializeField]
        private GameObject itemPrefab;

        [SerializeField]
        private List<GameObject> itemObjects;
        
        private RectTransform rect;

        private void Awake()
        {
            this.rect = GetComponent<RectTransform>();
            // These are static events, so the matching removal in OnDestroy keeps destroyed
            // instances from being called.
            WeatherCenter.OnWeatherChanged += WeatherCenter_OnWeatherChanged;
            WeatherCenter.OnWindLevelChanged += WeatherCenter_OnWindLevelChanged;
        }

        private void OnDestroy()
        {
            WeatherCenter.OnWeatherChanged -= WeatherCenter_OnWeatherChanged;
            WeatherCenter.OnWindLevelChanged -= WeatherCenter_OnWindLevelChanged;
        }

        private void WeatherCenter_OnWeatherChanged(int prevWeather, int weather)
        {
            ReloadItems();
        }

        private void WeatherCenter_OnWindLevelChanged(int prevWindLevel, int windLevel)
        {
            // The lookup uses only the current weather, not the wind level.
            ReloadItems();
        }

        private void ReloadItems()
        {
            // Destroy object in inventory before add new.
            foreach (var item in itemObjects)
            {
                Destroy(item);
            }
            // Clear object list in inventory.
            itemObjects.Clear();

            var list = Parts.ItemTable.Find(WeatherCenter.GetWeather());
            // On a null or empty list the old objects are already gone and the width stays
            // unchanged.
            if (list == null || list.Count <= 0) return;

            // Width grows by 100 per item plus 100; for example, 3 items give 400.
            float size = 100 + list.Count * 100;
            rect.sizeDelta = new Vector2(size, 0);

            foreach (var item in list)
            {
                var obj = Instantiate(itemPrefab);
                itemObjects.Add(obj);
                obj.name = item.Id;
                obj.transform.SetParent(this.transform);
                // SetParent keeps the world transform by default, which can change local scale, so
                // scale is reset here.
                obj.transform.localScale = Vector3.one;

                var sprite = this.spriteList.FindByName(item.Id);
                // Items without a matching sprite keep their object but are never initialized.
                if (sprite == null)
                    continue;

                var img = this.spriteList.FindByName(item.Id).sprite;
                if (img == null)
                    continue;

                var ui = obj.GetComponent<UiItem>();
                ui.Initialize(item, img);
            }
        }
    }
}
