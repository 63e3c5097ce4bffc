using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace CurlysWeather
{
	// 날씨패널의 설명을 갱신해준다.
	[RequireComponent(typeof(AudioSource))]
	public class WeatherInformationPanel : MonoBehaviour
	{
		[SerializeField]
		private AudioClipList		narrationClipList;

        [SerializeField]
		private ItemSpriteArrayList weatherImageArrayList;

		[SerializeField]					// 이미지 컨텐츠 담을 오브젝트.
		private RectTransform		photoContent;

		[SerializeField]					// 패널 크기 및 이미지 간격값.
		private float				imageWidth = 200f;
		[SerializeField]
		private int					imageGap				= 25;

        #region 메인 설명 컴포넌트들

        private Text				mainName;
		private Text				explainText;

		#endregion

		private StringBuilder		textContainer;

		private AudioSource			narrationAudioSource;		// 나레이션 소리.

		private int					prevWeather;				// 마지막 날씨.

		private bool				isOpen;

		#region Property
		public bool IsOpen
		{
			get { return isOpen; }
			set
			{
				isOpen = value;
				
				// 텍스트 패널이 닫혀있을때 나레이션은 중지해야 합니다.
				if (isOpen && !narrationAudioSource.isPlaying)
				{
					// A non-zero time means the clip was paused partway, so it resumes from there.
					// Otherwise it starts from the beginning.
					if (narrationAudioSource.time != 0f)			// 멈췄던 지점부터 다시 시작한다.
						narrationAudioSource.UnPause ();
					else									narrationAudioSource.Play();
				}
				else									narrationAudioSource.Pause();
			}
		}
		#endregion 


		private void Awake()
		{
            mainName = transform.GetChild (0).GetComponent<Text>();
            //0 자리에 날씨 이름 텍스트

            explainText = transform.GetChild (1).GetComponentInChildren<Text>();
            //1 자리에 플레인, 텍스트가 자식1개씩 가지고 있음.

			narrationAudioSource = GetComponentInChildren<AudioSource>();
            //나레이션 AudioSource

            textContainer = new StringBuilder ();

			// 날씨가 바뀔때 갱신시켜줌.
			WeatherCenter.OnWeatherChanged += OnWeatherChanged;
		}

		private void OnDestroy ()
		{
			WeatherCenter.OnWeatherChanged -= OnWeatherChanged;
		}

		private void OnWeatherChanged (int prev, int weather)
		{
			// prevWeather starts at 0, so a first weather whose value is 0 is ignored.
			if (prevWeather == weather)						return;
			prevWeather = weather;

            // Info File
            SolvoVex.MetaInfoWeatherInformation weatherInfo = SolvoVex.MetaTableWeatherInformation.GetInfo(weather);

			mainName.text		= weatherInfo.WeatherName;
            explainText.text    = ConvertText(weatherInfo.WeatherText);

                                                    // Info file에 나레이션 파일 이름을 넣어놓고 해당 파일을 AudioObjData리스트에서 inspector에 적어놓은 리스트로 불러옴
            narrationAudioSource.clip = narrationClipList.FindByName(weatherInfo.NarrationFile);

            // 아이템 이미지 로딩
			List<Sprite> spriteList = weatherImageArrayList.FindSpriteLIstByName(weatherInfo.SpriteListId);

            // If there is no list for this weather, the images from the previous weather stay.
            if (spriteList != null)      InsertImageInPhotoPanel(spriteList);
			
            // 날씨 이름 색 변경
			if		(weather == Element.Weather.Sun.Value)          mainName.color = new Color32(255, 255, 170, 255);
			else if (weather == Element.Weather.Cloud1.Value)           mainName.color = new Color32(230, 230, 230, 255);
			else if (weather == Element.Weather.Cloud2.Value)           mainName.color = new Color32(210, 210, 210, 255);
			else if (weather == Element.Weather.Raindrop.Value)			mainName.color = new Color32(130, 200, 255, 255);
			else if (weather == Element.Weather.Snowflake.Value)		mainName.color = new Color32(200, 226, 255, 255);
			else if (weather == Element.Weather.Blizzard.Value)			mainName.color = new Color32(255, 255, 255, 255);
			else if (weather == Element.Weather.Lightning.Value)		mainName.color = new Color32(255, 255, 0, 255);
			else if (weather == Element.Weather.Tornado.Value)			mainName.color = new Color32(0, 130, 120, 255);
			else if (weather == Element.Weather.Typhoon.Value)			mainName.color = new Color32(200, 70, 255, 255);
		}

		// 나레이션 재생 체크 코루틴
		private IEnumerator NarrationPaly ()
		{
			yield return new WaitUntil (() => { bool isActive = true;   return IsOpen == isActive; });

            narrationAudioSource.Play();
			yield return new WaitUntil (() => { return !IsOpen; });
            StartCoroutine(NarrationPaly());
		}

        // TEXT파일에서 \n으로 되어 있으면 줄바꿈으로
        private string ConvertText(string text)
        {
            string str = text;

            if (!string.IsNullOrEmpty(str))
            {
                // The verbatim string matches a literal backslash followed by n and turns it into
                // a real line break.
                string strChange = str.Replace(@"\n", "\n");
                return strChange;
            }
            return text;
        }

        private void InsertImageInPhotoPanel(List<Sprite> spriteList)
        {
            // Random entries are removed until three remain; for example, 5 sprites lose 2.
            // Random.Range's int upper bound is exclusive, so the index is always valid. The list
            // passed in is modified.
            if (spriteList.Count > 3)       // 기상특보 아이템부터 3개 이상일 때 3개만 가져오기 위해서.
            {
                int loopCount = spriteList.Count - 3;

                for (int i = 0; i < loopCount; i++)
                {
                    int removeIndex = Random.Range(0, spriteList.Count);
                    spriteList.RemoveAt(removeIndex);
                }
            }

            int requiredSprite = spriteList.Count;                                  // 스프라이트(이미지) 를 재정렬하여 시행하기 위한 카운부분
            // This is negative when enough children already exist. Children are never removed; the
            // surplus is disabled below.
            int addChild = requiredSprite - photoContent.childCount;                // sprite 갯수만큼 ImageObject 만들기 위해서
            float contentsWidth = requiredSprite * (imageWidth + imageGap + 5f);    // photo 패널 크기
            int curChild = photoContent.childCount;

            for (int i = 0; i < addChild; i++)          // 이미지 자식 photoContent에 추가
                MakeImageObject(null, imageWidth, imageGap, curChild + i);
                        
            // Disabled Image components are still returned, so images switched off last time get
            // reused.
            var images = photoContent.GetComponentsInChildren<Image>();

            for (int i = 0; i < images.Length; i++)     // 이미지 갯수 만큼 들고 있는 스프라이트리스트 중 객체 수 만큼 복사
            {
                // The assignment is intentional: it enables the first requiredSprite images and
                // disables the rest, which keep their old sprite.
                if (images[i].enabled = (i < requiredSprite))
                    images[i].sprite = spriteList[i];
            }
        }

        //New_Ojbect & adding element
        private void MakeImageObject(Sprite sprite, float width, int gap, int i)
		{
			GameObject go = new GameObject ("Image", new System.Type[]{typeof(RectTransform)});

            //GameObject.Image 만들기
            RectTransform rt = go.GetComponent<RectTransform> ();
			rt.anchorMin		= new Vector2 (0f, 0f);
			rt.anchorMax		= new Vector2 (0f, 1f);
			// Anchored to the left edge and stretched to the parent's height, with a fixed width.
			rt.sizeDelta		= new Vector2 (width, 0f);

            //RectTransform 값 넣기
            float xPos	= 0.5f * width + i * (width + gap);
			// This is the centre of slot i. With width 200 and gap 25, slot 2 sits at 100 + 2 ×
			// 225 = 550.
			rt.localPosition	= new Vector2 (xPos, 0f);

            //Image Setting
            Image image			= go.AddComponent<Image> ();
			image.sprite		= sprite;
			// false keeps the local position and size set above instead of preserving the world
			// position.
			go.transform.SetParent (photoContent, false);
		}
	}
}
