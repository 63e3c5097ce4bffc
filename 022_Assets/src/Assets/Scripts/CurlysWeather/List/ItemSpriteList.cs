using System;
using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// The icon sprite of each item, by the item's id.
    /// </summary>
    public class ItemSpriteList : ScriptableObject
    {
        [SerializeField]
        private List<ItemSprite> list = new List<ItemSprite>();

        public ItemSprite FindByName(string name)
        {
            return list.Find(x => x.name == name);
        }

        [Serializable]
        public class ItemSprite
        {
            public string name;
            public Sprite sprite;
        }
    }
}
