/*
 * Sets the assigned UserData as ContentDataBase's user data; it must run before content is loaded
 * with initialization.
 */
using UnityEngine;

namespace QuickClips
{
    public class UserDataLoader : MonoBehaviour
    {
        [SerializeField] private UserData userData;

        public void LoadData()
        {
            if (userData != null)
                ContentDataBase.SetUserData(userData);
        }
    }
}
