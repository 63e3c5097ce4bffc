using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// A tutorial element shown on tutorial pages in the reading modes it lists (all when none).
    /// </summary>
    public class UIEnableInMode : MonoBehaviour
    {
        public Book.ReadMode[] modes = new Book.ReadMode[0];

        public void Activate()
        {
            gameObject.SetActive(modes.Length == 0 || System.Array.IndexOf(modes, Book.Mode) >= 0);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }
    }
}
