using UnityEngine;
using UnityEngine.UI;

namespace CurlysWeather
{
    /// <summary>
    /// A plane over the whole screen (a UI graphic drawn on top) that takes every touch while the game prevents input.
    /// </summary>
    public class BlockInputPlane : MonoBehaviour
    {
        private static BlockInputPlane instance;

        public static BlockInputPlane Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<BlockInputPlane>();
                }
                return instance;
            }
        }

        public void PreventInput()
        {
            GetComponent<Graphic>().enabled = true;
        }

        public void AllowInput()
        {
            GetComponent<Graphic>().enabled = false;
        }
    }
}
