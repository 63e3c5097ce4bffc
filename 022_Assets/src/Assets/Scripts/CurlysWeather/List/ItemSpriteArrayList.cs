using System;
using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// Lists of sprites by name. (the photos of each weather)
    /// </summary>
    public class ItemSpriteArrayList : ScriptableObject
    {
        [SerializeField]
        private List<ItemSprites> list = new List<ItemSprites>();

        // A copy of the list, for the caller to pick from.
        public List<Sprite> FindSpriteLIstByName(string name)
        {
            var found = list.Find(x => x.name == name);
            return found == null ? null : new List<Sprite>(found.sprites);
        }

        [Serializable]
        public class ItemSprites
        {
            public string name;
            public Sprite[] sprites;
        }
    }
}
