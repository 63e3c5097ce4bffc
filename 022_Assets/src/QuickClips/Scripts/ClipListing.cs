/*
 * Builds the clip selection screen from ContentDataBase as two horizontal rows, one of big buttons
 * and one of small, positioned by hand. Update polls each frame until the database's initailzed
 * flag is set, then lists all contents once. InitializeButtons destroys the previous buttons,
 * decides each content's row, instantiates and places the matching prefab, and then widens the
 * scroll content to fit the longer row. ShowContents redraws with a type/difficulty filter, and
 * ResetButtons resets stored progress before redrawing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuickClips
{
    public class ClipListing : MonoBehaviour
    {
        /// <summary>
        /// Widths in local UI units; buttonStep is the gap between neighbouring buttons and is also
        /// added once at the end of a row.
        /// </summary>
        private const float bigButtonSize = 700f;
        private const float smallButtonSize = 450f;
        private const float buttonStep = 20f;

        [SerializeField] private Transform bigParent;
        [SerializeField] private Transform smallParent;
        [SerializeField] private GameObject bigButton;
        [SerializeField] private GameObject smallButton;

        private List<GameObject> buttons = new List<GameObject>();

        private int bigCount;
        private int smallCount;
        //Check for initialized when ContentDataBase was initialized
        private bool initialized;

        private void Start()
        {
            if (bigParent == null || smallParent == null)
                Debug.LogWarning("No content parent for content buttons. so please connect both transforms");
        }

        private void Update()
        {
            // Polling waits for the database to be filled by the loaders, however late that
            // happens; once built, later database changes need an explicit ShowAllContents.
            if (!initialized && ContentDataBase.initailzed)
            {
                ShowAllContents();
                initialized = true;
            }
        }

        public void ShowAllContents()
        {
            var datas = ContentDataBase.contentData;

            InitializeButtons(datas.ToArray());
        }

        private void DestroyAllButtons()
        {
            if (buttons == null || buttons.Count == 0) return;

            for (int i = 0; i < buttons.Count; i++)
                Destroy(buttons[i]);

            buttons.Clear();
        }

        private void InitializeButtons(Content[] contents)
        {
            // Old buttons are removed first so repeated calls or filters don't stack rows on top
            // of each other.
            DestroyAllButtons();

            bigCount = 0;
            smallCount = 0;

            for (int i = 0; i < contents.Length; i++)
            {
                Content c = contents[i];
                // Content is a reference type, so IsBig is written onto the object held in
                // ContentDataBase, not onto a copy.
                c.IsBig = isBigSizeContent(i);

                if (c.IsBig)
                    bigCount += 1;
                else
                    smallCount += 1;

                if (c.IsBig)
                {
                    GameObject go = Instantiate(bigButton, bigParent);
                    // The count was just incremented, so the first big button sits at x 0 and the
                    // third at (3 - 1) * 720 = 1440.
                    go.GetComponent<RectTransform>().localPosition = new Vector2((bigCount - 1) * (bigButtonSize + buttonStep), 0);
                    go.GetComponent<ContentButton>().SetContentButton(c);
                    buttons.Add(go);
                }
                else
                {
                    GameObject go = Instantiate(smallButton, smallParent);
                    go.GetComponent<RectTransform>().localPosition = new Vector2((smallCount - 1) * (smallButtonSize + buttonStep), 0);
                    go.GetComponent<ContentButton>().SetContentButton(c);
                    buttons.Add(go);
                }

                Debug.Log(c.TitleName);
            }

            //Set ScrollView's size
            SetScrollViewSize(bigCount, smallCount);
        }

        public void ResetButtons()
        {
            ContentDataBase.ResetData();
            ShowAllContents();
            // Needs a KeyManager in the scene; if FindObjectOfType finds none, the call on its
            // null result throws.
            FindObjectOfType<KeyManager>().SetKeyTexts();
        }

        //watch sizes
        private bool isBigSizeContent(int count)
        {
            // The parameter is the content's index. The first two are big and the next three
            // small; after that each goes to whichever row is currently shorter, ties going big.
            // At index 5 the big row is 2 * 720 = 1440 and the small row 3 * 470 = 1410, so it
            // goes small.
            if (count < 2) return true;
            else if (count < 5) return false;
            else
            {
                if (bigCount * (bigButtonSize + buttonStep) > smallCount * (smallButtonSize + buttonStep))
                    return false;
                else
                    return true;
            }
        }

        private void SetScrollViewSize(int bigCount, int smallCount)
        {
            // Row width is per-button width times count plus one trailing gap; for example, two
            // big buttons give 2 * 720 + 20 = 1460.
            float bigButtonsSize = (bigButtonSize + buttonStep) * bigCount + buttonStep;
            float smallButtonsSize = (smallButtonSize + buttonStep) * smallCount + buttonStep;
            // Only bigParent's parent is resized, to the wider of the two rows; its height delta
            // is set to 0.
            if (bigButtonsSize > smallButtonsSize)
                bigParent.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(bigButtonsSize, 0f);
            else
                bigParent.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(smallButtonsSize, 0f);
        }

        public void ShowContents(Helper.ContentType[] types, Helper.Difficult[] levels)
        {
            Content[] selectedContents = ContentDataBase.GetContentsByTriggers(types, levels);
            InitializeButtons(selectedContents);
        }
    }
}
