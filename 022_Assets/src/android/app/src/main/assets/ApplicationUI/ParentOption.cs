/*
 * Drives a parent settings screen. Initialize reads the persisted settings into cached toggle
 * flags, sprites, a build-version badge, a cache-storage slider and language markers, and closes
 * every popup. The handlers write each change back through the PersistentSettings singleton and
 * save it. The storage slider works in one of two modes: when storageSettingValues has entries, it
 * steps through those presets by index; otherwise it runs from 0 to 1 and maps linearly between
 * minimumStorageBytes and maximumStorageBytes. The guide popup jumps its scroll content to a
 * chosen panel and highlights that panel's button.
 */
using UnityEngine;
using UnityEngine.UI;
using Localization;

namespace ApplicationUI
{
    public class ParentOption : MonoBehaviour
    {
        /// <summary>
        /// Pairs one toggle button's image with its cached on/off flag; the flag is filled from the
        /// settings by Initialize, not from the inspector.
        /// </summary>
        [System.Serializable]
        private class ButtonInfo
        {
            [Tooltip("Button image.")]
            public Image buttonImage;

            [HideInInspector]
            public bool buttonOn;
        }

        [System.Serializable]
        private class HelpPopup
        {
            [Tooltip("Background object.")]
            public GameObject backGround;

            [Tooltip("Background image.")]
            public Image backGroundImage;

            [Tooltip("Title text.")]
            public Text title;

            [Tooltip("Description text.")]
            public Text desc;
        }

        /// <summary>
        /// Indexed by the integer values of SettingsToggleButton in Initialize and OnToggle, so the
        /// array order must match that enum.
        /// </summary>
        [Tooltip("Information buttons."), SerializeField]
        private ButtonInfo[] buttonInfos = new ButtonInfo[0];

        /// <summary>
        /// Element 0 is shown when a toggle is on and element 1 when it is off.
        /// </summary>
        [Tooltip("Toggle state images."), SerializeField]
        private Sprite[] toggleImages = new Sprite[0];

        [Tooltip("GuidePopup popup Gameobject"), SerializeField]
        private GameObject guidePopup;

        [Tooltip("Build version text."), SerializeField]
        private Text buildVersion;

        [Tooltip("Build version text."), SerializeField]
        private Image versionImage;

        [Tooltip("Build version text."), SerializeField]
        private Text versionText;

        [Tooltip("Privacy policy popup object."), SerializeField]
        private GameObject privacyPolicyPopup;

        [Tooltip("Cache storage setting slider."), SerializeField]
        public Slider storageSlider;

        [Tooltip("Cache storage setting text."), SerializeField]
        private Text storageText;

        [Tooltip("Help popup UI controls."), SerializeField]
        private HelpPopup helpPopup;

        [Tooltip("Language selection images."), SerializeField]
        private Image[] languageSelectImages = new Image[0];

        /// <summary>
        /// Parallel to languageSelectImages: entry i is the language code whose marker image is at
        /// index i.
        /// </summary>
        [SerializeField]
        private string[] languageChoices;

        [Tooltip("Text of content."), SerializeField]
        private Text contentText;

        [Tooltip("Rect of content."), SerializeField]
        private RectTransform contentRect;

        [Tooltip("guidePenals in content_parentGuide in Scrollview."), SerializeField]
        private Transform[] guidePenals;

        [Tooltip("content_parentGuide in Scrollview in GuidePopup."), SerializeField]
        private Transform contentPanel;

        [Tooltip("guide penal Buttons."), SerializeField]
        private GameObject[] guidePenalbuttons;

        [Tooltip("guideButton Toggle images."), SerializeField]
        private Sprite[] guidebuttonImage;

        [Tooltip("guide penal Buttons."), SerializeField]
        private ScrollRect guideScrollRect;

        [Tooltip("The minimum storage size in bytes (default 256MB)."), SerializeField]
        private long minimumStorageBytes = 256 * 1024 * 1024;

