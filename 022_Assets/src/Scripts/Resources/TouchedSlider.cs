using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using CurlysWeather.Element;

namespace CurlysWeather 
{
	// 슬라이더의 터치등을 처리.
	[RequireComponent(typeof(AudioSource))]
	public class TouchedSlider : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]			// 큰범주 str
		private string	kind_big;

		[SerializeField]			// 화씨, 섭씨 변환 토글
		private Toggle	toggleCelsius;

        [SerializeField]			// 화씨 , 섭씨 변환토글
		private Toggle	toggleFahrenheit;

        [SerializeField]			// 화씨 , 섭씨 변환 버튼 ON 이미지
        private Sprite	cNf_On;

        [SerializeField]			// 화씨, 섭씨 변환 버튼 OFF 이미지
        private Sprite	cNf_Off;

        #region AudioClip

        [SerializeField]
        private AudioClip celsiusClip;          // 섭씨 탭 누를 때 클립.
        [SerializeField]
        private AudioClip fahrenheitClip;          // 화씨 탭 누를 때 클립.
        #endregion

        private AudioSource	audio;      // 토글버튼 스위칭시 나오는 audio sprite클립.
        private RectTransform toggleGroup;
		private Image		toggleOn;	// 섭씨 또는 화씨
		private Image		toggleOff;	// 화씨 또는 섭씨
		private Slider		slider;		// 온도 슬라이더

		private int			sliderValue;

		private bool		isToggleCelsiusActivated = true;


		#region Property
		public int SliderValue
		{
			get { return sliderValue; }
			set
			{
				sliderValue = value;
				// Fires on every assignment, even when the value has not changed.
				GlobalGameEvents.ChangedSliderValue(value);
			}
		}

        public bool IsToggleCelsiusActivated
        {
            get
            {
                return isToggleCelsiusActivated;
            }
        }
        #endregion 


        #region Unity_Event_Function
        private void Awake()
		{
            // 토글그룹 member 가져오기
            if (toggleGroup == null)
            {
                // Relies on the hierarchy: the parent's second child is the toggle group, and its
                // first and second children hold the two toggle images.
                toggleGroup = transform.parent.GetChild(1).GetComponent<RectTransform>();
                toggleOn = toggleGroup.GetChild(0).GetComponent<Image>();
                toggleOff = toggleGroup.GetChild(1).GetComponent<Image>();
            }

            audio = GetComponent<AudioSource>();
            slider = GetComponent<Slider>();

			// Temperature Slider.
			slider.onValueChanged.AddListener (OnTouchedSlider);
        
            toggleCelsius.onValueChanged.AddListener(OnTouchedCelsiusToggle);
            toggleFahrenheit.onValueChanged.AddListener(OnTouchedFahrenheitToggle);

			// 외부에서 온도가 변경되는 것을 처리.
			 WeatherCenter.OnTemperatureChanged += TemperatureChanged;

			// 첫 시작시 Slider_Panel을 비활성화 한다.
            transform.parent.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            WeatherCenter.OnTemperatureChanged -= TemperatureChanged;
        }

		private void OnEnable()
		{
			// Setting slider.value fires onValueChanged. OnTouchedSlider ignores it when it equals
			// SliderValue.
			slider.value = sliderValue;
		}

		private void OnDisable()
		{
			NotifyValueToCenter ();
		}

        #endregion 


        #region Local_Function
		// 현재의 값을 중앙으로 알린다.
		private void NotifyValueToCenter ()
		{
			int value = SliderValue;

			// The center always receives Celsius. The int cast truncates toward zero, so a
			// converted 10.9 becomes 10 and -0.5 becomes 0.
			if (!isToggleCelsiusActivated)
				value = (int)Temperature.FahrenheitToCelsius (SliderValue);

			WeatherCenter.OnWeatherButtonClicked (kind_big, value.ToString());
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// 설정후에 종료 할때 값을 저장한다. (종료될때가 아니고 닫으면)
			NotifyValueToCenter ();
            transform.parent.gameObject.SetActive(false);
        }


		// temperature 변경에 따른 Slider값 변경
		private void TemperatureChanged (int prevTemperature, int temperature)
		{
			// Incoming temperatures are Celsius, so they are converted to the slider's current
			// unit before being stored.
			if (!isToggleCelsiusActivated)
				temperature = (int)Temperature.CelsiusToFahrenheit (temperature);

			SliderValue = temperature;
		}
		// 슬라이더 온도값 변경시, SliderValue변경
		private void OnTouchedSlider (float value)
		{
			// Skips the echo of values written back to the slider. The cast drops any fraction.
			if (SliderValue == value)	return;
			SliderValue = (int)value;
		}
		#endregion 





        #region Callback_Functions
        // 버튼이 켰을 때 temperature 값만 바꿔주기
        private void OnTouchedCelsiusToggle(bool isOn)
        {
            if (!isOn)  return;     // onValueChange 가 두가지 버튼 전부 두번 호출 되는데 한개만 호출되도록 하기.

            // Already in Celsius. Converting again would shift the range a second time.
            if (isToggleCelsiusActivated) return;

            // The value is converted before the range changes because Slider clamps its value to
            // min/max. Otherwise a Fahrenheit value above the new Celsius max would be clamped
            // before it is converted.
            float sliderValue = Temperature.FahrenheitToCelsius(slider.value);
            slider.minValue = Temperature.FahrenheitToCelsius(slider.minValue);
            slider.maxValue = Temperature.FahrenheitToCelsius(slider.maxValue);
            slider.value = sliderValue;
			OnCnFSpriteSwitch (true);

            // The flag flips last, so slider events raised by the range change still see the old
            // unit.
            isToggleCelsiusActivated = true;
        }

        // 버튼이 켰을 때 temperature 값만 바꿔주기
        private void OnTouchedFahrenheitToggle(bool isOn)
        {
            if (!isOn)  return;     // onValueChange 가 두가지 버튼 전부 두번 호출 되는데 한개만 호출되도록 하기.

            if (!isToggleCelsiusActivated) return;

            float sliderValue = Temperature.CelsiusToFahrenheit(slider.value);
            slider.minValue = Temperature.CelsiusToFahrenheit(slider.minValue);
            slider.maxValue = Temperature.CelsiusToFahrenheit(slider.maxValue);
            slider.value = sliderValue;
			OnCnFSpriteSwitch (false);

            isToggleCelsiusActivated = false;
        }
        #endregion


        #region C/F Switch
        // C/F 스위치시 switch Toggle 이미지 Switch
        private void OnCnFSpriteSwitch(bool isExchange)
        {
            if (!isExchange)
            {
                toggleOn.sprite = cNf_Off;
                toggleOff.sprite = cNf_On;
                audio.PlayOneShot(fahrenheitClip);
            }
            else
            {
                toggleOn.sprite = cNf_On;
                toggleOff.sprite = cNf_Off;
                audio.PlayOneShot(celsiusClip);
            }
        }
        #endregion
    }
}
