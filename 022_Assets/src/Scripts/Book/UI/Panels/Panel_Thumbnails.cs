/*
 * Builds one thumbnail per sprite from a prefab under the content transform, numbering each by its
 * array index. Each time the panel is enabled, it highlights the thumbnail whose index equals the
 * loader's current page and unhighlights the rest. Initialize destroys the earlier thumbnails
 * first, so calling it again replaces them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// The page thumbnails: one button per page, the current page highlighted.
    /// </summary>
    public class Panel_Thumbnails : Panel_Base
    {
        [SerializeField]
        private UIThumbnail thumbnailPrefab;

        [SerializeField]
        private Transform content;

        private readonly List<UIThumbnail> thumbnails = new List<UIThumbnail>();

        public void Initialize(Sprite[] sprites)
        {
            thumbnails.ForEach(t => Destroy(t.gameObject));
            thumbnails.Clear();

            // An empty array leaves the panel with no thumbnails.
            for (int i = 0; i < sprites.Length; i++)
            {
                UIThumbnail thumbnail = Instantiate(thumbnailPrefab, content);
                // The copy is switched on explicitly, so it shows even when the prefab itself is
                // inactive.
                thumbnail.gameObject.SetActive(true);
                thumbnail.Initialize(sprites[i], i);
                thumbnails.Add(thumbnail);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            foreach (UIThumbnail thumbnail in thumbnails)
            {
                if (thumbnail.Index == Book.Loader.CurrentPageIndex)
                {
                    thumbnail.Highlight();
                }
                else
                {
                    thumbnail.Unhighlight();
                }
            }
        }

        public void Hide()
        {
            SetActive(false);
        }
    }
}
