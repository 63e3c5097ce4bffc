using System;

using UnityEngine;

using LibraryContent.Database;
using LibraryProgression;


namespace LearningPath
{
    public interface ILearningPathButton
    {
        /// <summary>
        /// ID of course that this button represent
        /// </summary>
        int CourseID { get; }

        /// <summary>
        /// Content that this button represents
        /// </summary>
        Content[] Content { get; }

        /// <summary>
        /// Readonly property for node index of this button
        /// </summary>
        int NodeIndex { get; }

        /// <summary>
        /// Node index of this button in course
        /// </summary>
        int NodeIndexInCourse { get; }

        /// <summary>
        /// The guide path index number
        /// </summary>
        int LearningPathIndex { get; }

        /// <summary>
        /// Readonly property for button state
        /// </summary>
        ButtonState ButtonState { get; }


        /// <summary>
        /// Subscribe to press event.
        /// </summary>
        /// <param name="onPressed"></param>
        void SubscribeOnPressed(LearningPath.OnPathButtonPressed onPressed);

        /// <summary>
        /// Unsubscribe to press event.
        /// </summary>
        /// <param name="onPressed"></param>
        void UnsubscribeOnPressed(LearningPath.OnPathButtonPressed onPressed);

        /// <summary>
        /// Set the state of this button.
        /// </summary>
        /// <param name="state"></param>
        void SetButtonState(ButtonState state);

        /// <summary>
        /// Set node index of this button
        /// </summary>
        /// <param name="index"></param>
        void SetNodeIndex(int index);

        /// <summary>
        /// Set node index of this button in the course
        /// </summary>
        /// <param name="index"></param>
        void SetNodeIndexInCourse(int index);

        /// <summary>
        /// Set course index
        /// </summary>
        /// <param name="index"></param>
        void SetLearningPathIndex(int index);

        /// <summary>
        /// Set course ID
        /// </summary>
        /// <param name="courseID"></param>
        void SetCourseID(int courseID);

        /// <summary>
        /// Set content
        /// </summary>
        /// <param name="content"></param>
        void SetContent(Content content);

        /// <summary>
        /// Set content when there are multiple contents
        /// </summary>
        /// <param name="content"></param>
        void SetContent(LibraryContent.Database.Content[] content);

        /// <summary>
        /// Get bounds that are visible in the browser or viewport.
        /// </summary>
        /// <returns></returns>
        Bounds GetVisibleBounds();

        /// <summary>
        /// Test if this button represents multiple content
        /// </summary>
        /// <returns></returns>
        bool IsMultipleContent();

        /// <summary>
        /// Test if this button has been completed
        /// </summary>
        /// <returns></returns>
        bool IsButtonCompleted(ProfileProgression profileProgression);

        /// <summary>
        /// Update button buttonCompleted status
        /// </summary>
        void UpdateCompletedStatus(ProfileProgression profileProgression);
    }

    /// <summary>
    /// Determine how the next node is unlocked.
    /// </summary>
    public enum NodeUnlockPolicy
    {
        /// <summary>
        /// Unlocks after a single content is completed.
        /// </summary>
        Single,

        /// <summary>
        /// Unlocks after a certain amount of content in the node
        /// is completed.
        /// </summary>
        Percentage,

        /// <summary>
        /// All content that belongs to the node will have to be 
        /// completed for the next node to unlock.
        /// </summary>
        All
    }

    /// <summary>
    /// Represents the button state.
    /// </summary>
    public enum ButtonState
    {
        /// <summary>
        /// Button is locked
        /// </summary>
        Locked,

        /// <summary>
        /// Button is current location
        /// </summary>
        Current,

        /// <summary>
        /// Button is unlocked.
        /// </summary>
        Unlocked,
    }

}