        [Tooltip("The maximum storage size in bytes (default 2GB)."), SerializeField]
        private long maximumStorageBytes = 2048L * 1024 * 1024;

        /// <summary>
        /// When this array is non-empty, the slider moves in whole steps over its indices instead
        /// of over the continuous byte range.
        /// </summary>
        [Tooltip("Predetermined storage size setting options."), SerializeField]
        private long[] storageSettingValues = new long[0];

        [Tooltip("Guide toggle choice."), SerializeField]
        private ToggleSound[] guideToggles = new ToggleSound[0];

        /// <summary>
        /// Distance in bytes the storage value must move from the last value that played a sound
        /// before another click sound plays.
        /// </summary>
        private long storageBytesSoundFeedback = 256 * 1024 * 1024;
        /// <summary>
        /// Keeps SetupStorageSettingSlider to a single run, so repeated Initialize calls do not
        /// register ChangeStorageSetting on the slider more than once.
        /// </summary>
        private bool storageSliderInitialized;

        /// <summary>
        /// The guide button highlighted last, so the next bookmark can restore its sprite and text
        /// color.
        /// </summary>
        private GameObject previousButton;
        private Color defaultButtonTextColor;

        /// <summary>
        /// A value of -1 means no storage sound has played yet, so the first slider change always
        /// plays one.
        /// </summary>
        private long lastStorageBytesSoundFeedback = -1;

        private void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Returns the cached flag rather than reading the settings, so it reflects the state from
        /// the last Initialize or OnToggle.
        /// </summary>
        public bool GetOptionValue(int index)
        {
            return buttonInfos[index].buttonOn;
        }

        /// <summary>
        /// Can be called again after Start to refresh the view from the persisted settings. It
        /// closes the privacy, help and guide popups as it finishes.
        /// </summary>
        public void Initialize()
        {
            var localSetting = Settings.PersistentSettings.Instance();
            var settings = localSetting.settingsOption;

            // Setting Toggle button View
            buttonInfos[(int)SettingsToggleButton.HearingProtection].buttonOn = settings.Sound;
            buttonInfos[(int)SettingsToggleButton.HDVideo].buttonOn = settings.HDVideo;
            buttonInfos[(int)SettingsToggleButton.NoSleepMode].buttonOn = settings.SleepMode;
            buttonInfos[(int)SettingsToggleButton.CellularData].buttonOn = settings.CellularData;

            if (!storageSliderInitialized)
            {
                SetupStorageSettingSlider();
                storageSliderInitialized = true;
            }

            int settingsCount = buttonInfos.Length;
            for (int i = 0; i < settingsCount; i++)
            {
                // The on sprite is element 0 and the off sprite is element 1; this loop covers
                // every entry, including any not set from the settings above.
                buttonInfos[i].buttonImage.sprite = buttonInfos[i].buttonOn ? toggleImages[0] : toggleImages[1];
            }

            // Setting Build Version & Update
            buildVersion.text = string.Format(format: "v{0}", arg0: Versioning.VersionInfo.BuildVersion);

            Color versionColor = Color.white;
            // An up-to-date backend shows a white badge in blue text and disables its ButtonSound.
            // An outdated one shows grey and enables the sound, presumably because the badge then
            // serves as a button that calls OnMarketUpdate.
            if (!AppSystem.AppStateVariables.BackendVersionOutdated)
            {
                versionColor = new Color(1f, 1f, 1f, 1f);
                versionImage.GetComponent<ButtonSound>().enabled = false;

                versionText.text = Localization.Localization.LT(stringID: "NEWEST_VERSION");
                versionText.color = new Color(0.3f, 0.7f, 1f, 1f);
            }
            else
            {
                versionColor = new Color(0.6f, 0.6f, 0.6f, 1f);
                versionImage.GetComponent<ButtonSound>().enabled = true;

                versionText.text = Localization.Localization.LT(stringID: "OLD_VERSION");
                versionText.color = versionColor;
            }
            versionImage.color = versionColor;

            privacyPolicyPopup.SetActive(false);
            helpPopup.backGround.SetActive(false);

            OnClosePrivacyPolicyPopup();
            OnCloseHelpPopup();
            OnCloseGuidePopup();

            OnGetLanguage();
        }

