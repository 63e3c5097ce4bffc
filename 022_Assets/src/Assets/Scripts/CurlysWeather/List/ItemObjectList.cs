using System;
using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// The prefabs of each item (the objects put on the character or in the scene), by the item's id.
    /// </summary>
    public class ItemObjectList : ScriptableObject
    {
        [SerializeField]
        private List<ItemObjects> list = new List<ItemObjects>();

        public ItemObjects FindByName(string name)
        {
            return list.Find(x => x.name == name);
        }

        [Serializable]
        public class ItemObjects
        {
            public string name;
            public GameObject[] Items;
        }
    }
}
