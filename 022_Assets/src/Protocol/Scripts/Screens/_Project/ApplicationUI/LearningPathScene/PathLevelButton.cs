/*
 * Drives the level selector of a learning path screen: two arrow images and a row of level buttons
 * reflect the selected level of a LearningPathProgression found in the scene. Update polls that
 * progression and redraws whenever its selected level differs from the one last drawn. OnPrevious,
 * OnNext and OnMoveToLevel move the progression and then redraw. Levels are shown 1-based while
 * the progression uses 0-based indices.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using InputModule;
using LibraryContent;
using LearningPath;

namespace ApplicationUI
{
    /// <summary>
    /// Script for the flower-shaped learning path level button.
    /// </summary>
    public class PathLevelButton : MonoBehaviour, IPointerEventsSubscriber
    {
        // -=-=-=-=-=-=-=-=-=-=-=-= Fields -=-=-=-=-=-=-=-=-=-=-=-=

        private LearningPathProgression pathProgression;
	    /// <summary>
	    /// Set on enable so the arrows get a delayed first refresh in Update.
	    /// </summary>
	    private bool initArrow;

        /// <summary>
        /// Arrow sprites.
        /// 0 - enabled, 1 - disabled.
        /// </summary>
        [SerializeField][Tooltip("The arrow sprites")] 
        private Sprite[] arrowSprites = new Sprite[0];


        /// <summary>
        /// Arrow images.
        /// 0 - prev, 1 - next.
        /// </summary>
        [SerializeField][Tooltip("The arrow images")] 
        private Image[] arrowImages = new Image[0];

        [SerializeField][Tooltip("")] 
        private Sprite[] levelSprite = new Sprite[0];

        [SerializeField][Tooltip("")] 
        private Image[] levelImages = new Image[0];

        [SerializeField][Tooltip("")] 
        private Text[] levelTexts = new Text[0];

        [SerializeField][Tooltip("")] 
        private Color[] levelTextColors = new Color[0];

        /// <summary>
        /// Counts Update calls since the last enable, used to delay the first arrow refresh.
        /// </summary>
        private int framesSinceEnable;

        /// <summary>
        /// One-based level last drawn by LevelUI; reset to 0 on enable so the next Update redraws.
        /// </summary>
        private int selectLevel;

        // -=-=-=-=-=-=-=-=-=-=-=-= Unity Methods -=-=-=-=-=-=-=-=-=-=-=-=

        private void Start()
        { 
        }

        private void OnDestroy()
        {
        }

        private void OnEnable()
        {
			initArrow = true;
            framesSinceEnable = 0;
            selectLevel = 0;
        }

        private void Update()
        {
            // The progression is searched for each frame until one is found.
            if (pathProgression == null)
            {
                pathProgression = FindObjectOfType<LearningPathProgression>();
            }

            framesSinceEnable++;
			// The first arrow refresh waits until the second Update after enabling.
			if(initArrow && framesSinceEnable > 1)
			{
				ArrowImageInit();
				initArrow = false;
			}

            // Compares the 1-based level last drawn with the progression's current level, so any
            // outside level change triggers a redraw.
            if(selectLevel != pathProgression.SelectLevel + 1)
            {
                ArrowImageInit();
                LevelUI();
            }
        }

        private void Navigate()
        {
        }



        // -=-=-=-=-=-=-=-=-=-=-=-= Mouse Event Handlers -=-=-=-=-=-=-=-=-=-=
        void IPointerEventsSubscriber.OnPointerClick(GameObject objectOnPointer, PointerEventData eventData)
        {
            Navigate();
        }

        void IPointerEventsSubscriber.OnPointerDown(GameObject objectOnPointer, PointerEventData eventData)
        {
        }

        void IPointerEventsSubscriber.OnPointerEnter(GameObject objectOnPointer, PointerEventData eventData)
        {
        }

        void IPointerEventsSubscriber.OnPointerExit(GameObject objectOnPointer, PointerEventData eventData)
        {
        }

        void IPointerEventsSubscriber.OnPointerUp(GameObject objectOnPointer, PointerEventData eventData)
        {
        }


        /// <summary>
        /// Arrow image 0 is the previous arrow and 1 the next arrow; each gets sprite 0 when that
        /// move is allowed and sprite 1 otherwise.
        /// </summary>
        private void ArrowImageInit()
        {
            if (pathProgression != null)
            {
                if(pathProgression.CanMovePreviousLevel)
                {
                    arrowImages[0].sprite = arrowSprites[0];
                }
                else
                {
                    arrowImages[0].sprite = arrowSprites[1];

                }

                if(pathProgression.CanMoveNextLevel)
                {
                    arrowImages[1].sprite = arrowSprites[0];
                }
                else
                {
                    arrowImages[1].sprite = arrowSprites[1];

                }
            }

            LevelUI();
        }

        public void OnPrevious()
        {
            if(pathProgression == null)
                return;

            if(pathProgression.CanMovePreviousLevel)
            {
                pathProgression.MovePreviousLevel();
            }

            ArrowImageInit();
            LevelUI();
        }
        public void OnNext()
        {
            if(pathProgression == null)
                return;

            if(pathProgression.CanMoveNextLevel)
            {
                pathProgression.MoveNextLevel();
            }

            ArrowImageInit();
            LevelUI();
        }

        public void OnMoveToLevel(int index)
        {
            // The target level is read from the button's displayed number, so it follows the
            // current window of numbers; the progression receives it minus one.
            int selectIndex = int.Parse(levelTexts[index].text);
            if(selectIndex ==  selectLevel)
                return;
            
            pathProgression.MoveToLevel(selectIndex - 1);
            ArrowImageInit();
            LevelUI();
        }

        private void LevelUI()
        {
            // Stored before drawing so Update sees the drawn level as current.
            selectLevel = pathProgression.SelectLevel + 1;

            int levelImageCount = levelImages.Length;
            for(int i = 0; i < levelImageCount; ++i)
            {
                Sprite sprite = null;
                Vector2 size;
                Color color;
                int fontSize = 0;
                // The highlighted slot is the selected level, or the last slot when the selected
                // level lies beyond the number of slots.
                if(i + 1 == selectLevel || (selectLevel > levelImageCount &&  i == levelImageCount - 1))
                {
                    sprite = levelSprite[1];
                    size = new Vector2(180, 180);
                    color = levelTextColors[0];
                    fontSize = 100;
                }
                else
                {
                    sprite = levelSprite[2];
                    size = new Vector2(150, 150);
                    color = levelTextColors[1];
                    fontSize = 70;
                }
                
                levelImages[i].sprite = sprite;
                levelImages[i].gameObject.GetComponent<RectTransform>().sizeDelta = size;
                levelTexts[i].color = color;
                levelTexts[i].fontSize = fontSize;

                if(selectLevel <= levelImageCount)
                {
                    levelTexts[i].text = string.Format("{0}", i + 1);
                }
                else
                {
                    // Past the slot count, the numbers slide so the last slot shows the selected
                    // level. Example: 5 slots with level 7 shows 3, 4, 5, 6, 7.
                    levelTexts[i].text = string.Format("{0}", selectLevel - ((levelImageCount - 1) - i));
                }
            }
        }
    }
}