        /// <summary>
        /// Each case stores the negation of the cached flag in the settings. The shared code below
        /// then flips the flag, swaps the sprite and saves. The hearing case goes through
        /// SetHearingProtection, which also saves on its own.
        /// </summary>
        public void OnToggle(int index)
        {
            var localSetting = Settings.PersistentSettings.Instance();

            switch (index)
            {
                case (int)SettingsToggleButton.HearingProtection:
                    SetHearingProtection(!buttonInfos[index].buttonOn);
                    break;
                case (int)SettingsToggleButton.HDVideo:
                    localSetting.settingsOption.HDVideo = !buttonInfos[index].buttonOn;
                    break;

                case (int)SettingsToggleButton.NoSleepMode:
                    localSetting.settingsOption.SleepMode = !buttonInfos[index].buttonOn;

                    // Apply sleep mode setting directly
                    localSetting.ApplySleepModeSetting();
                break;

                // Cellular data setting
                case (int)SettingsToggleButton.CellularData:
                    localSetting.settingsOption.CellularData = !buttonInfos[index].buttonOn;
                    break;
            }

            buttonInfos[index].buttonOn = !buttonInfos[index].buttonOn;
            buttonInfos[index].buttonImage.sprite = buttonInfos[index].buttonOn ? toggleImages[0] : toggleImages[1];

            localSetting.SettingsSaveData();
        }

        public void OnShowPrivacyPolicyPopup()
        {
            privacyPolicyPopup.SetActive(true);
            contentText.text = Localization.Localization.LT(stringID: "PRIVACY_POLICY_CONTENT");
            // Forces the size fitter to lay out now, so the text rect height read on the next line
            // already reflects the new content in this frame.
            contentText.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            contentRect.sizeDelta = new Vector2(x: 0, y: contentText.GetComponent<RectTransform>().rect.height);
            // Resets the content to the top so the policy always opens at its start.
            contentRect.localPosition = Vector3.zero;
        }

        public void OnClosePrivacyPolicyPopup()
        {
            privacyPolicyPopup.SetActive(false);
        }

        /// <summary>
        /// The width is fixed at 1000 and each option picks its own height to fit its text. An
        /// index matching no case leaves the title and description empty and the height at 0.
        /// </summary>
        public void OnShowHelpPopup(int index)
        {
            string title = string.Empty;
            string desc = string.Empty;

            Vector2 backgroundSize = Vector2.zero;
            backgroundSize.x = 1000.0f;

            switch (index)
            {
                case (int)SettingsOptionButton.HearingProtection:
                    backgroundSize.y = 320;
                    title = Localization.Localization.LT(stringID: "HEARING_PROTECTION");
                    desc = Localization.Localization.LT(stringID: "HEARING_PROTECTION_CONTENT");
                    break;

                case (int)SettingsOptionButton.HDVideo:
                    backgroundSize.y = 410;
                    title = Localization.Localization.LT(stringID: "HD_VIDEO");
                    desc = Localization.Localization.LT(stringID: "HD_VIDEO_CONTENT");
                    break;

                case (int)SettingsOptionButton.PreventSleepMode:
                    backgroundSize.y = 310;
                    title = Localization.Localization.LT(stringID: "PREVENT_SLEEP_MODE");
                    desc = Localization.Localization.LT(stringID: "PREVENT_SLEEP_MODE_CONTENT");
                    break;

                case (int)SettingsOptionButton.Storage:
                    backgroundSize.y = 300;
                    title = Localization.Localization.LT(stringID: "STORAGE");
                    desc = Localization.Localization.LT(stringID: "STORAGE_CONTENT");
                    break;

                case (int)SettingsOptionButton.CellularData:
                    backgroundSize.y = 350;
                    title = Localization.Localization.LT(stringID: "CELLULAR_DATA");
                    desc = Localization.Localization.LT(stringID: "CELLULAR_DATA_CONTENT");
                    break;
            }

            helpPopup.backGroundImage.rectTransform.sizeDelta = backgroundSize;
            helpPopup.title.text = title;
            helpPopup.desc.text = desc;
            helpPopup.backGround.SetActive(true);
        }

