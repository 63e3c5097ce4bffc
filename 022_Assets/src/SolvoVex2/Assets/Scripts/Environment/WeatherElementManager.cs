/*
 * Keeps the scene's clouds and the current weather in step in both directions. Dropped or touched
 * clouds are added to or removed from the clouds list, the per-kind counts are then tested against
 * the weatherChangeConditions table, and the first passing entry requests a weather from
 * WeatherCenter. When WeatherCenter reports a new weather, clouds of other kinds are removed and
 * clouds are added or removed until the count fits that weather's range. Each change also updates
 * the cloud-count event and the combo balloon, and button interactability is refreshed on weather,
 * temperature and wind changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using SolvoVex;
using CurlysWeather.BehaviourTree;
using CurlysWeather.Combination;

namespace CurlysWeather
{
    public class WeatherElementManager : MonoBehaviour
    {
        [SerializeField] GameObject cloudPrefab;
        [SerializeField] Button lightningButton;
		[SerializeField] Button tornadoButton;
		[SerializeField] Button typhoonButton;
		[SerializeField] Sprite[] normalCloudSprites;
		[SerializeField] Sprite[] darkCloudSprites;
		[SerializeField] Sprite[] whiteCloudSprites;
		[SerializeField] AudioClip createCloudAudio;
		[SerializeField] AudioClip deleteCloudAudio;
		[SerializeField] TextBalloon textBalloon;
		[SerializeField] WeatherNameSign weatherNameSign;
		AudioSource audioSource;
		/// <summary>
		/// Spawned cloud objects in creation order; each object's name is its element name, and
		/// every count and lookup here identifies the kind by that name.
		/// </summary>
		List<GameObject> clouds;
		List<WeatherElement> weatherChangeConditions;
		Combo currentCombo;
		/// <summary>
		/// Creation counter used only for the z offset of new clouds; it is reset to zero when the
		/// list becomes empty.
		/// </summary>
		int currentCount = 0;
		/// <summary>
		/// Upper bound for entries that have no practical maximum cloud count.
		/// </summary>
		const int INFINITY = 100;
		Action<int, int> onConditionChanged;

        public void Awake()
        {
			currentCount = 0;
			audioSource = GetComponent<AudioSource>();

			if (textBalloon == null)
			{
				textBalloon = GameObject.FindObjectOfType<TextBalloon>();
			}

			if (weatherNameSign == null)
			{
				weatherNameSign = GameObject.FindObjectOfType<WeatherNameSign>();
			}

			clouds = new List<GameObject>();
			// Order matters because lookups take the first passing entry, so for rain clouds
			// Typhoon is tested before Raindrop; entries with an empty kind are judged on the
			// total cloud count, and the button fields are read only once, here.
			weatherChangeConditions = new List<WeatherElement>()
			{
				new WeatherElement("SnowCloud", 6, INFINITY, Element.Weather.Blizzard),
				new WeatherElement("SnowCloud", 4, 5, Element.Weather.Snowflake),
				new WeatherElement("RainCloud", 7, INFINITY, Element.Weather.Typhoon, typhoonButton),
				new WeatherElement("RainCloud", 4, INFINITY, Element.Weather.Raindrop),
				new WeatherElement("RainCloud", 5, INFINITY, Element.Weather.Lightning, lightningButton),
				new WeatherElement("RainCloud", 6, INFINITY, Element.Weather.Tornado, tornadoButton),
				new WeatherElement(string.Empty, 3, 3, Element.Weather.Cloud2),
				new WeatherElement(string.Empty, 2, 2, Element.Weather.Cloud1),
				new WeatherElement(string .Empty, 0, 1, Element.Weather.Sun),
			};

			GlobalGameEvents.OnDroppedWeatherElement += GlobalGameEvents_OnDroppedWeatherElement;
			WeatherCenter.OnWeatherChanged += WeatherCenter_OnWeatherChanged;

			// Keeping one delegate in a field lets OnDestroy unsubscribe the same instance.
			onConditionChanged = (int prev, int value) =>
			{
				SetButtonInteractableByConditionsPerWeather();
			};
			WeatherCenter.OnTemperatureChanged += onConditionChanged;
			WeatherCenter.OnWindLevelChanged += onConditionChanged;
		}

		void OnDestroy()
		{
			GlobalGameEvents.OnDroppedWeatherElement -= GlobalGameEvents_OnDroppedWeatherElement;
			WeatherCenter.OnWeatherChanged -= WeatherCenter_OnWeatherChanged;

			WeatherCenter.OnTemperatureChanged -= onConditionChanged;
			WeatherCenter.OnWindLevelChanged -= onConditionChanged;
		}

        void Update()
        {
			DeleteTouchedCloud();
        }

        void WeatherCenter_OnWeatherChanged(int prev, int value)
        {
			if (prev == value) return;

			// WeatherElement is a struct, so if no entry has this weather Find returns a default
			// with a null kind and a 0..0 range, which makes the next calls remove every cloud.
			WeatherElement condition = weatherChangeConditions.Find(x => (x.Weather.Equals(Element.Weather.Find(value))));
			string cloudKind = condition.CloudKind;

			// Removing other kinds first means the range check below counts only target-kind
			// clouds; an empty kind keeps every cloud. Example: Snowflake (SnowCloud 4..5) with
			// two NormalClouds and one SnowCloud removes both NormalClouds, then adds three
			// SnowClouds.
			DeleteCloudsExceptSameKind(cloudKind);
			// Clouds added here go through AddCloud only, not CheckWeatherChangeWhenAdded, so they
			// never request another weather.
			SetCloudNumberByWeatherCondition(condition, cloudKind);

			SetButtonInteractableByConditionsPerWeather();
		}

        void GlobalGameEvents_OnDroppedWeatherElement(string elementName, Vector3 worldPosition)
        {
			AddCloud(elementName, worldPosition);
			CheckWeatherChangeWhenAdded(elementName);
		}

		void AddCloud(string elementName, Vector3 droppedPosition)
		{
			// Names without "Cloud" are weather elements; they create nothing here and are handled
			// only by CheckWeatherChangeWhenAdded.
			if (elementName.Contains("Cloud"))
			{
				float newInitialX = droppedPosition.x;
				// Vector3.zero is what SetCloudNumberByWeatherCondition passes.
				if (droppedPosition == Vector3.zero)
				{
					// 직접 눌러서 생기는 경우에는 leftPosition 값들로 정함
					newInitialX = FindInitialLocalXPositionRandomly();
				}

				currentCount++;
				// Each new cloud sits 0.1 further along negative local z than the previous one, so
				// the third cloud since the list was last empty is at -0.3.
				GameObject cloudObject = Instantiate(cloudPrefab, transform.TransformPoint(newInitialX, transform.localPosition.y, -currentCount * 0.1f), Quaternion.identity, transform);
				cloudObject.name = elementName;

				Cloud newCloud = cloudObject.GetComponent<Cloud>();

				if (newCloud)
				{
					newCloud.Play();

					SpriteRenderer spriteRenderer = cloudObject.GetComponent<SpriteRenderer>();
					if (spriteRenderer)
					{
						// Sprites are chosen by exact name; any other name containing "Cloud"
						// keeps the prefab's sprite.
						if (elementName == "NormalCloud")
						{
							spriteRenderer.sprite = normalCloudSprites[UnityEngine.Random.Range(0, normalCloudSprites.Length)];
						}
						else if (elementName == "RainCloud")
						{
							spriteRenderer.sprite = darkCloudSprites[UnityEngine.Random.Range(0, darkCloudSprites.Length)];
						}
						else if (elementName == "SnowCloud")
						{
							spriteRenderer.sprite = whiteCloudSprites[UnityEngine.Random.Range(0, whiteCloudSprites.Length)];
						}
					}
				}
				clouds.Add(cloudObject);

				// Skipping while a sound plays keeps several clouds added in one call from
				// stacking their sounds.
				if (!audioSource.isPlaying)
				{
					// 메뉴에서 사라질 때 이슈로 인해서 Play() 대신 PlayOneShot 사용
					audioSource.PlayOneShot(createCloudAudio);
				}

				// Reports how many clouds of this same kind now exist.
				GlobalGameEvents.UpdateCloudCount(elementName, clouds.FindAll(x => (x.name == elementName)).Count);

				// A combo is kept for as long as the clouds still contain it; otherwise a new one
				// is picked at random from the current clouds.
				if (currentCombo == null || !currentCombo.Contains(clouds))
				{
					currentCombo = ComboLookup.FindComboRandomly(clouds);
				}
				UpdateAndDrawCombo();
			}
		}

        void UpdateAndDrawCombo()
        {
			if (currentCombo == null) return;

			// A combo the clouds no longer contain is dropped and its balloon closed; otherwise it
			// is redrawn with the new total count.
			if (!currentCombo.Contains(clouds))
			{
				currentCombo = null;
				textBalloon.CloseBalloon();
			}
			else
			{
				currentCombo.UpdateAndDraw(clouds.Count, textBalloon);
			}
		}

		float FindInitialLocalXPositionRandomly()
		{
			// A slot is taken when an existing cloud's InitialX equals it. Example: with clouds at
			// -3 and 3, the pick is among -6, 0 and 6.
			List<float> leftPositions = new List<float>() { -6f, -3f, 0f, 3f, 6f };
			List<float> tempPositions = new List<float>(leftPositions);

			foreach (var cloud in clouds)
			{
				Cloud c = cloud.GetComponent<Cloud>();
				tempPositions.Remove(c.InitialX);
			}

			float posX = 0f;
			if (tempPositions.Count > 0)
			{
				// 빈 자리가 있는 경우
				posX = tempPositions[UnityEngine.Random.Range(0, tempPositions.Count)];
			}
			else
			{
				// 빈 자리가 없으면 처음 값
				posX = leftPositions[UnityEngine.Random.Range(0, leftPositions.Count)];
			}

			return posX;
		}

		void DeleteCloud(GameObject cloudObject)
		{
			// Removing from the list first keeps this cloud out of the counts reported below.
			clouds.Remove(cloudObject);

			if (clouds.Count <= 0)
			{
				// Restarts AddCloud's z layering once no clouds remain.
				currentCount = 0;
			}

			Cloud cloud = cloudObject.GetComponent<Cloud>();

			if (cloud)
			{
				// Cloud handles the object's fade-out and removal; this class only drops its
				// reference.
				cloud.FadeOutAndDelete();

				if (!audioSource.isPlaying)
				{
					// 메뉴에서 사라질 때 이슈로 인해서 Play() 대신 PlayOneShot 사용
					audioSource.PlayOneShot(deleteCloudAudio);
				}

				GlobalGameEvents.UpdateCloudCount(cloud.name, clouds.FindAll(x => (x.name == cloud.name)).Count);

				UpdateAndDrawCombo();
			}
		}

        void SetCloudNumberByWeatherCondition(WeatherElement weatherChangeCondition, string elementName)
        {
			// clouds 개수가 타겟 범위에 이미 들어가 있는 경우
			if (weatherChangeCondition.MinimumNumberOfCloud <= clouds.Count && clouds.Count <= weatherChangeCondition.MaximumNumberOfCloud)
			{
				return;
			}

			// Example: Sun (no kind, 0..1) with three clouds gives removeCount 2 and deletes the
			// two oldest; Cloud2 (3..3) with one cloud gives addCount 2 and adds two NormalClouds.
			int addCount = weatherChangeCondition.MinimumNumberOfCloud - clouds.Count;
			int removeCount = clouds.Count - weatherChangeCondition.MaximumNumberOfCloud;
			// The kind always comes from the condition, whatever the caller passed.
			elementName = weatherChangeCondition.CloudKind;

			// 1. 작으면 추가
			if (addCount > 0)
			{
				// 조건 필요 구름 - 현재 구름 = (+)추가구름
				for (int i = 0; i < addCount; i++)
				{
					if (string.IsNullOrEmpty(elementName))
					{
						elementName = "NormalCloud";
					}
					AddCloud(elementName, Vector3.zero);
				}
			}
			// 2. 많으면 제거
			else if (removeCount > 0)
			{
				if (clouds.Count <= 0) return;

				// 현재 구름 - 조건 구름 = (+)삭제구름
				for (int i = 0; i < removeCount; i++)
				{
					GameObject deletingCloud = null;
					if (string.IsNullOrEmpty(elementName))
					{
						// With no kind, the oldest cloud goes first because the list keeps
						// creation order.
						deletingCloud = clouds[0];
					}
					else
					{
						deletingCloud = clouds.Find(x => (x.name == elementName));
					}

					// Stops early when no cloud of the kind is left to remove.
					if (deletingCloud == null) return;

					DeleteCloud(deletingCloud);
				}
			}
		}

		void DeleteTouchedCloud()
		{
			if (InputManager.IsTouchDown())
			{
				if (!InputManager.IsPointerOverUI())
				{
					// 머리 위 글씨 기술 중이면 touch 처리 안 함
					if (weatherNameSign.IsSigning) return;

					foreach (var cloud in clouds)
					{
						if (InputManager.IsTouchedThisObject(cloud.gameObject))
						{
							DeleteCloudAndCheckWeatherChange(cloud.gameObject);
							// Breaking is required because DeleteCloud changes clouds and
							// continuing the foreach would throw, so at most one cloud is deleted
							// per touch.
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Public entry that also re-evaluates the weather after the removal.
		/// </summary>
		public void DeleteCloudAndCheckWeatherChange(GameObject cloudObject)
		{
			DeleteCloud(cloudObject);
			CheckWeatherChangeWhenRemoved();
		}

        void DeleteCloudsExceptSameKind(string elementName)
        {
			if (string.IsNullOrEmpty(elementName)) return;

			if (clouds == null || clouds.Count <= 0) return;

			// Collecting into a separate list lets DeleteCloud change clouds during the loop.
			List<GameObject> deletingClouds = clouds.FindAll(x => (x.name != elementName));

			if (deletingClouds.Count <= 0) return;

			deletingClouds.ForEach(cloud => DeleteCloud(cloud));
		}

		void CheckWeatherChangeWhenAdded(string elementName)
		{
			bool isChanged = false;

			if (elementName.Contains("Cloud"))
			{
				// Only the dropped kind is counted and tested. Example: a fifth RainCloud fails
				// Typhoon (7+) and matches Raindrop (4+) unless Raindrop is already current;
				// Lightning and Tornado have buttons and are skipped.
				int cloudCount = clouds.FindAll(x => (x.name == elementName)).Count;
				List<WeatherElement> conditionCandidates = weatherChangeConditions.FindAll(x => (x.CloudKind == elementName));

				// 추가된 구름 반영하여 날씨 체크 함
				isChanged = ChangeWeatherIfCloudCountIsMatching(conditionCandidates, cloudCount);
			}
			else
			{
				// A weather element whose name matches a table weather is requested directly.
				if (weatherChangeConditions.Exists(x => (x.Weather.ToString() == elementName)))
				{
					WeatherCenter.OnWeatherButtonClicked("weather", elementName);
					isChanged = true;
				}
			}

			if (!isChanged)
			{
				// Falls back to the kind-less entries judged on all clouds, so three clouds of any
				// kinds select Cloud2.
				List<WeatherElement> conditionCandidates = weatherChangeConditions.FindAll(x => (string.IsNullOrEmpty(x.CloudKind)));

				// 원래 있던 구름 카운트 기준으로 날씨 체크 함
				ChangeWeatherIfCloudCountIsMatching(conditionCandidates, clouds.Count);
			}

			SetButtonInteractableByConditionsPerWeather();
		}

        /// <summary>
        /// Default arguments judge each entry on the clouds named by its own kind, so kind-less
        /// entries count zero and are skipped. Example: going from four SnowClouds to three fails
        /// Snowflake (4..5), then the fallback selects Cloud2 by the total of three.
        /// </summary>
        void CheckWeatherChangeWhenRemoved()
        {
			// 기본 셋팅으로 체크
			bool isChanged = ChangeWeatherIfCloudCountIsMatching();

			// 기본 셋팅이 아니면 일반 구름 수 기준으로 체
			if (!isChanged)
			{
				List<WeatherElement> conditionCandidates = weatherChangeConditions.FindAll(x => (string.IsNullOrEmpty(x.CloudKind)));

				// 원래 있던 구름 카운트 기준으로 날씨 체크 함
				ChangeWeatherIfCloudCountIsMatching(conditionCandidates, clouds.Count);
			}

			SetButtonInteractableByConditionsPerWeather();
		}

		/// <summary>
		/// 날씨 컨디션
		/// </summary>
		/// <param name="conditions">Weather Changing Conditions</param>
		/// <param name="cloudCount">-1 means init value</param>
		bool ChangeWeatherIfCloudCountIsMatching(List<WeatherElement> conditions = null, int cloudCount = -1)
		{
			bool isChanged = false;
			if (conditions == null) conditions = weatherChangeConditions;

			foreach (var condition in conditions)
			{
				int count = CalculateCloudCountIfNotInitialized(cloudCount, clouds.FindAll(x => (x.name == condition.CloudKind)).Count);

				if (count <= 0) continue;
				// Button-gated weathers are never requested by cloud count here.
				if (condition.ActivateButton) continue;
				if (condition.MinimumNumberOfCloud > count || count > condition.MaximumNumberOfCloud) continue;
				if (WeatherCenter.GetWeather().Weather == condition.Weather.Value) continue;

				{
					WeatherCenter.OnWeatherButtonClicked("weather", condition.Weather.ToString());
					return true;
				}
			}
			return isChanged;
		}

		int CalculateCloudCountIfNotInitialized(int referredCount, int currentCount)
		{
			// A non-negative count passed in overrides the per-kind count; -1 selects the per-kind
			// count.
			return (referredCount >= 0) ? referredCount : currentCount;
		}

		void SetButtonInteractableByConditionsPerWeather()
		{
			// In the table only Typhoon, Lightning and Tornado carry buttons.
			var conditionCandidates = weatherChangeConditions.FindAll(x => (x.ActivateButton != null));

			foreach (var condition in conditionCandidates)
			{
				// 구름 조건에 맞는지 체크
				bool isPassed = clouds.FindAll(x => (x.name == condition.CloudKind)).Count >= condition.MinimumNumberOfCloud;

				if (!isPassed)
				{
					condition.ActivateButton.interactable = false;
					continue;
				}
				else
				{
					// Each button gets a fresh behaviour tree that runs the temperature and wind
					// checks set for its weather, and it is interactable only when seq.Run()
					// succeeds.
					Blackboard blackboard = new Blackboard(new Clock());
					Sequencer seq = new Sequencer(blackboard);

					MetaInfoTemperatureWindChangePerWeather info = MetaTableTemperatureWindChangePerWeather.GetInfo(condition.Weather.Value);
					seq.AddChild(new CheckCondition(Enums.WeatherType.TEMPERATURE, info.TemperatureConditionOperator, info.TemperatureConditionValue, false))
						.AddChild(new CheckCondition(Enums.WeatherType.WIND, info.WindConditionOperator, info.WindConditionValue, false));

					condition.ActivateButton.interactable = (seq.Run()) ? true : false;
				}
			}
		}

		/// <summary>
		/// Immutable table row; as a struct, a failed List.Find yields its default with a null
		/// kind, a 0..0 range and no button.
		/// </summary>
		struct WeatherElement
		{
			public int MinimumNumberOfCloud { get { return minimumNumberOfCloud; } }
			public int MaximumNumberOfCloud { get { return maximumNumberOfCloud; } }
			public Element.Weather Weather { get { return weather; } }
			public string CloudKind { get { return cloudKind; } }
			public Button ActivateButton { get { return activateButton; } }

			private readonly string cloudKind;
			private readonly int minimumNumberOfCloud;
			private readonly int maximumNumberOfCloud;
			private readonly Element.Weather weather;
			private readonly Button activateButton;

			public WeatherElement(string cloudKind, int minimumNumberOfCloud, int maximumNumberOfCloud, Element.Weather weather, Button activateButton = null)
			{
				this.cloudKind = cloudKind;
				this.minimumNumberOfCloud = minimumNumberOfCloud;
				this.maximumNumberOfCloud = maximumNumberOfCloud;
				this.weather = weather;
				this.activateButton = activateButton;
			}
		}
	}
}
