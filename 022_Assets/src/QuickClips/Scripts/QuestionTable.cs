using UnityEngine;

namespace QuickClips
{
    public class QuestionTable : ScriptableObject
    {
        [SerializeField] private Question[] questions;

        /// <summary>
        /// Hands out the serialized array itself, so changing its elements changes the asset's
        /// data.
        /// </summary>
        public Question[] Questions { get { return questions; } }
    }
}
