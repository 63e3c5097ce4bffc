using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CurlysWeather.Tweener;

namespace CurlysWeather
{
	// 버튼의 터치를 중앙에 알린다.
	public class TouchedButton : MonoBehaviour
	{
		[SerializeField]			// 큰범주 str
		private string			kind_big;
		[SerializeField]			// 중간범주 ID || value (custom 구분용) str
		private string			kind_middle;

		private AudioSource		audioSource;
		private Button			button;

		/// <summary>
		/// Shared by every instance, so one touch reaches every button subscribed in Awake. The
		/// no-op initial handler means invoking it never hits null.
		/// </summary>
		private static event System.Action<TouchedButton>	OnFadeOutAction = a => {	return;		};		// OnFadeOutAction 이벤트.

		private float			fadeOutTime = 1f;					// 페이드아웃 되는데 걸리는 시간.


		#region Unity_Event_Function
		private void Awake ()
		{
			button = GetComponent<Button> ();           
			button.onClick.AddListener (OnTouched);

			audioSource = GetComponent<AudioSource> ();

			OnFadeOutAction += OnFadeOut;
		}

		private void OnDestroy()
		{
			OnFadeOutAction = a => {	return;	 };
		}

		private void OnEnable()
		{
			button.interactable = true;
		}
		#endregion Unity_Event_Function


		#region Local_Function
		// 해당 버튼 이외의 다른 버튼에 터치가 되면 애니메이션과 함께 비활성화한다.
		private void OnFadeOut(TouchedButton touchedButton)
		{
			if(touchedButton == this)
			{
				if(transform.parent.GetComponent<Image>())										// 아이콘 Panel의 색상 변경.
					transform.parent.GetComponent<Image>().CrossFadeAlpha (0f, fadeOutTime, true);
			}
			else
			{
				if(audioSource &&  audioSource.isPlaying)					audioSource.Stop();				// 터치시에 오디오재생 되던 것 처리.
			}
			
			// StartCoroutine fails on an inactive object, so buttons that are already hidden skip
			// the fade.
			if(gameObject.activeInHierarchy && GetComponent<CanvasRenderer>())
				StartCoroutine (FadeOut (GetComponent<CanvasRenderer> (), 0f, fadeOutTime));

			// This blocks repeat taps on every button, including the touched one. OnEnable turns
			// interaction back on.
			button.interactable = false;
		}      
		       
        // 버튼이 연타되는 것을 방지하고,
        // 외부에 버튼이 클릭됨을 알립니다.
        private void OnTouched ()
		{     
            WeatherCenter.OnWeatherButtonClicked( kind_big, kind_middle);


			// 사운드 재생.
			if(audioSource)					audioSource.Play();

			// 터치시 처리.
			iTween.PunchScale(gameObject, Vector3.one * 0.5f, fadeOutTime);
			// This runs after Play, so the touched button keeps its sound while the other buttons
			// stop theirs.
			OnFadeOutAction(this);	// 해당 버튼을 제외한 나머지 버튼들이 꺼짐
			StartCoroutine (DeactivateAfterFewSeconds ());
		}

		// 페이드아웃 이후에 호출한다.
		private IEnumerator DeactivateAfterFewSeconds ()
		{
			yield return new WaitForSeconds (fadeOutTime);
			transform.parent.gameObject.SetActive (false);
		}

		// CanvasRenderer의 알파값을 목표값까지 서서히 줄인다.
		private IEnumerator FadeOut (CanvasRenderer renderer, float target, float duration)
		{
			// Starts at full alpha whatever the current value is. The last step may end slightly
			// below the target.
			float alpha = 1f;

			while (alpha > target)
			{
				alpha -= Time.deltaTime / duration;
				renderer.SetAlpha (alpha);
				yield return null;
			}
		}
		#endregion Local_Function
	}
}
