/*
 * Builds a list of boxes, one per answer, and ticks them off in order as questions are answered. A
 * counter tracks the next box to tick and is reset whenever the list is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuickClips
{
    public class QuestListPanel : MonoBehaviour
    {
        [SerializeField] private GameObject boxPrefab;

        private GameObject[] questObjects;
        private int checkingCount = 0;

        public void IntiailzeList(Question.Answer[] answers)
        {
            if (answers == null || answers.Length == 0)
            {
                Debug.LogWarning("No answer list");
                return;
            }

            DestroyChildren();

            checkingCount = 0;
            questObjects = new GameObject[answers.Length];
            for (int q = 0; q < answers.Length; q++)
            {
                var newBox = Instantiate(boxPrefab, transform);
                // Each box shows the first string of its answer, which QuestionPanel treats as the
                // correct choice, and starts with its Check child hidden.
                newBox.GetComponentInChildren<Text>().text = answers[q].Answers[0];
                newBox.transform.Find("Check").gameObject.SetActive(false);
                questObjects[q] = newBox;
            }
        }

        private void DestroyChildren()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Ticks the box at the counter and advances the counter, so each call marks the next
        /// answer in list order.
        /// </summary>
        public void CheckBoxOn()
        {
            if(questObjects[checkingCount] == null)
            {
                Debug.LogWarning("No quest list box -> index : " + checkingCount);
                return;
            }

            questObjects[checkingCount].transform.Find("Check").gameObject.SetActive(true);
            checkingCount++;
        }

    }
}
