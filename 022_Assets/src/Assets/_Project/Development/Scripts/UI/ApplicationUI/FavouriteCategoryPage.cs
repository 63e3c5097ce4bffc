/*
 * Drives one category page of the favourites menu. It lists the favourite contents of its media
 * type, moves a mask between preset positions, and keeps its character in step with that motion.
 * FavouriteMenu calls one of three entry points: selected, unselected or overview. Each one sets
 * the character's interaction, builds or clears the content buttons, and starts a mask animation
 * to position 1, 2 or 0. The animation is a coroutine that lerps along a curve and passes the same
 * progress to the character.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Favourites;
using LibraryContent;
using Localization;

namespace ApplicationUI
{
	public class FavouriteCategoryPage : MonoBehaviour
    {
        [SerializeField][Tooltip("The parent favourite menu.")]
        private FavouriteMenu favouriteMenu = null;

        [SerializeField][Tooltip("The media type for this category page.")]
        private LibraryContent.Database.MediaType mediaType;

        [SerializeField][Tooltip("The mask transform.")]
        private Transform maskTransform = null;

        [SerializeField][Tooltip("The mask positions.")]
        private Transform[] maskPositions = null;

        [SerializeField][Tooltip("The character assigned to this page.")]
        private FavouriteMenuCharacter character = null;

        [SerializeField][Tooltip("The content prefab.")]
        private GameObject contentPrefab = null;

        [SerializeField][Tooltip("The content parent.")]
        private Transform contentParent = null;
        private GameObject[] contentGameObjects = null;

        [SerializeField][Tooltip("The text ID to localize for the category title.")]
        private string titleTextID = string.Empty;

        [SerializeField][Tooltip("The mask interpolation time.")]
        private float maskInterpolationTime = 1.5f;

        [SerializeField][Tooltip("The mask interpolation curve.")]
        private AnimationCurve maskInterpolationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        public string Title
        {
            get { return Localization.Localization.LT(titleTextID); }
        }

        public LibraryContent.Database.MediaType MediaType
        {
            get { return mediaType; }
        }

        private void Awake()
        {
            // Without a configured parent, content items are spawned under this page's own
            // transform.
            if (contentParent == null)
            {
                contentParent = transform;
            }
        }

        public void OnPageSelected()
        {
            character.EnableInteraction(true);
            LoadContents();
            MoveMask(1);
        }

        public void OnPageUnselected()
        {
            character.EnableInteraction(false);
            UnloadContents();
            MoveMask(2);
        }

        public void OnOverviewPage()
        {
            character.EnableInteraction(true);
            UnloadContents();
            MoveMask(0);
        }

        private void MoveMask(int positionIndex)
        {
            // Index 0 is the overview spot, 1 the selected spot and 2 the unselected spot. A
            // missing mask, missing positions or an out-of-range index skips the animation without
            // an error.
            if (maskTransform == null || maskPositions == null)
            {
                return;
            }
            else if (positionIndex < 0 || positionIndex >= maskPositions.Length)
            {
                return;
            }

            Vector3 destinationPosition = maskPositions[positionIndex].position;
            // Only the move to position 2 tells the character it is heading toward the menu; moves
            // to 0 and 1 pass false.
            bool toMenu = positionIndex == 2;
            // Each call starts a new coroutine, which reads its start position from the mask when
            // it begins.
            StartCoroutine(InterpolateMaskPosition(maskTransform, destinationPosition, toMenu, maskInterpolationTime, maskInterpolationCurve));
        }

        private void LoadContents()
        {
            // Clears items from an earlier selection so that selecting twice does not duplicate
            // the list.
            UnloadContents();

            IconManager iconManager = ContentApplication.IconManager;
            // An empty array, as FavouriteMenu returns when no profile favourites are loaded,
            // leaves the page with no items.
            LibraryContent.Database.Content[] contents = favouriteMenu.GetCategoryContents(mediaType);
            contentGameObjects = new GameObject[contents.Length];

            for (int i = 0; i < contents.Length; i++)
            {
                LibraryContent.Database.Content content = contents[i];
                GameObject contentGameObject = Instantiate(contentPrefab, contentParent);
                contentGameObjects[i] = contentGameObject;

                Image contentImage = contentGameObject.GetComponentInChildren<Image>();
                bool resultIconIsDefault;
                // The icon is first requested synchronously. A null or default sprite is shown at
                // once and replaced when the asynchronous load answers, but only for content that
                // reports having an icon.
                Sprite sprite = iconManager.GetIconSync(content, out resultIconIsDefault);
                contentImage.sprite = sprite;

                if (sprite == null || resultIconIsDefault)
                {
                    if (content.HasIcon)
                    {
                        iconManager.GetIconAsync(content, (iconContent, iconSprite, isDefault) =>
                        {
                            // Unity's overloaded null test is true once the Image has been
                            // destroyed, so an icon arriving after UnloadContents leaves the
                            // removed item alone.
                            if (contentImage != null)
                            {
                                contentImage.sprite = iconSprite;
                            }
                        });
                    }
                }

                Text contentText = contentGameObject.GetComponentInChildren<Text>();

                // Falls back to the type name when the content has no name or an empty one.
                if (!string.IsNullOrEmpty(content.Name))
                {
                    contentText.text = content.Name;
                }
                else
                {
                    contentText.text = content.TypeName;
                }

                Button button = contentGameObject.GetComponentInChildren<Button>();

                // content is declared inside the loop, so each listener captures its own item
                // rather than the last one.
                button.onClick.AddListener(() =>
                {
                    ContentPlaybackRequest.IssueContentPlaybackRequest(content, true);
                });
            }
        }

        private void UnloadContents()
        {
            // Does nothing when no items are loaded. Afterwards the array is null, so a repeated
            // call is a no-op.
            if (contentGameObjects != null)
            {
                for (int i = 0; i < contentGameObjects.Length; i++)
                {
                    Destroy(contentGameObjects[i]);
                }

                contentGameObjects = null;
            }
        }

        private IEnumerator InterpolateMaskPosition(Transform transform, Vector3 destinationPosition, bool toMenu, float animTime, AnimationCurve animCurve)
        {
            Vector3 startPosition = transform.position;
            character.StartInterpolating();

            float timer = 0;

            while (timer < animTime)
            {
                // t is the curve value at elapsed / animTime, clamped to [0, 1]. For example,
                // halfway through the default 1.5 s with the default ease curve, t is 0.5.
                float t = animCurve.Evaluate(timer / animTime);
                t = Mathf.Clamp01(t);
                transform.position = Vector3.Lerp(startPosition, destinationPosition, t);
                character.InterpolateWithMenu(toMenu, t);
                yield return null;
                timer += Time.deltaTime;
            }

            // The loop stops on time, possibly before t reaches 1, so the final position and a
            // progress of 1 are set explicitly.
            transform.position = destinationPosition;
            character.InterpolateWithMenu(toMenu, 1);
        }
    }
}
