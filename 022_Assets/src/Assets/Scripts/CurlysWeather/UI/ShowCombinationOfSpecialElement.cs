using System.Text;
using UnityEngine;
using SolvoVex;
using CurlysWeather.Combination;
using CurlysWeather.Enums;

namespace CurlysWeather
{
    /// <summary>
    /// Shows in the text balloon how to make a special weather element (lightning, tornado, typhoon) of its button:
    /// the clouds it needs, the wind level its weather asks in the meta data, and itself.
    /// </summary>
    public class ShowCombinationOfSpecialElement : MonoBehaviour
    {
        [SerializeField]
        private string cloudKind = ElementType.RAINCLOUD;

        [SerializeField]
        private int cloudCount;

        [SerializeField]
        private float waitingTime = 0f;

        private TextBalloon textBalloon;

        private void Start()
        {
            textBalloon = FindObjectOfType<TextBalloon>();
        }

        public void ShowCombinationToText()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < cloudCount; i++)
            {
                sb.AppendFormat("<sprite={0}> + ", ComboLookup.SpriteIndexFinder[cloudKind]);
            }

            int weather = Element.Weather.Find(gameObject.name).Value;
            MetaInfoTemperatureWindChangePerWeather info = MetaTableTemperatureWindChangePerWeather.GetInfo(weather);
            int windSprite;
            if (info != null && ComboLookup.SpriteIndexFinder.TryGetValue("wind" + info.WindConditionValue, out windSprite))
            {
                sb.AppendFormat("<sprite={0}> + ", windSprite);
            }

            sb.AppendFormat("<sprite={0}> = ?", ComboLookup.SpriteIndexFinder[gameObject.name]);

            textBalloon.PopUpText(sb.ToString(), waitingTime);
        }
    }
}