        public void OnCloseHelpPopup()
        {
            helpPopup.backGround.SetActive(false);
        }

        /// <summary>
        /// Updates the language marker images right after storing the new code.
        /// </summary>
        public void OnSetLanguage(string code)
        {
            var localSetting = Settings.PersistentSettings.Instance();

            localSetting.SetLanguage(code);

            OnGetLanguage();
        }

        /// <summary>
        /// Shows only the marker whose choice matches the current language, ignoring case. Images
        /// beyond the end of languageChoices are compared with "NONE", so they stay hidden unless
        /// the current language is literally that.
        /// </summary>
        public void OnGetLanguage()
        {
            var localSetting = Settings.PersistentSettings.Instance();

            string currentLanguage = localSetting.GetLanguage();

            int count = languageSelectImages.Length;
            for (int i = 0; i < count; i++)
            {
                string choice = "NONE";
                if (languageChoices != null && i < languageChoices.Length)
                {
                    choice = languageChoices[i];
                }
                
                bool active = string.Equals(a: choice, b: currentLanguage, comparisonType: System.StringComparison.InvariantCultureIgnoreCase);
                languageSelectImages[i].gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Passing true stores true in settingsOption.Sound, sets the mixer's exposed "Volume"
        /// parameter to -20 and sets music volume to 0.5. Passing false gives 0 and 1. The settings
        /// are saved before the audio lookups, so the stored value changes even if no audio master
        /// or music player exists.
        /// </summary>
        public static void SetHearingProtection(bool hearingProtectionOff)
        {
            UnityEngine.Debug.LogFormat("Hearing Protection: {0}", !hearingProtectionOff);

            var localSetting = Settings.PersistentSettings.Instance();

            localSetting.settingsOption.Sound = hearingProtectionOff;
            localSetting.SettingsSaveData();

            float volume = 0f;
            if (hearingProtectionOff)
            {
                volume = -20f;
            }

            var master = Audio.AudioMaster.GetAudioMaster();
            if (master != null)
            {
                // Find channel and set volume.
                UnityEngine.Audio.AudioMixerGroup masterChannel = master.FindChannel("Master");
                if(masterChannel != null)
                {
                    UnityEngine.Debug.LogFormat("Set Volume {0} for channel: {1}", volume, masterChannel);
                    masterChannel.audioMixer.SetFloat("Volume", volume);
                }
                else
                {
                    UnityEngine.Debug.LogFormat("Can't set Master channel volume. Can't find Master channel.");
                }

                // Set music volume.
                Audio.MusicPlayer player = Audio.MusicPlayer.Instance;

                if (player != null)
                {
                    float musicVolume = 1f;
                    if (hearingProtectionOff)
                    {
                        musicVolume = 0.5f;
                    }

                    player.MusicVolume = musicVolume;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't set music volume. No music player.");
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Can't set hearing protection volume. No audio master.");
            }
        }

        public void OnShowGuidePopup()
        {
            guidePopup.SetActive(true);
            // Always opens on the first guide panel with its button highlighted.
            OnGuideBookMark(0);
        }

        public void OnCloseGuidePopup()
        {
            guidePopup.SetActive(false);
        }

        /// <summary>
        /// Stores the string "True" or "False" of the inverse of the toggle's isOn under one of
        /// four fixed keys, so the index must be 0 to 3 and also valid for guideToggles.
        /// </summary>
        public void OnGuideValueChange(int index)
        {
            string[] namePrefsKeys = new string[] { "tutorial.homemenu", "tutorial.parentsMain", "tutorial.parentsEdit", "tutorial.parentsSubject" };
            PlayerPrefs.SetString(namePrefsKeys[index].ToString(), (!guideToggles[index].isOn).ToString());
        }

        public void OnGuideBookMark(int index)
        {
            // momentarily off scrollRect's inertia
            guideScrollRect.inertia = false;

            // set contentPanel's localposition with guide penal's localposition
            float contentPanelLocalPositionY =  guidePenals[index].localPosition.y * -1.0f - 30;

            if (contentPanel != null)
            {
                contentPanel.localPosition = new Vector3(0, contentPanelLocalPositionY, 0);
            }
            else
            {
                Debug.Log(" Can't find Content int ScrollView");
                return;
            }

            // On the first call there is no previous button, so the selected button's current text
            // color is saved as the default that later calls restore.
            if (previousButton != null)
            {
                previousButton.GetComponent<Image>().sprite = guidebuttonImage[0];
                previousButton.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().color = defaultButtonTextColor;
            }
            else
            {
                defaultButtonTextColor = guidePenalbuttons[index].transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().color;
            }

            guidePenalbuttons[index].GetComponent<Image>().sprite = guidebuttonImage[1];
            guidePenalbuttons[index].transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().color = new Color(255.0f,255.0f,255.0f);
            previousButton = guidePenalbuttons[index];

            Invoke("ScrollRectInertia", 0.2f);
        }

        private void ScrollRectInertia()
        {
            guideScrollRect.inertia = true;
        }

        /// <summary>
        /// Forwards to the shared screen navigation, so it can be wired directly to UI button
        /// events.
        /// </summary>
        public void ScreenMove(string screenID)
        {
            CommonUI.Instance.screenNavigation.ScreenMove(screenID);
        }

        public void ScreenBack()
        {
            CommonUI.Instance.screenNavigation.ScreenBack();
        }

        /// <summary>
        /// Opens the store page matching the current platform. Platforms other than Android and iOS
        /// fall back to a web store link.
        /// </summary>
        public void OnMarketUpdate()
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                Application.OpenURL("market://details?id=com.galdevel.learningplatform");
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL("itms-apps://itunes.apple.com/app/id0000000000?ls=1&mt=8");
            }
            else
            {
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.galdevel.learningplatform");
            }
        }

        /// <summary>
        /// Sets the slider range before assigning its value, so the stored limit is not clamped to
        /// the default range. The listener is added after the value is set, so this initial
        /// assignment does not call ChangeStorageSetting.
        /// </summary>
        private void SetupStorageSettingSlider()
        {
            var localSetting = Settings.PersistentSettings.Instance();
            var settings = localSetting.settingsOption;

            int settingsCount = storageSettingValues != null ? storageSettingValues.Length : 0;
            bool valuesAvailable = settingsCount > 0;
            if (valuesAvailable)
            {
                storageSlider.minValue = 0;
                storageSlider.maxValue = (settingsCount - 1);
                storageSlider.wholeNumbers = true;
            }
            else
            {
                storageSlider.minValue = 0;
                storageSlider.maxValue = 1;
                storageSlider.wholeNumbers = false;
            }

            storageSlider.value = StorageBytesToSliderValue(settings.CacheStorageLimitBytes, valuesAvailable);

            if (storageText != null)
            {
                string text = FormatStorageSize(settings.CacheStorageLimitBytes);
                storageText.text = text.ToUpper();
            }

            storageSlider.onValueChanged.AddListener(ChangeStorageSetting);
        }

        /// <summary>
        /// Receives the raw slider value, which is a preset index in step mode and a fraction from
        /// 0 to 1 in continuous mode. It plays a click sound when the bytes differ by at least
        /// 256MB from the last sounded value, updates the label, saves the limit, and applies it to
        /// the content cache when one exists.
        /// </summary>
        private void ChangeStorageSetting(float percentage)
        {
            var localSetting = Settings.PersistentSettings.Instance();

            int settingsCount = storageSettingValues != null ? storageSettingValues.Length : 0;
            bool valuesAvailable = settingsCount > 0;
            long bytes = SliderValueToStorageBytes(percentage, valuesAvailable);

            if (lastStorageBytesSoundFeedback == -1 || Mathf.Abs(bytes - lastStorageBytesSoundFeedback) >= storageBytesSoundFeedback)
            {
                Debug.LogFormat("Play sound");
                CommonUI.Instance.ButtonSound();
                lastStorageBytesSoundFeedback = bytes;
            }

            if (storageText != null)
            {
                string text = FormatStorageSize(bytes);
                storageText.text = text.ToUpper();
            }

            localSetting.settingsOption.CacheStorageLimitBytes = bytes;
            localSetting.SettingsSaveData();

            LibraryContent.ContentCache cache = LibraryContent.ContentApplication.ContentCache;
            if(cache != null)
            {
                cache.CacheSizeLimit = bytes;
            }
        }

        /// <summary>
        /// In preset mode it returns the index of the preset nearest to the bytes; on a tie the
        /// lower index wins because only a strictly smaller difference replaces it. For example,
        /// presets of 256MB, 512MB and 1GB with 700MB stored give differences of 444, 188 and
        /// 324MB, so the result is 1. In continuous mode, 1152MB with the default 256MB–2GB range
        /// gives (1152-256)/1792 = 0.5.
        /// </summary>
        private float StorageBytesToSliderValue(long storageBytes, bool predetermined)
        {
            float result = 0f;
            if (predetermined)
            {

                int valueCount = storageSettingValues != null ? storageSettingValues.Length : 0;
                int index = 0;
                long closestValueDiff = long.MaxValue;

                for (int i = 0; i < valueCount; ++i)
                {
                    long setting = storageSettingValues[i];

                    long diff = System.Math.Abs(storageBytes - setting);

                    if (diff < closestValueDiff)
                    {
                        closestValueDiff = diff;
                        index = i;
                    }
                }

                result = index;
            }
            else
            {
                long valueRange = maximumStorageBytes - minimumStorageBytes;
                long normalizedBytes = storageBytes - minimumStorageBytes;

                // A zero range would divide by zero, so the result stays 0 in that case; values
                // outside the range are clamped to 0 or 1.
                if (valueRange != 0)
                {
                    result = Mathf.Clamp01((float)normalizedBytes / valueRange);
                }
            }

            return result;
        }

        private long SliderValueToStorageBytes(float sliderValue, bool predetermined)
        {
            long result = 0;
            if (predetermined)
            {
                // The cast truncates, which matches the whole-number slider used in preset mode.
                int index = (int)sliderValue;
                int count = storageSettingValues != null ? storageSettingValues.Length : 0;
                index = Mathf.Clamp(index, 0, count);
                result = storageSettingValues[index];
            }
            else
            {
                // This is the inverse of the continuous mapping above. For example, 0.25 with the
                // defaults gives 256MB + 448MB = 704MB.
                long valueRange = maximumStorageBytes - minimumStorageBytes;
                result = minimumStorageBytes + (long)(valueRange * sliderValue);
            }

            return result;
        }

        /// <summary>
        /// Gigabytes get two decimals, while megabytes and kilobytes are truncated to whole
        /// numbers. For example, 1610612736 bytes gives "1.50gb" and 300MB gives "300mb". Exactly
        /// 1MB fails the strict greater-than test and prints "1024kb". Callers uppercase the
        /// result.
        /// </summary>
        private string FormatStorageSize(long bytes)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (bytes >= 1024 * 1024 * 1024)
            {
                float fbytes = bytes / (1024.0f * 1024 * 1024);
                builder.AppendFormat("{0:0.00}gb", fbytes);
            }
            else if (bytes > 1024 * 1024)
            {
                float fbytes = bytes / (1024.0f * 1024);
                builder.AppendFormat("{0}mb", (long)fbytes);
            }
            else if (bytes > 1024)
            {
                float fbytes = bytes / (1024.0f);
                builder.AppendFormat("{0}kb", (long)fbytes);
            }
            else
            {
                builder.AppendFormat("{0}b", bytes);
            }
            return builder.ToString();
        }
    }
}
