/*
 * Runs the home screen: a looping horizontal strip of randomly chosen daily content buttons, an
 * optional 2x2 weekly grid, a preview video with fading overlay buttons and a fullscreen zoom, and
 * several navigation buttons. OnEnable wires the video end event, builds the daily strip once,
 * sets the background playlist and refreshes the favourites button. Update then mirrors the video
 * playback state onto the background music and moves the strip, either auto-scrolling after four
 * idle seconds or following a speed set through OnScrollControll. The video flags (fullScreen,
 * fullScreenAnimation, videoButtonAnimationPlaying, videoState) are shared between the public
 * handlers and the coroutines, and most handlers do nothing while the video is fullscreen or an
 * animation is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.Networking;

using Accounts;
using Profiles;
using Favourites;
using CalmUI;
using LibraryContent;
using LibraryContent.Database;
using Versioning;
using Audio;
using Settings;

namespace ApplicationUI
{
    /// <summary>
    /// The serialized references must be assigned, because OnEnable uses kidsLockGameObject, video
    /// and thumbnail without null checks.
    /// </summary>
    public class HomeMenuFunction : MonoBehaviour
    {
        /// <summary>
        /// Distance the strip moves left on each frame of auto-scroll. It is not scaled by
        /// Time.deltaTime, so the speed follows the frame rate; 60 fps gives 60 units per second.
        /// </summary>
        private const float ScrollSpeed = 1f;
        /// <summary>
        /// Seconds of idle time, counted in scrollWaitTime, before auto-scroll begins. Every manual
        /// scroll step resets that count through StopScroll.
        /// </summary>
        private const float ScrollStartTime = 4f;
        public const string PlayCheckKey = "ApplicationUI.PlayCheck";

        /// <summary>
        /// Maps normalized zoom progress to the interpolation factor that ToFullScreen uses for
        /// both position and size.
        /// </summary>
        [SerializeField, Tooltip("Video fullscreen transision animation curve.")]
        private AnimationCurve curve;

        /// <summary>
        /// ChangePlayButtonSprite uses index 0 while the video plays and index 1 while it is
        /// stopped or paused.
        /// </summary>
        [SerializeField, Tooltip("Video play button sprites.")]
        private Sprite[] playButton;

        [SerializeField, Tooltip("BGM PlayList.")]
        private MusicPlayerPlaylist list;

        /// <summary>
        /// ChangeFullScreenButtonSprite uses index 0 while fullscreen and index 1 otherwise.
        /// </summary>
        [SerializeField, Tooltip("Video fullscreen button sprites.")]
        private Sprite[] fullScreenButton;

        /// <summary>
        /// Duration in seconds of the fullscreen zoom. ToFullScreen divides the elapsed time by it
        /// to get the curve input.
        /// </summary>
        [SerializeField, Tooltip("Video fullscreen button sprites.")]
        private float ScreenAnimationTime;

        [SerializeField, Tooltip("Kids lock game object.")]
        private GameObject kidsLockGameObject;

        /// <summary>
        /// Only element 0 is used here, for its Animator's hide trigger.
        /// </summary>
        [SerializeField, Tooltip("Learning path button game objects.")]
        private GameObject[] learningPathButton;

        /// <summary>
        /// Element 0 is the play/pause button and element 1 the fullscreen button. All sprite,
        /// position and fade code indexes them this way, so the array needs at least two entries.
        /// </summary>
        [SerializeField, Tooltip("Video button game objects.")]
        private GameObject[] VideoControlButton;

        /// <summary>
        /// Disabled while the video is fullscreen and re-enabled only after the shrink animation
        /// completes.
        /// </summary>
        [SerializeField, Tooltip("Video mask game objects.")]
        private Mask videoMask;

        [SerializeField, Tooltip("Thumbnail game object.")]
        private GameObject thumbnail;

        /// <summary>
        /// Shared by the daily and weekly buttons. It needs Image and DailyButton components and a
        /// child named Title that carries a Text.
        /// </summary>
        [SerializeField, Tooltip("Daily button prefab.")]
        private GameObject dailyButtonPrefab;

        /// <summary>
        /// The width of its RectTransform sets the wrap thresholds in RotateButton.
        /// </summary>
        [SerializeField, Tooltip("scrollMask game object.")]
        private GameObject scrollMask;

        /// <summary>
        /// Parent of the daily buttons; moving it is what scrolls them.
        /// </summary>
        [SerializeField, Tooltip("scrollRect game object.")]
        private GameObject scrollObject;

        [SerializeField, Tooltip("Weekly game object.")]
        private GameObject weekly;

        [SerializeField, Tooltip("video")]
        private GameObject video;

        /// <summary>
        /// While this object is active, both auto and manual scrolling are suspended.
        /// </summary>
        [SerializeField, Tooltip("tutorial")]
        private GameObject tutorial;

        [SerializeField, Tooltip("favorites Button")]
        private GameObject favoritesButton;

        /// <summary>
        /// Index 0 is used when the selected profile has favourites and index 1 when it has none,
        /// so at least two entries are required.
        /// </summary>
        [SerializeField, Tooltip("favorites Button Images.")]
        private Sprite[] favoritesButtonImage;

        /// <summary>
        /// The play button's position in the small view. It mirrors the video's fullscreen offset
        /// (-297, 170), so during the zoom the button moves to the origin as the video grows.
        /// </summary>
        private Vector3 playButtonDefaultPosition = new Vector3(297f, -170f, 0f);
        private Vector3 fullscreenButtonDefaultPosition = new Vector3(543.5f, -294f, 0f);
        /// <summary>
        /// Position of the fullscreen button while the video fills the screen.
        /// </summary>
        private Vector3 fullscreenButtonFullscreenPosition = new Vector3(586f, -314f, 0f);

        /// <summary>
        /// Upper bound on daily buttons. At 270 units apart, six buttons span 1620 units, which is
        /// the wrap distance RotateButton uses.
        /// </summary>
        private const int DailyButtonCount = 6;
        private const int WeeklyButtonCount = 4;

        /// <summary>
        /// True while ToFullScreen runs. It blocks further zoom toggles and the kids lock popup.
        /// </summary>
        private bool fullScreenAnimation = false;
        /// <summary>
        /// Direction of the zoom. It is set before ToFullScreen starts, because the coroutine reads
        /// it on every frame.
        /// </summary>
        private bool fullScreen = false;
        /// <summary>
        /// Set once the daily buttons are built, so later Initialize calls on this instance do not
        /// rebuild the strip.
        /// </summary>
        private bool InitializeDailyContents = false;
        private bool InitializeWeekContents = false;

        private bool videoButtonAnimationPlaying = false;  //애니메이션 도중 버튼 클릭 못 하도록 설정
        /// <summary>
        /// True once the overlay buttons have been faded out, false while they are shown.
        /// PlayVideoButtonAnimation uses it to choose the fade direction.
        /// </summary>
        private bool videoButtonAnimationState = false;     //비디오 버튼 페이드 인아웃
        /// <summary>
        /// Handle to the auto-hide coroutine, so VideoButtonWait can stop it before starting a new
        /// countdown.
        /// </summary>
        private IEnumerator videoCoroutineControl;
        private VideoPlaybackState videoState = VideoPlaybackState.Stop; //비디오 플레이 상태

        /// <summary>
        /// Starts at 99, which matches no VideoPlaybackState value, so the first Update always
        /// applies the music pause or resume for the current state.
        /// </summary>
        private int checkChange = 99;

        private RectTransform thumbnailTransform;
        private RectTransform videoTransform;

        private VideoPlayer videoPlayer;

        /// <summary>
        /// Seconds gathered while the strip is not being scrolled; compared against
        /// ScrollStartTime.
        /// </summary>
        private float scrollWaitTime = 0;
        /// <summary>
        /// When true, Update moves the strip with onScrollSpeed instead of auto-scrolling.
        /// </summary>
        private bool onScroll = false;
        private float onScrollSpeed = 0;

        /// <summary>
        /// PlayVideoButtonAnimation treats PlayingFirstFrame as playing, but Update and OnVideoPlay
        /// have no case for it.
        /// </summary>
        public enum VideoPlaybackState
        {
            Stop = 0,
            Playing = 1,
            Paused = 2,
            PlayingFirstFrame = 3
        }  

        /// <summary>
        /// Daily buttons in creation order. It stays null until the first build, and Update and
        /// ScrollControll use that to skip scrolling.
        /// </summary>
        private GameObject[] scrollButton;
        private GameObject[] weeklyButton;
        private int weeklyButtonCount = 4;

        private AccountManager accountManager;

        //외부에서 접근용
        public bool ButtonVideo
        {
            // Exposes the fade-in-progress flag. While it is true, OnVideoPlay ignores taps and
            // PlayVideoButtonAnimation starts no new fade.
            get { return videoButtonAnimationPlaying; }
            set { videoButtonAnimationPlaying = value; }
        }
        public VideoPlaybackState VideoStateValue
        {
            // A state written here is picked up by the next Update, which pauses or resumes the
            // background music to match.
            get { return videoState; }
            set { videoState = value; }
        }
        public bool FullScreenValue
        {
            // Setting this changes only the flag; the layout, mask and button sprite are not
            // touched.
            get { return fullScreen; }
            set { fullScreen = value; }
        }
        public bool FullScreenAnimation
        {
            get { return fullScreenAnimation; }
            set { fullScreenAnimation = value; }
        }
        /// <summary>
        /// Assigns the texture and UV rect only when the graphic is a RawImage. Any other graphic
        /// type, or a null argument, leaves everything unchanged.
        /// </summary>
        private void SetGraphicTexture(MaskableGraphic graphic, Texture texture, Rect uv)
        {
            if (graphic != null && texture != null)
            {
                RawImage rawImage = graphic as RawImage;
                if (rawImage != null)
                {
                    rawImage.texture = texture;
                    rawImage.uvRect = uv;
                }
            }
        }

        #region FrameWork
        //초기화
        private void OnEnable()
        {
            // Each time the screen becomes active, the kids lock popup starts closed.
            kidsLockGameObject.SetActive(false);
            videoPlayer = video.GetComponent<VideoPlayer>();
            // Removing the handler before adding it keeps exactly one subscription when the object
            // is disabled and enabled again.
            videoPlayer.loopPointReached -= VideoPlayer_loopPointReached;
            videoPlayer.loopPointReached += VideoPlayer_loopPointReached;
            thumbnailTransform = thumbnail.GetComponent<RectTransform>();
            videoTransform = video.GetComponent<RectTransform>();
            // Builds the daily strip on the first enable only; later enables keep the existing
            // buttons and scroll offset.
            Initialize();

            //스크롤 초기화
            onScroll = false;
            // scrollWaitTime is not reset here, so the auto-scroll idle count carries over from
            // before the disable.
            onScrollSpeed = 0;

            // 음원 초기화
            MusicPlayer music = MusicPlayer.Instance;
            if (music != null)
            {
                // Switches to this screen's background playlist; the 2.0 argument is passed
                // straight to the music player.
                music.SetPlaylist(list, 2.0f);
            }

            // 계정 로그인
            if (accountManager == null)
            {
                // Cached on the first enable; FavouriteInitialize fetches its own instance.
                accountManager = AccountManager.Instance();
            }

            // Runs on every enable, so the favourites button is re-evaluated each time this screen
            // is shown.
            FavouriteInitialize();
        }

        //업데이트
        private void Update()
        {
            // The music is touched only when the playback state changes, not on every frame. For
            // example, Stop to Playing pauses the music with a 0.5 argument, and Playing to Paused
            // resumes it. PlayingFirstFrame matches no case: it is recorded but leaves the music
            // as it is.
            if (checkChange != (int)VideoStateValue)
            {
                MusicPlayer music = MusicPlayer.Instance;

                checkChange = (int)VideoStateValue;

                switch (checkChange)
                {
                    case (int)VideoPlaybackState.Playing:
                        {
                            if (music != null)
                            {
                                music.SetPause(true, 0.5f);
                            }
                            break;
                        }
                    case (int)VideoPlaybackState.Stop:
                    case (int)VideoPlaybackState.Paused:
                        {
                            if (music != null)
                            {
                                music.SetPause(false, 0.5f);
                            }
                            break;
                        }
                }
            }

            //튜토리얼중에는 이미지 이동 멈춤
            if (!tutorial.activeSelf)
            {
                // There is nothing to scroll until the daily buttons exist.
                if (scrollButton == null)
                {
                    return;
                }
                
                if (onScroll)
                {
                    ScrollControll(onScrollSpeed);
                }
                else
                {
                    if (scrollWaitTime > ScrollStartTime)
                    {
                        scrollObject.transform.localPosition -= new Vector3(ScrollSpeed, 0, 0);

                        // Past -5000 the container jumps back by 5000 while every button moves the
                        // other way. Each button's on-screen x (button plus container) is
                        // therefore unchanged, and the coordinates stay bounded.
                        if (scrollObject.transform.localPosition.x < -5000)
                        {
                            scrollObject.transform.localPosition += new Vector3(5000, 0, 0);

                            for (int i = 0; i < scrollButton.Length; i++)
                            {
                                scrollButton[i].transform.localPosition -= new Vector3(5000, 0, 0);
                            }
                        }

                        // Wraps any button that has left the visible band to the other end of the
                        // ring.
                        RotateButton();
                    }
                    else
                    {
                        scrollWaitTime += Time.deltaTime;
                    }
                }
            }
        }
        #endregion FrameWork

        //초기화
        public void Initialize()
        {
            // Builds the daily strip, which is skipped after the first build, then applies the
            // stored sleep-mode setting.
            LoadDailyContents();
            PersistentSettings settings = PersistentSettings.Instance();
            settings.ApplySleepModeSetting();
        }

        /// <summary>
        /// The favourites button gets sprite 0 and is enabled only when there is account
        /// information, a profile is selected and that profile has at least one favourite. Every
        /// other case gets sprite 1 with the button disabled. A missing reference logs a warning
        /// and leaves the button unchanged.
        /// </summary>
        private void FavouriteInitialize()
        {
            if (favoritesButton == null)
            {
                Debug.LogWarning("favoritesButton is null");

                return;
            }

            if (favoritesButtonImage == null
                || favoritesButtonImage.Length < 2)
            {
                Debug.LogWarning("favoritesImage is null or empty");

                return;
            }

            AccountManager accountManager = AccountManager.Instance();
            ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
            if (accountManager == null)
            {
                Debug.LogWarning("accountManager is null");

                return;
            }

            if(profileManager == null)
            {
                Debug.LogWarning("profileManager is null");

                return;
            }

            bool haveFavorites = false;

            // Without account information or a selected profile, haveFavorites stays false and the
            // button is disabled.
            if (accountManager.Information.AccountInformation != null
                && profileManager.Selection != null
                && profileManager.Selection.HasSelectedProfile)
            {
                long accountID = accountManager.Information.AccountInformation.ID;
                int selectedProfileID = profileManager.Selection.SelectedProfile;

                ProfileFavourites profileFavourites = FavouritesManager.GetProfileFavourites(accountID, selectedProfileID);
                haveFavorites = profileFavourites.ContentCount > 0;
            }

            if (haveFavorites)
            {
                favoritesButton.GetComponent<Image>().sprite = favoritesButtonImage[0];
                favoritesButton.GetComponent<Button>().interactable = true;
            }
            else
            {
                favoritesButton.GetComponent<Image>().sprite = favoritesButtonImage[1];
                favoritesButton.GetComponent<Button>().interactable = false;
            }
        }

        /// <summary>
        /// Fills the weekly grid with four contents drawn at random, without repetition, from the
        /// first course. It runs at most once per instance.
        /// </summary>
        private void LoadWeeklyContents()
        {
            if(InitializeWeekContents)
            {
                return;
            }

            Course[] courses = ContentApplication.ContentDatabase.GetAllCourses();
            if (courses.Length == 0)
            {
                Debug.LogError("No course data in Database");
                return;
            }

            List<Content> contents = new List<Content>();

            Course course = courses[0];
            LibraryContent.Database.LearningPath[] learningPaths = course.LearningPaths;
            for (int i = 0; i < learningPaths.Length; ++i)
            {
                foreach (Content content in learningPaths[i].Contents)
                {
                    // Only media types other than app links and videos can be picked.
                    if (content.MediaType == MediaType.AppLink || content.MediaType == MediaType.Video)
                        continue;

                    contents.Add(content);
                }
            }

            // Each draw removes the chosen item, so the four contents are distinct. This needs at
            // least four eligible contents in the list.
            Content[] contentsByRandom = new Content[4];

            for (int i = 0; i < contentsByRandom.Length; ++i)
            {
                int index = UnityEngine.Random.Range(0, contents.Count);
                contentsByRandom[i] = contents[index];
                contents.RemoveAt(index);
            }

            InitializeWeeklyButtons(contentsByRandom);
        }

        /// <summary>
        /// Uses the same source and filter as the weekly picker, but draws up to DailyButtonCount
        /// contents.
        /// </summary>
        private void LoadDailyContents()
        {
            if(InitializeDailyContents)
            {
                return;
            }

            Course[] courses = ContentApplication.ContentDatabase.GetAllCourses();
            if(courses.Length == 0)
            {
                Debug.LogError("No course data in Database");
                return;
            }

            List<Content> contents = new List<Content>();

            Course course = courses[0];
            LibraryContent.Database.LearningPath[] learningPaths = course.LearningPaths;
            for(int i = 0; i < learningPaths.Length; ++i)
            {
                foreach(Content content in learningPaths[i].Contents)
                {
                    if (content.MediaType == MediaType.AppLink || content.MediaType == MediaType.Video)
                        continue; 

                    contents.Add(content);
                }
            }

            // With 10 eligible contents this gives 6 buttons, with 4 it gives 4, and with none it
            // gives an empty array, which builds an empty strip.
            Content[] contentsByRandom = new Content[Mathf.Min(DailyButtonCount, contents.Count)];

            for(int i = 0; i < contentsByRandom.Length; ++i)
            {
                // The integer Range excludes its upper bound, so the index is always valid.
                // Removing the item stops the same content from appearing twice.
                int index = UnityEngine.Random.Range(0, contents.Count);
                contentsByRandom[i] = contents[index];
                contents.RemoveAt(index);
            }

            InitializeDailyButtons(contentsByRandom);            
        }

        /// <summary>
        /// Creates one button per content under the scroll container, sets its icon and title, lays
        /// the buttons out 270 units apart and stores them in scrollButton for the scroll code.
        /// </summary>
        private void InitializeDailyButtons(Content[] courseContents)
        {
            if (courseContents == null)
            {
                Debug.LogWarning("No daily contents dada");

                return;
            }

            //기존에 활성화된 버튼들 전부 파괴, 맨 처음엔 초기화
            if (scrollButton != null)
            {
                // Buttons from an earlier build are destroyed before new ones are made; Unity
                // completes the destruction at the end of the frame.
                for (int i = 0; i < scrollButton.Length; i++)
                {
                    Destroy(scrollButton[i]);
                }

                if (scrollObject.transform.childCount > 0)
                {
                    int childCount = scrollObject.transform.childCount;
                    for (int i = 0; i < childCount; i++)
                    {
                        Destroy(scrollObject.transform.GetChild(i));
                    }
                }
            }

            scrollButton = new GameObject[courseContents.Length];

            if (dailyButtonPrefab == null)
            {
                Debug.LogWarning("No daily button prefab");
                return;
            }

            IconManager iconManager = ContentApplication.IconManager;

            for (int i = 0; i < scrollButton.Length; ++i)
            {
                Content content = courseContents[i];

                GameObject button = Instantiate(dailyButtonPrefab, scrollObject.transform);
                DailyButton dailyButton = button.GetComponent<DailyButton>();
                dailyButton.DailyButtonContent = content;

                Image dailyButtonIcon = button.GetComponent<Image>();

                bool iconIsDefault;
                // Takes whatever icon is available now; iconIsDefault reports that it is only a
                // placeholder.
                Sprite result = iconManager.GetIconSync(content, out iconIsDefault);
                dailyButtonIcon.sprite = result;

                // If only a placeholder or nothing is available and the content declares an icon,
                // the icon is requested asynchronously. The callback checks the Image because the
                // button may be destroyed before the icon arrives.
                if (result == null || iconIsDefault)
                {
                    if(content.HasIcon)
                    {
                        iconManager.GetIconAsync
                        (
                            content,
                            delegate (Content iconContent, Sprite iconSprite, bool resultIconIsDefault)
                            {
                                if (dailyButtonIcon != null)
                                {
                                    dailyButtonIcon.sprite = iconSprite;
                                }
                            }
                        );
                    }
                }
                Transform buttonTitle = dailyButton.transform.Find("Title");
                Text buttonTitleText = buttonTitle.GetComponent<Text>();
                // The label shows the content's TypeName, not a title.
                buttonTitleText.text = content.TypeName;


                scrollButton[i] = button;

                // For example, button 0 sits at x=135 and button 5 at 135 + 5*270 = 1485.
                button.transform.localPosition = new Vector3(135f + i * 270, 0, 0);
                button.transform.localScale = new Vector3(1, 1, 1);
            }

            InitializeDailyContents = true;
        }


        /// <summary>
        /// Builds buttons the same way as the daily strip, but under the weekly object at 0.8 scale
        /// in two columns. It always builds weeklyButtonCount buttons, so courseContents must hold
        /// at least that many.
        /// </summary>
        private void InitializeWeeklyButtons(Content[] courseContents)
        {
            if (courseContents == null)
            {
                Debug.LogWarning("No daily contents dada");

                return;
            }

            //맨 처음엔 초기화
            weeklyButton = new GameObject[weeklyButtonCount];

            if (dailyButtonPrefab == null)
            {
                Debug.LogWarning("No daily button prefab");
                return;
            }

            IconManager iconManager = ContentApplication.IconManager;

            for (int i = 0; i < weeklyButton.Length; ++i)
            {
                Content content = courseContents[i];

                GameObject button = Instantiate(dailyButtonPrefab, weekly.transform);
                DailyButton dailyButton = button.GetComponent<DailyButton>();
                dailyButton.DailyButtonContent = content;

                Image weeklyButtonIcon = button.GetComponent<Image>();

                bool iconIsDefault;
                Sprite result = iconManager.GetIconSync(content, out iconIsDefault);
                weeklyButtonIcon.sprite = result;

                if (result == null || iconIsDefault)
                {
                    if (content.HasIcon)
                    {
                        iconManager.GetIconAsync
                        (
                            content,
                            delegate (Content iconContent, Sprite iconSprite, bool resultIconIsDefault)
                            {
                                if (weeklyButtonIcon != null)
                                {
                                    weeklyButtonIcon.sprite = iconSprite;
                                }
                            }
                        );
                    }
                }
                Transform buttonTitle = dailyButton.transform.Find("Title");
                Text buttonTitleText = buttonTitle.GetComponent<Text>();
                buttonTitleText.text = content.TypeName;

                weeklyButton[i] = button;
                // i%2 picks the column and i/2 the row: i=0 is at (-119, 90), i=1 at (119, 90),
                // i=2 at (-119, -60) and i=3 at (119, -60).
                weeklyButton[i].transform.localPosition = new Vector3(-119f + 238f * (i % 2), 90f - (150f * (i / 2)), 0f);
                weeklyButton[i].transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            }

            InitializeWeekContents = true;
        }

        public void OnKidsLockPupupShow()
        {
            // The popup cannot open while the video is fullscreen or mid-zoom.
            if (fullScreenAnimation || fullScreen)
            {
                return;
            }

            kidsLockGameObject.SetActive(true);
            ScreenNavigationHelper.Instance.ButtonSoundPlay();
        }

        //주간,일간 버튼 변경
        public void ButtonGroupChangeAnimation()
        {
            // Only the first learning-path button's Animator receives the hide trigger.
            learningPathButton[0].GetComponent<Animator>().SetTrigger("hide");
        }



        //오버레이 버튼 애니메이션
        public void PlayVideoButtonAnimation()
        {
            // Called when the video area is tapped. The play sprite and both button positions are
            // first brought in line with the current state; then the overlay visibility is toggled
            // with a fade unless a fade is already running.
            switch (videoState)
            {
                case VideoPlaybackState.Stop:
                case VideoPlaybackState.Paused:
                    ChangePlayButtonSprite(false);
                    break;
                case VideoPlaybackState.Playing:
                case VideoPlaybackState.PlayingFirstFrame:
                    ChangePlayButtonSprite(true);
                    break;
            }

            if (fullScreen)
            {
                SetButtonFullScreen(Vector3.zero, fullscreenButtonFullscreenPosition);
            }
            else
            {
                SetButtonFullScreen(playButtonDefaultPosition, fullscreenButtonDefaultPosition);
            }

            if (!videoButtonAnimationPlaying)
            {
                videoButtonAnimationPlaying = true;

                // False means the buttons are showing, so both fade out. True means they are
                // hidden, so both fade in, after which AlphaAnimationUp restarts the auto-hide
                // countdown.
                if (!videoButtonAnimationState)
                {
                    videoButtonAnimationState = true;
                    StartCoroutine(AlphaAnimationDown(VideoControlButton[0]));
                    StartCoroutine(AlphaAnimationDown(VideoControlButton[1]));
                }
                else
                {
                    videoButtonAnimationState = false;
                    StartCoroutine(AlphaAnimationUp(VideoControlButton[1]));
                    StartCoroutine(AlphaAnimationUp(VideoControlButton[0]));
                }
            }
        }

        //비디오 전체화면
        public void PlayFullScreenAnimation()
        {
            // A toggle during a running zoom is ignored, so fullScreen and the sprite cannot
            // change mid-animation.
            if (fullScreenAnimation)
            {
                return;
            }

            fullScreenAnimation = true;

            if (!fullScreen)
            {
                ChangeFullScreenButtonSprite(true);
                // The mask is turned off before the video grows.
                videoMask.enabled = false;
                fullScreen = true;
                StartCoroutine(ToFullScreen());
            }
            else
            {
                ChangeFullScreenButtonSprite(false);
                // The mask stays off until ToFullScreen has finished shrinking.
                fullScreen = false;
                StartCoroutine(ToFullScreen());
            }
        }

        //전체화면에서 기본화면으로
        public void PlayDefaultScreenAnimation()
        {
            // Always runs the shrink animation from the fullscreen values to the small ones, even
            // if the video is not currently fullscreen.
            if (fullScreenAnimation)
            {
                return;
            }

            fullScreenAnimation = true;
            ChangeFullScreenButtonSprite(false);
            fullScreen = false;
            StartCoroutine(ToFullScreen());
        }

        public void VideoButtonWait()
        {
            // Any running countdown is stopped first, so only the most recent one can fade the
            // buttons out.
            if (videoCoroutineControl != null)
            {
                StopCoroutine(videoCoroutineControl);
            }
            this.videoCoroutineControl = VideoButtonControl();
            StartCoroutine(videoCoroutineControl);
        }

        //비디오 이벤트
        //비디오 플레이어 끝까지 재생
        private void VideoPlayer_loopPointReached(VideoPlayer source)
        {
            // Rewinds the video and marks it stopped, so the next play starts from the beginning
            // and Update resumes the music.
            videoPlayer.time = 0;
            VideoStateValue = VideoPlaybackState.Stop;

            ChangePlayButtonSprite(false);

            // A video that ends while fullscreen also zooms back to the small view.
            if (FullScreenValue)
            {
                ChangeFullScreenButtonSprite(false);
                PlayDefaultScreenAnimation();
            }
        }

        //비디오 일시정지 및 재생
        public void OnVideoPlay()
        {
            // Taps are ignored while an overlay fade runs. Stop hides the thumbnail and plays from
            // the start, Paused resumes where it stopped, and Playing pauses. PlayingFirstFrame
            // has no case.
            if (!ButtonVideo)
            {
                switch (videoState)
                {
                    case VideoPlaybackState.Stop:
                        ThumbnailSetActiveFalse();
                        videoPlayer.time = 0;
                        videoPlayer.Play();
                        VideoStateValue = VideoPlaybackState.Playing;
                        ChangePlayButtonSprite(true);
                        break;
                    case VideoPlaybackState.Paused:
                        videoPlayer.Play();
                        VideoStateValue = VideoPlaybackState.Playing;
                        ChangePlayButtonSprite(true);
                        break;
                    case VideoPlaybackState.Playing:
                        videoPlayer.Pause();
                        VideoStateValue = VideoPlaybackState.Paused;
                        ChangePlayButtonSprite(false);
                        break;
                }
            }

        }

        public void ThumbnailSetActiveFalse()
        {
            if (thumbnail.activeSelf)
            {
                thumbnail.SetActive(false);
            }
        }

        public void ThumbnailSetActiveTrue()
        {
            // The thumbnail comes back only when the video is stopped; a paused video is left
            // without it.
            if(videoState == VideoPlaybackState.Stop)
            {
                thumbnail.SetActive(true);
            }
        }

        //보간 버튼
        public void SetButtonFullScreen(Vector3 playButtonPos, Vector3 fullScreenButtonPos)
        {
            // Moves both overlay buttons straight to the given positions with no animation.
            VideoControlButton[0].transform.localPosition = playButtonPos;
            VideoControlButton[1].transform.localPosition = fullScreenButtonPos;
        }

        //재생버튼 스프라이트 변경
        public void ChangePlayButtonSprite(bool sprite)
        {
            // true selects playButton[0] and false selects playButton[1]. A hidden button is
            // briefly activated to set the sprite and then deactivated again, so its visibility
            // does not change.
            if (VideoControlButton[0].activeSelf)
            {
                if (sprite)
                {
                    VideoControlButton[0].GetComponent<Image>().sprite = playButton[0];
                }
                else
                {
                    VideoControlButton[0].GetComponent<Image>().sprite = playButton[1];
                }
            }
            else
            {
                VideoControlButton[0].SetActive(true);

                if (sprite)
                {
                    VideoControlButton[0].GetComponent<Image>().sprite = playButton[0];
                }
                else
                {
                    VideoControlButton[0].GetComponent<Image>().sprite = playButton[1];
                }

                VideoControlButton[0].SetActive(false);
            }
        }

        //전체화면버튼 스프라이트 변경
        public void ChangeFullScreenButtonSprite(bool sprite)
        {
            // Same pattern as ChangePlayButtonSprite: true selects fullScreenButton[0], false
            // selects fullScreenButton[1], and visibility is kept.
            if (VideoControlButton[1].activeSelf)
            {
                if (sprite)
                {
                    VideoControlButton[1].gameObject.GetComponent<Image>().sprite = fullScreenButton[0];
                }
                else
                {
                    VideoControlButton[1].gameObject.GetComponent<Image>().sprite = fullScreenButton[1];
                }
            }
            else
            {
                VideoControlButton[1].SetActive(true);

                if (sprite)
                {
                    VideoControlButton[1].gameObject.GetComponent<Image>().sprite = fullScreenButton[0];
                }
                else
                {
                    VideoControlButton[1].gameObject.GetComponent<Image>().sprite = fullScreenButton[1];
                }

                VideoControlButton[1].SetActive(false);
            }
        }

        #region scroll
        //스크롤 시작
        public void OnScrollControll(float speed)
        {
            // While set, Update calls ScrollControll with this speed on every frame. Positive
            // values move the strip right and negative values move it left.
            onScroll = true;
            onScrollSpeed = speed;
        }

        //스크롤 멈춘 상태로 놔두기
        public void OffScrollControll()
        {
            // The strip stays where it is. Auto-scroll resumes only after ScrollStartTime more
            // seconds, since every manual step reset the idle count.
            this.onScroll = false;
            this.onScrollSpeed = 0;
        }

        //스크롤 이동
        public void ScrollControll(float speed)
        {
            if (!tutorial.activeSelf)
            {
                if (scrollButton == null)
                {
                    return;
                }

                // Resetting the idle count on every manual step makes auto-scroll wait four
                // seconds after the last one.
                StopScroll();
                scrollObject.transform.localPosition += new Vector3(speed, 0, 0);

                // Only leftward drift is rebased; moving right never triggers this adjustment.
                if (scrollObject.transform.localPosition.x < -5000)
                {
                    scrollObject.transform.localPosition += new Vector3(5000, 0, 0);

                    for (int i = 0; i < scrollButton.Length; i++)
                    {
                        scrollButton[i].transform.localPosition -= new Vector3(5000, 0, 0);
                    }
                }

                RotateButton();
            }
        }

        /// <summary>
        /// Keeps the buttons in a ring. A button whose on-screen x (button plus container) drops
        /// below -810 plus half the mask width moves 1620 to the right; one above 810 plus half the
        /// width moves 1620 to the left. With a 1000-wide mask the bounds are -310 and 1310, so a
        /// button at -320 moves to 1300, which is inside the upper bound and does not bounce back.
        /// </summary>
        public void RotateButton()
        {
            float moveSize = 810f;

            float scrollMaskHalfSize = scrollMask.GetComponent<RectTransform>().rect.width / 2;

            for (int i = 0; i < scrollButton.Length; i++)
            {
                if (scrollButton[i].transform.localPosition.x + scrollObject.transform.localPosition.x < -moveSize + scrollMaskHalfSize)
                {
                    scrollButton[i].transform.localPosition += new Vector3(1620f, 0, 0);
                }
                else if (scrollButton[i].transform.localPosition.x + scrollObject.transform.localPosition.x > moveSize + scrollMaskHalfSize)
                {
                    scrollButton[i].transform.localPosition -= new Vector3(1620f, 0, 0);
                }
            }
        }

        public void StopScroll()
        {
            scrollWaitTime = 0;
        }
        #endregion scroll

        public void SelectSubject(int subjectID)
        {
            // With a profile selected, the subject ID is stored as a string in that profile's data
            // and the serialized profile is written through the profile persistence. Without one,
            // it is saved under a PlayerPrefs key instead.
            ProfilesManager profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
            ProfileSelection selection = profilesManager.Selection;
            if (selection.HasSelectedProfile)
            {
                int selectedProfile = selection.SelectedProfile;
                ProfilesData data = profilesManager.Data;
                data.SetSelectedSubject(selectedProfile, subjectID.ToString());
                ProfilesData.ProfileData profileData = data.GetProfileData(selectedProfile);
                ProfilesPersistence persistence = profilesManager.Persistence;
                persistence.WriteData(selectedProfile, profileData.ToBytes());
            }
            else
            {
                PlayerPrefs.SetString("ApplicationUI.SelectedSubject", subjectID.ToString());
                PlayerPrefs.Save();
            }
        }

        #region coroutine
        /// <summary>
        /// Shows the object and raises its Image alpha from 0 by 0.06 per step, with a 0.01 s wait
        /// between steps. After 17 steps it reaches 1.02, is clamped to fully opaque and the loop
        /// ends. It then clears the fade flag and starts the auto-hide countdown.
        /// </summary>
        IEnumerator AlphaAnimationUp(GameObject objectButton)
        {
            float alpha = 0;
            

            if (!objectButton.activeSelf)
            {
                objectButton.SetActive(true);
            }

            objectButton.GetComponent<Image>().color = new Color(1, 1, 1, 0);

            while (true)
            {
                alpha += 0.06f;

                if (alpha > 1)
                {
                    objectButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    break;
                }

                objectButton.GetComponent<Image>().color = new Color(1, 1, 1, alpha);

                yield return new WaitForSeconds(0.01f);
            }
            

            videoButtonAnimationPlaying = false;
            VideoButtonWait();
        }

        /// <summary>
        /// Lowers the alpha from 1 by 0.06 per step. After 17 steps it drops below zero, so the
        /// Image is set transparent and the object is deactivated. It then clears the fade flag and
        /// stops the auto-hide countdown.
        /// </summary>
        IEnumerator AlphaAnimationDown(GameObject objectButton)
        {
            float alpha = 1;

            if (!objectButton.activeSelf)
            {
                objectButton.SetActive(true);
            }

            objectButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);

            while (true)
            {
                alpha -= 0.06f;

                if (alpha < 0)
                {
                    objectButton.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                    objectButton.SetActive(false);
                    break;
                }

                objectButton.GetComponent<Image>().color = new Color(1, 1, 1, alpha);

                yield return new WaitForSeconds(0.01f);
            }

            // When two buttons fade at once, the first coroutine to finish clears the flag.
            videoButtonAnimationPlaying = false;
            if (videoCoroutineControl != null)
            {
                StopCoroutine(videoCoroutineControl);
            }
        }

        /// <summary>
        /// Counts 2 down by 0.015 per step. The 134th step takes it below zero, which marks the
        /// overlay hidden and fades both buttons out. The delay therefore depends on the number of
        /// steps, each separated by a wait of at least 0.01 s and one frame, rather than on a fixed
        /// two seconds.
        /// </summary>
        IEnumerator VideoButtonControl()
        {
            float timer = 2;

            while (timer > 0)
            {
                timer -= 0.015f;

                if (timer < 0)
                {
                    videoButtonAnimationState = true;
                    StartCoroutine(AlphaAnimationDown(VideoControlButton[0]));
                    StartCoroutine(AlphaAnimationDown(VideoControlButton[1]));
                }

                yield return new WaitForSeconds(0.01f);
            }
        }

        //비디오 전체화면 애니메이션
        IEnumerator ToFullScreen()
        {
            // The video and thumbnail move between 600x340 at the origin and 1280x720 at (-297,
            // 170), while the overlay buttons move between their small and fullscreen positions.
            // fullScreen chooses the direction.
            Vector3 toVideoPos = new Vector3(-297, 170, 0);
            Vector3 fromVideoPos = Vector3.zero;

            Vector2 toVideoSize = new Vector2(1280, 720);
            Vector2 fromVideoSize = new Vector2(600, 340);

            float timer = 0;
            float timeAnimation = 0;
            float timeCheck = 0;

            while (true)
            {
                // The exit check comes before the update, so the last frame applied uses a
                // progress value just above 1 before the loop stops. For example, with
                // ScreenAnimationTime at 0.5 and 60 fps, progress rises by about 0.033 per frame
                // and the loop ends after about 30 frames.
                if (timeCheck > 1)
                {
                    break;
                }

                timer += Time.deltaTime;
                timeCheck = timer / ScreenAnimationTime;
                timeAnimation = curve.Evaluate(timeCheck);

                if (fullScreen)
                {
                    InterpolatePosition(thumbnail, fromVideoPos, toVideoPos, timeAnimation);
                    InterpolateSize(thumbnailTransform, fromVideoSize, toVideoSize, timeAnimation);

                    InterpolatePosition(video, fromVideoPos, toVideoPos, timeAnimation);
                    InterpolateSize(videoTransform, fromVideoSize, toVideoSize, timeAnimation);

                    InterpolatePosition(VideoControlButton[0], playButtonDefaultPosition, Vector3.zero, timeAnimation);
                    InterpolatePosition(VideoControlButton[1], fullscreenButtonDefaultPosition, fullscreenButtonFullscreenPosition, timeAnimation);
                }
                else
                {
                    InterpolatePosition(thumbnail, toVideoPos, fromVideoPos, timeAnimation);
                    InterpolateSize(thumbnailTransform, toVideoSize, fromVideoSize, timeAnimation);

                    InterpolatePosition(video, toVideoPos, fromVideoPos, timeAnimation);
                    InterpolateSize(videoTransform, toVideoSize, fromVideoSize, timeAnimation);

                    InterpolatePosition(VideoControlButton[0], Vector3.zero, playButtonDefaultPosition, timeAnimation);
                    InterpolatePosition(VideoControlButton[1], fullscreenButtonFullscreenPosition, fullscreenButtonDefaultPosition, timeAnimation);
                }

                yield return new WaitForSeconds(0.01f);
            }

            // Clearing the flag lets the next toggle through. The mask returns only after a
            // shrink, so the small view is clipped again.
            fullScreenAnimation = false;

            if (!fullScreen)
            {
                videoMask.enabled = true;
            }
        }
        #endregion coroutine

        #region initialize
        void InitializeVideoButton()
        {
            // Resets the overlay to hidden with no fade running, and prepares a new auto-hide
            // enumerator without starting it.
            videoButtonAnimationPlaying = false;
            videoButtonAnimationState = true;

            VideoControlButton[0].SetActive(false);
            VideoControlButton[1].SetActive(false);

            videoCoroutineControl = VideoButtonControl();
        }

        void InitializeFullScreen()
        {
            // Resets both flags directly, without moving or resizing anything.
            fullScreen = false;
            fullScreenAnimation = false;
        }
        #endregion initialize

        #region interpolation
        //비디오 줌 인아웃
        void LerpRect(Camera obj, Rect fromRect, Rect toRect, float time)
        {
            // Interpolates each field of the camera's viewport rect: time 0 gives fromRect and
            // time 1 gives toRect.
            float rectXPos = Mathf.Lerp(fromRect.x, toRect.x, time);
            float rectYPos = Mathf.Lerp(fromRect.y, toRect.y, time);
            float rectWidth = Mathf.Lerp(fromRect.width, toRect.width, time);
            float rectHeight = Mathf.Lerp(fromRect.height, toRect.height, time);
            obj.rect = new Rect(rectXPos, rectYPos, rectWidth, rectHeight);
        }

        #region interpolate
        //버튼 포지션 전체화면 일 때와 아닐 때
        void InterpolatePosition(GameObject obj, Vector3 fromVector, Vector3 toVector, float time)
        {
            // Vector3.Lerp clamps time to the range 0 to 1, so curve values outside that range are
            // held at the end positions.
            obj.transform.localPosition = Vector3.Lerp(fromVector, toVector, time);
        }

        void InterpolateSize(RectTransform transform, Vector2 fromVector, Vector2 toVector, float time)
        {
            // The same clamped interpolation, applied to the RectTransform's size.
            transform.sizeDelta = Vector2.Lerp(fromVector, toVector, time);
        }
        #endregion interpolate

        void VideoPlayButtonInitializer()
        {
            // Hides both overlay buttons at once without changing any state flag.
            if (VideoControlButton[0].activeSelf)
            {
                VideoControlButton[0].SetActive(false);
            }

            if (VideoControlButton[1].activeSelf)
            {
                VideoControlButton[1].SetActive(false);
            }
        }
        #endregion interpolation

        /// <summary> Move To Favorite
        /// 메인화면->즐겨찾기 화면 이동
        /// </summary>
        public void OnMoveFavorite(string screenID)
        {
            // Logs an error-level message on every call. Then, only when not fullscreen, it closes
            // the kids lock and plays the navigation sound for the given screen ID.
            Debug.LogErrorFormat("LOOK HERE! Almost deprecated method is being used: OnMoveFavorite");
            if (!FullScreenValue)
            {
                kidsLockGameObject.SetActive(false);
                ScreenNavigationHelper.Instance.ButtonMoveSoundPlay(screenID);
            }
        }

        public void OnMoveDailyVideo(string screenID)
        {
            // Like OnMoveFavorite, but it also restores the thumbnail if the video is stopped and
            // pauses the music with a 0.5 argument.
            Debug.LogErrorFormat("LOOK HERE! Almost deprecated method is being used: OnMoveDailyVideo");
            if (!FullScreenValue)
            {
                kidsLockGameObject.SetActive(false);
                ThumbnailSetActiveTrue();
                ScreenNavigationHelper.Instance.MusicPlayPauseTrue(0.5f);
                ScreenNavigationHelper.Instance.ButtonMoveSoundPlay(screenID);
            }
        }

        public void OnMoveDailyBook(string screenID)
        {
            // Also clears the content startup parameters before navigating.
            Debug.LogErrorFormat("LOOK HERE! Almost deprecated method is being used: OnMoveDailyBook");

            if (!FullScreenValue)
            {
                kidsLockGameObject.SetActive(false);
                ThumbnailSetActiveTrue();
                ScreenNavigationHelper.Instance.MusicPlayPauseTrue(0.5f);
                ContentApplication.ContentStartupParameters.ClearAllStartupParameters();
                ScreenNavigationHelper.Instance.ButtonMoveSoundPlay(screenID);
            }
        }


        public void OnClickLearningPathButton(int index)
        {
            // Only when not fullscreen: saves the chosen course index under a PlayerPrefs key,
            // closes the kids lock and opens the level-select screen.
            if (!FullScreenValue)
            {
                PlayerPrefs.SetInt("LearningLibrary.UI.SelectedCourse", index);
                PlayerPrefs.Save();

                kidsLockGameObject.SetActive(false);

                ScreenMove("screen_LevelSelectMenu");
            }
        }

        public void OnClickCurlysWeatherButton()
        {
            // Pauses the music, clears earlier startup parameters, then issues a playback request
            // for content ID 10 with the flag set to true.
            ScreenNavigationHelper.Instance.MusicPlayPauseTrue(0.5f);
            ContentApplication.ContentStartupParameters.ClearAllStartupParameters();
            const int curlysWeatherAppID = 10;
            ContentPlaybackRequest.IssueContentPlaybackRequest(curlysWeatherAppID, true);
        }

        public void OnClickClassroomButton()
        {
            // The classroom button performs the same action.
            OnClickCurlysWeatherButton();
        }

        public void ScreenMove(string screenID)
        {
            // Navigation goes through the shared CommonUI screen navigation.
            CommonUI.Instance.screenNavigation.ScreenMove(screenID);
        }
        public void ScreenBack()
        {
            CommonUI.Instance.screenNavigation.ScreenBack();
        }
    }
}
