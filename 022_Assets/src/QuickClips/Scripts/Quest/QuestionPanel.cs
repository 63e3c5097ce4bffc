/*
 * Shows one question with its choices in random order, remembers which slot holds the correct
 * choice, and places a blank marker beside the line that contains the gap. The first entry of an
 * answer's Answers is the correct one. When IsRightAnswer gets that slot number, the panel fills
 * in the answer, counts it on ListenManager, hides itself and has the parent VideoPanel resume
 * play after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuickClips
{
    public class QuestionPanel : MonoBehaviour
    {
        [SerializeField]
        private Text questionText;
        [SerializeField]
        private Text[] examples;
        [SerializeField]
        private Text answerSheetText;
        [SerializeField]
        private Text answerBoxText;
        [SerializeField]
        private RectTransform emptyImagesPosition;

        private Question.Answer currentAnswer;
        private string correctAnswer = string.Empty;
        private int correctNumber;
        private bool isTouchedExampleButton = false;

        public bool IsTouchedExampleButton { get { return isTouchedExampleButton; } }

        private enum EmptyPosition
        {
            CENTER = 0,
            UP = 35,
            DOWN = -35
        }

        public void ShowQuestion(Question.Answer answer)
        {
            if (!CheckIsNullObjects())
                return;

            // All choice slots are reactivated before the answer check, so a missing answer list
            // still leaves them shown.
            for (int i = 0; i < examples.Length; i++)
                examples[i].transform.parent.gameObject.SetActive(true);

            if (answer.Answers == null)
            {
                Debug.LogWarning("No answer or examples");
                return;
            }

            GetComponent<Animator>().SetTrigger("show");
            InitialQuestionPanel(answer);
        }

        /// <summary>
        /// Slot numbers are zero-based positions in examples; a wrong number returns false and
        /// changes nothing.
        /// </summary>
        public bool IsRightAnswer(int answerNumber)
        {
            if (correctNumber == answerNumber)
            {
                RightAnswer();
                return true;
            }
            return false;
        }

        private void RightAnswer()
        {
            answerBoxText.text = correctAnswer;
            FindObjectOfType<ListenManager>().CorrectCount++;
            HideQuesion();
            StartCoroutine(transform.parent.GetComponent<VideoPanel>().PlayVideoAfterWait(3f));
        }

        private bool CheckIsNullObjects()
        {
            if (questionText == null || answerSheetText == null || emptyImagesPosition == null || examples == null)
            {
                Debug.LogWarning("Something missing. should check in question panel's objects");
                return false;
            }
            return true;
        }

        private void InitialQuestionPanel(Question.Answer answer)
        {
            currentAnswer = answer;
            correctNumber = 0;
            questionText.text = answer.QuestionText;
            SetExamplesTextWithShuffle(answer);
            SetQuestionBox(answer.QuestViewText);
            answerBoxText.text = string.Empty;
        }

        /// <summary>
        /// The answers are copied, then shuffled in place by swapping each position with a random
        /// one at or after it, so the source array keeps its order. examples must have at least as
        /// many entries as there are answers. If several choices equal the correct text,
        /// correctNumber ends on the last of them.
        /// </summary>
        private void SetExamplesTextWithShuffle(Question.Answer answer)
        {
            correctAnswer = answer.Answers[0];

            string[] tempAnswers = new string[answer.Answers.Length];
            for (int i = 0; i < answer.Answers.Length; i++)
            {
                tempAnswers[i] = answer.Answers[i];
            }

            for (int i = 0; i < tempAnswers.Length; ++i)
            {
                string temp = tempAnswers[i];
                int randomIndex = Random.Range(i, tempAnswers.Length);
                tempAnswers[i] = tempAnswers[randomIndex];
                tempAnswers[randomIndex] = temp;
            }

            for (int i = 0; i < tempAnswers.Length; i++)
            {
                examples[i].text = tempAnswers[i];
                if (tempAnswers[i] == correctAnswer)
                    correctNumber = i;
            }
        }


        private void SetQuestionBox(string viewText)
        {
            string temp = viewText;
            temp = temp.Replace("/", "\n");
            temp = temp.Replace("<>", string.Empty);
            answerSheetText.text = temp;

            string[] splitString = viewText.Split(char.Parse("/"));
            int emptyNumber = 0;
            if (splitString.Length == 1)
            {

                emptyNumber = 2;
            }
            else
            {
                for (int i = 0; i < splitString.Length; i++)
                {
                    if (splitString[i].Contains("<>"))
                    {
                        emptyNumber = i;
                    }
                }
            }
            EmptyImagePosition(emptyNumber);
        }

        private void EmptyImagePosition(int positionNumber)
        {
            float yPosition = 0f;
            switch (positionNumber)
            {
                case 0:
                    yPosition = (float)EmptyPosition.UP;
                    break;
                case 1:
                    yPosition = (float)EmptyPosition.DOWN;
                    break;
                case 2:
                    yPosition = (float)EmptyPosition.CENTER;
                    break;
            }
            emptyImagesPosition.anchoredPosition = new Vector2(emptyImagesPosition.anchoredPosition.x, yPosition);
        }

        public void HideQuesion()
        {
            GetComponent<Animator>().SetTrigger("hide");
        }
    }
}
