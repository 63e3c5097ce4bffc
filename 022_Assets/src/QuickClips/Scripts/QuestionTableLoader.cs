/*
 * Replaces ContentDataBase's questions with the assigned table's. When none is assigned, it does
 * nothing and leaves any earlier questions in place.
 */
using UnityEngine;

namespace QuickClips
{
    public class QuestionTableLoader : MonoBehaviour
    {
        [SerializeField] private QuestionTable questionTable;

        public void LoadData()
        {
            if(questionTable != null)
            {
                ContentDataBase.SetQuestionData(questionTable.Questions, true);
            }
        }
    }
}
