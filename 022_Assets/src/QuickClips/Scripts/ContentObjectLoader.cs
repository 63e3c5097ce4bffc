/*
 * Loads the assigned content list into ContentDataBase, replacing what is there and marking the
 * database initialized.
 */
using UnityEngine;

namespace QuickClips
{
    public class ContentObjectLoader : MonoBehaviour
    {
        [SerializeField] private ContentObjectList contentList;

        public void LoadData()
        {
            if (contentList != null)
                ContentDataBase.AddContents(contentList.Contents,true,true);
        }
    }
}
