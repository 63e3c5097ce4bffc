using UnityEngine;
using UnityEngine.UI;

namespace CurlysWeather
{
	// Drag 툴팁에 화살표 그림을 그리고 애니메이션을 재생한다.
	[RequireComponent (typeof(Image))]
	[RequireComponent (typeof(Animator))]
	public class WeatherPanelArrowEffect : MonoBehaviour 
	{
		private Button				button;
		private Image				Image;
		private Animator			anim;

		private DragWeatherElement	dragWeather;

		private bool				clicked;

		#region Unity_Event_Function
		void Awake ()
        {
			// 컴포넌트 할당 처리한다.
			if (button == null)				button		= GetComponentInParent<Button> ();
			if (dragWeather == null)		dragWeather	= button.GetComponent<DragWeatherElement> ();

			Image		= GetComponent<Image> ();
			anim		= GetComponent<Animator> ();

			// 버튼 클릭에 대한 처리.
			button.onClick.AddListener (() => {
				SetEnabledImageAndAnimation (false);
				clicked = true;
			});
		}

        void Update ()
        {
			// 버튼을 클릭했을때.
			if (clicked)
			{
				// 아직 완료되지 않았으면 예외처리.
				if (button.interactable)
					return;

				clicked = false;
			}
			else
			{
				// 활성화 여부를 설정.
				SetEnabledImageAndAnimation (button.interactable);
			}
        }
		#endregion Unity_Event_Function


		#region Local_Function
		// Image와 Animation을 활성화한다.
		private void SetEnabledImageAndAnimation (bool enable)
		{
			if (Image.enabled == enable)
				return;

			Image.enabled		= enable;
			anim.enabled		= enable;
		}
		#endregion Local_Function
	}
}
