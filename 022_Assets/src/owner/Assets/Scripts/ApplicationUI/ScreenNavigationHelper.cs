using Audio;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Screens;

namespace ApplicationUI
{
	/// <summary>
	///
	/// UI 화면전환, 배경음악, UI Sound Effect 함수 다루는 Class
	///
	/// </summary>
	public class ScreenNavigationHelper : MonoBehaviour
	{
		/* Instance */
		public static ScreenNavigationHelper Instance = null;

		/* Audio Sources */
		private AudioMaster audioMaster;

		[SerializeField]
		[Tooltip("One button text.")]
		private AudioClip audioClip = null;

		private void Start()
		{
			if (Instance == null)
			{
				Instance = this;
			}

			if (audioMaster == null)
			{
				audioMaster = AudioMaster.GetAudioMaster();
			}
		}

		/// <summary>
		/// 버튼 클릭 시 재생되는 사운드
		/// </summary>
		public void ButtonSoundPlay()
		{
			if (audioMaster == null)
			{
				return;
			}

			audioMaster.PlayAudioClip(audioClip, "Master", false, 0.0f, false);
		}

		/// <summary>
		/// 버튼 클릭 시 재생되는 사운드
		/// 조건 : 연결되는 화면이 Load되어 있어야한다.
		/// </summary>
		/// <param name="screenID"></param>
		public void ButtonMoveSoundPlay(string screenID)
		{
			if (audioMaster != null)
			{
				audioMaster.PlayAudioClip(audioClip, "Master", false, 0.0f, false);
			}

			ScreenManager.Global.SetActiveScreen(screenID);
		}

		/// <summary>
		/// 버튼 클릭 시 다음 화면으로 넘어가게 하는 함수
		/// </summary>
		/// <param name="screenID"></param>
		public void ScreenMove(string screenID)
		{
			ScreenManager.Global.SetActiveScreen(screenID);
		}

		/// <summary>
		/// 이전 화면으로 돌아가는 함수
		/// </summary>
		public void ScreenBack()
		{
			ScreenManager.Global.SetPreviousScreen();
		}

		/// <summary>
		/// 버튼 클릭 시 Account 화면을 불러와주는 함수
		/// Screen ID를 미리 지정해 놓은 것이 있어서 그것을 따라 가는 것.
		/// </summary>
		public void ButtonMoveBundleAccount()
		{
			string path = System.IO.Path.Combine(Application.streamingAssetsPath, "Bundles/System/application_ui_parents");
			ScreenManager.Global.LoadScreen(path, "screen_Account");
		}

		/// <summary>
		/// 이전 화면으로 돌아가면서 Sound를 재생해주는 함수
		/// </summary>
		public void ButtonGoBackMoveSoundPlay()
		{
			if (audioMaster != null)
			{
				audioMaster.PlayAudioClip(audioClip, "Master", false, 0.0f, false);
			}

			ScreenManager.Global.SetPreviousScreen();
		}

		/// <summary>
		/// 공지사항에 들어가면 BGM을 잠시 중지해주는 함수 
		/// 시간도 표기해 둬 자연스럽게 Fade out 처리가 가능하다.
		/// </summary>
		/// <param name="pauseFadeLength"></param>
		public void MusicPlayPauseTrue(float pauseFadeLength)
		{
			MusicPlayer.Instance.SetPause(true, pauseFadeLength);
		}

		/// <summary>
		/// 공지사항에서 나오면 원래 BGM들이 들리게하는 함수
		/// 시간도 표기해 둬 자연스럽게 Fade out 처리가 가능하다.
		/// </summary>
		/// <param name="pauseFadeLength"></param>
		public void MusicPlayPausefalse(float pauseFadeLength)
		{
			MusicPlayer.Instance.SetPause(false, pauseFadeLength);
		}
	}
}
