using System;
using InputModule;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using UnityEngine;

namespace LearningPath
{
    /// <summary>
    /// Exam button script of Learning path.
    /// DOES NOT SUPPORT MULTIPLE CONTENT.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Pressable))]
    public class LearningExamButton : MonoBehaviour, ILearningPathButton, IPointerEventsSubscriber
    {
        [SerializeField]
        [Tooltip("Game object which should be enabled if content associated with button is completed.")]
        private GameObject completedIndicator;

        private int nodeIndex = -1;
        private int nodeIndexInCourse = -1;
        private int learningPathIndex;
        private int courseID = -1;
        private ButtonState buttonState;
        private ButtonState animatorButtonState;
        private Pressable pressable;
        private Animator buttonAnimator;
        private Content content;

        /// <summary>
        /// The button state.
        /// </summary>
        public ButtonState ButtonState { get { return buttonState; } set { buttonState = value; } }
        /// <summary>
        /// Content of the button.
        /// </summary>
        public Content Content { get { return content; } set { content = value; } }

        private void Awake()
        {
            buttonAnimator = GetComponent<Animator>();
            if (buttonAnimator == null)
            {
                Debug.LogWarning("Animator is null in exam button");
            }
            pressable = GetComponent<Pressable>();
            if (pressable != null)
            {
                pressable.Subscribe(this);
            }
        }

        private void Update()
        {
            if (buttonAnimator != null && animatorButtonState != buttonState)
            {
                switch (buttonState)
                {
                    case ButtonState.Locked:
                        buttonAnimator.SetBool("current", false);
                        break;

                    case ButtonState.Current:
                    case ButtonState.Unlocked:
                        buttonAnimator.SetBool("current", true);
                        break;
                }
                animatorButtonState = buttonState;
            }
        }

        /// <summary>
        /// Called from animator when button is pressed.
        /// </summary>
        public void AnimatorPressedEvent()
        {
            PlayContent();
        }

        /// <summary>
        /// Plays the content associated with this button.
        /// </summary>
        public void PlayContent()
        {
            if (content == null)
            {
                Debug.LogWarningFormat("No content set for button.");
                return;
            }

            LearningPathContentInformation.SetRecentlyStartedContent(content);
            ContentPlaybackRequest.IssueContentPlaybackRequest(content, true);
        }

        /// <summary>
        /// Sets the exam button state to current.
        /// </summary>
        public void CurrentExamState()
        {
            buttonState = ButtonState.Current;
        }

        /// <summary>
        /// Sets the exam button state to unlocked.
        /// </summary>
        public void UnlockExamState()
        {
            buttonState = ButtonState.Unlocked;
        }

        #region IPointerEventsSubscriber

        void IPointerEventsSubscriber.OnPointerClick(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (buttonState == ButtonState.Locked) { return; }
            buttonAnimator.SetTrigger("pressed");
        }

        void IPointerEventsSubscriber.OnPointerDown(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
        {

        }

        void IPointerEventsSubscriber.OnPointerEnter(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
        {

        }

        void IPointerEventsSubscriber.OnPointerExit(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
        {

        }

        void IPointerEventsSubscriber.OnPointerUp(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
        {
        
        }

        #endregion

        #region ILearningPathButton

        /// <summary>
        /// Returns the course ID of the button.
        /// </summary>
        public int CourseID
        {
            get { return courseID; }
        }

        /// <summary>
        /// Returns the array content which is attached to the button.
        /// </summary>
        Content[] ILearningPathButton.Content
        {
            get { return new[] { content }; }
        }

        /// <summary>
        /// Returns the node index of the button.
        /// </summary>
        public int NodeIndex
        {
            get { return nodeIndex; }
        }

        /// <summary>
        /// Get index of node in the course.
        /// </summary>
        public int NodeIndexInCourse
        {
            get { return nodeIndexInCourse; }
        }

        /// <summary>
        /// Returns the path index which the button belongs to.
        /// </summary>
        public int LearningPathIndex
        {
            get { return learningPathIndex; }
        }

        /// <summary>
        /// Subscription to button pressed event not supported.
        /// </summary>
        public void SubscribeOnPressed(LearningPath.OnPathButtonPressed onPressed)
        {
            throw new NotSupportedException("OnPressed not supported!");
        }

        /// <summary>
        /// Subscription to button pressed event not supported.
        /// </summary>
        public void UnsubscribeOnPressed(LearningPath.OnPathButtonPressed onPressed)
        {
            throw new NotSupportedException("OnPressed not supported!");
        }

        /// <summary>
        /// Sets the button state of the exam button.
        /// </summary>
        public void SetButtonState(ButtonState state)
        {
            buttonState = state;
        }

        /// <summary>
        /// Sets the node index value of the button.
        /// </summary>
        /// <param name="index">Node index in course.</param>
        public void SetNodeIndex(int index)
        {
            nodeIndex = index;
        }

        /// <summary>
        /// Sets the index of the node in the course.
        /// </summary>
        /// <param name="index">Node index in course.</param>
        public void SetNodeIndexInCourse(int index)
        {
            nodeIndexInCourse = index;
        }

        /// <summary>
        /// Sets the path index value of the button.
        /// </summary>
        public void SetLearningPathIndex(int index)
        {
            learningPathIndex = index;
        }

        /// <summary>
        /// Sets the course iD the node reperesents.
        /// </summary>
        public void SetCourseID(int courseID)
        {
            this.courseID = courseID;
        }

        /// <summary>
        /// Sets the content of the button.
        /// </summary>
        /// <param name="content">Content to be attached to exam button.</param>
        public void SetContent(Content content)
        {
            this.content = content;
            name = content.Name;
        }

        /// <summary>
        /// Exam button does not support multiple content.
        /// </summary>
        public void SetContent(Content[] content)
        {
            throw new NotSupportedException("Multiple content per exam button not supported!");
        }

        /// <summary>
        /// Returns the bounds of the first available renderer in exam button children.
        /// </summary>
        public Bounds GetVisibleBounds()
        {
            return GetComponentInChildren<Renderer>().bounds;
        }

        /// <summary>
        /// Exam buttons do not support multiple content.
        /// </summary>
        /// <returns>Always returns false.</returns>
        public bool IsMultipleContent()
        {
            return false;
        }

        /// <summary>
        /// Check if button has been completed from the profiles progression.
        /// </summary>
        public bool IsButtonCompleted(ProfileProgression profileProgression)
        {
            bool completedStatus = false;
            if (profileProgression != null)
            {
                completedStatus = profileProgression.HasCompletedNode(courseID, learningPathIndex, nodeIndex);
            }
            return completedStatus;
        }

        /// <summary>
        /// Sets the status of the completed indicator as specified.
        /// </summary>
        /// <param name="completed">If set to true button will be shown as completed, otherwise it will be hidden.</param>
        public void SetCompletedStatus(bool completed)
        {
            if (completedIndicator == null) { return; }
            if (completed)
            {
                completedIndicator.SetActive(true);
            }
            else
            {
                completedIndicator.SetActive(false);
            }
        }

        /// <summary>
        /// If is completed get relevant profile progress.
        /// Only checks node to see if it has been completed.
        /// </summary>
        public void UpdateCompletedStatus(ProfileProgression profileProgression)
        {
            bool completedStatus = false;
            if (profileProgression != null)
            {
                completedStatus = profileProgression.HasCompletedNode(courseID, learningPathIndex, nodeIndex);
            }
            SetCompletedStatus(completedStatus);
        }

        #endregion
    }
}
