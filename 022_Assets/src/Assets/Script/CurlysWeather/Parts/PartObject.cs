using UnityEngine;

namespace CurlysWeather
{
    namespace Parts
    {
        /// <summary>
        /// A part of the character's clothes and the body places it covers.
        /// </summary>
        public class PartObject : MonoBehaviour
        {
            [SerializeField]
            private PartInformation.PartType[] fitPositions;

            public PartInformation.PartType[] FitPositions { get { return fitPositions; } }
        }
    }
}
