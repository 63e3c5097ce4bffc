using System;
using System.Collections.Generic;
using LibraryContent.Database;
using LibraryProgression;
using UnityEngine;
using UnityEngine.UI;

namespace LearningPath
{
	[AddComponentMenu("Learning Path/Content Panel")]
	public class ContentPanel : MonoBehaviour
	{
		/// <summary>
		/// Prefab used when adding content buttons.
		/// </summary>
		[SerializeField]
		[Tooltip("Prefab used when adding content buttons.")]
		GameObject contentButtonPrefab = null;

		/// <summary>
		/// Content buttons will be attached as children to this object.
		/// </summary>
		[SerializeField]
		[Tooltip("Content buttons will be attached as children to this object.")]
		Transform contentButtonContainer = null;

		/// <summary>
		/// Instance of text which display the content number.
		/// </summary>
		[SerializeField]
		[Tooltip("Instance of text which display the content number.")]
		Text contentNumberText = null;

		/// <summary>
		/// List of generated content buttons.
		/// </summary>
		List<GameObject> contentButtons = new List<GameObject>();

		/// <summary>
		/// Reference to the button effect which controlled by this panel.
		/// </summary>
		ButtonEffect effectButton;

		/// <summary>
		/// Reference to the animator of button panel.
		/// </summary>
		Animator panelAnimator;

		/// <summary>
		/// Gets a value indicating whether this <see cref="ContentPanel"/> is visible.
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public bool Visible
		{
			get
			{
				return this.visible;
			}
		}

		/// <summary>
		/// The visible.
		/// </summary>
		bool visible = false;

		/// <summary>
		/// The current node number.
		/// </summary>
		int currentNodeNumber = -1;

		/// <summary>
		/// The desired node number.
		/// </summary>
		int desiredNodeNumber = -1;

		/// <summary>
		/// The current course ID
		/// </summary>
		int currentCourseID = -1;

		/// <summary>
		/// The desired course ID
		/// </summary>
		int desiredCourseID = -1;

		/// <summary>
		/// The profile progression.
		/// </summary>
		ProfileProgression profileProgression;

		/// <summary>
		/// The list of contents desired for display.
		/// </summary>
		Content[] desiredContentList;

		/// <summary>
		/// The list of contents currently being displayed.
		/// </summary>
		Content[] currentContentList;

		/// <summary>
		/// The has been updated.
		/// </summary>
		bool hasBeenUpdated;

		/// <summary>
		/// The ratio between the height of the background and the height of the content buttons.
		/// </summary>
		const float BackgroundHeightRatio = 0.2f;

		#region Monobehaviour

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			this.panelAnimator = this.GetComponent<Animator>();
		}

		/// <summary>
		/// Raises the enable event.
		/// </summary>
		void OnEnable()
		{
			if (this.effectButton != null)
			{
				this.effectButton.ShowBehindEffect();
			}
		}

		/// <summary>
		/// Raises the disable event.
		/// </summary>
		void OnDisable()
		{
			this.currentContentList = null;
			this.currentNodeNumber = -1;
			this.visible = false;
		}

		/// <summary>
		/// Raises the update event.
		/// </summary>
		void Update()
		{
			if (this.desiredContentList != this.currentContentList
				|| this.desiredNodeNumber != this.currentNodeNumber
				|| this.hasBeenUpdated)
			{
				if (!this.Visible)
				{
					ClearButtons();
					if (this.contentNumberText != null)
					{
						if (desiredNodeNumber == -1)
						{
							this.contentNumberText.text = "";
						}
						else
						{
							// Convert the 0-based index into 1-based index.
							int displayedNodeNumber = this.desiredNodeNumber + 1;
							this.contentNumberText.text = displayedNodeNumber.ToString();
						}
					}

					this.hasBeenUpdated = false;
					this.currentCourseID = this.desiredCourseID;
					this.currentNodeNumber = this.desiredNodeNumber;

					if (this.desiredContentList != null)
					{
						var contentList = this.desiredContentList;
						foreach (var content in contentList)
						{
							if (content != null)
							{
								AddButtonForContent(content);
							}
						}

						Show();
					}

					this.currentContentList = this.desiredContentList;
					UpdateCompleteStatus(profileProgression);
				}
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Show the panel.
		/// </summary>
		public void Show()
		{
			if (this.panelAnimator != null)
			{
				this.panelAnimator.SetBool("Show", true);
				if (this.effectButton != null)
				{
					this.effectButton.ShowBehindEffect();
				}
			}
			else
			{
				this.visible = true;
				this.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Hide this panel.
		/// </summary>
		public void Hide()
		{
			if (this.panelAnimator != null)
			{
				this.panelAnimator.SetBool("Show", false);
				if (this.effectButton != null)
				{
					this.effectButton.HideBehindEffect();
				}
			}
			else
			{
				this.visible = false;
				this.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Hides this panel and forces it to move off-screen immediately without animation.
		/// This avoids a split-second flash where the panel might otherwise appear before
		/// fading off-screen.
		/// </summary>
		public void HideImmediately()
		{
			if (panelAnimator != null)
			{
				panelAnimator.SetTrigger("HideImmediately");
				panelAnimator.SetBool("Show", false);
			}
			else
			{
				this.visible = false;
				this.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Changes the current content node and updates all buttons for the new node.
		/// </summary>
		/// <param name="courseID">Course I.</param>
		/// <param name="contentList">Content list.</param>
		/// <param name="nodeNumber">Node number.</param>
		public void ChangeContentNode(int courseID, Content[] contentList, int nodeNumber)
		{
			desiredCourseID = courseID;
			desiredNodeNumber = nodeNumber;
			this.desiredContentList = contentList;
			hasBeenUpdated = true;
			if (desiredContentList != currentContentList)
			{
				// Tell the button effect to hide behind the panel.
				Hide();
			}
		}

		/// <summary>
		/// Adds the button for content.
		/// </summary>
		/// <param name="content">Content.</param>
		public void AddButtonForContent(Content content)
		{
			var button = GameObject.Instantiate(contentButtonPrefab);

			if (contentButtonContainer != null)
			{
				button.transform.SetParent(this.contentButtonContainer, false);
			}

			ContentPanelButton panelButton = button.GetComponent<ContentPanelButton>();
			if (panelButton != null)
			{
				panelButton.SetContent(content);
			}

			contentButtons.Add(button);
		}

		/// <summary>
		/// Clears the buttons.
		/// </summary>
		public void ClearButtons()
		{
			int size = contentButtons.Count;
			for (int i = 0; i < size; i++)
			{
				Destroy(contentButtons[i]);
			}
			contentButtons.Clear();
		}

		/// <summary>
		/// Sets the button effect.
		/// </summary>
		/// <param name="buttonEffect">Button effect.</param>
		public void SetButtonEffect(ButtonEffect buttonEffect)
		{
			effectButton = buttonEffect;
		}

		/// <summary>
		/// Raised when animator is completely hidden.
		/// </summary>
		public void OnAnimatorHidden()
		{
			visible = false;
		}

		/// <summary>
		/// Raised when animator is starting to show.
		/// </summary>
		public void OnAnimatorShow()
		{
			visible = true;
		}

		/// <summary>
		/// Raised when the continue button is pressed.
		/// </summary>
		public void OnHideButton()
		{
			ChangeContentNode(-1, null, -1);
		}

		/// <summary>
		/// Updates the complete status for all the current buttons.
		/// </summary>
		/// <param name="profileProgression">Profile progression.</param>
		public void UpdateCompleteStatus(ProfileProgression profileProgression)
		{
			this.profileProgression = profileProgression;

			int count = (currentContentList != null) ? currentContentList.Length : 0;
			for (int i = 0; i < count; ++i)
			{
				if (currentContentList[i] != null &&
					i < contentButtons.Count)
				{
					var button = contentButtons[i].GetComponent<ContentPanelButton>();
					if (button != null)
					{
						bool isCompleted = false;

						if (profileProgression != null)
						{
							isCompleted = profileProgression.HasCompletedContent(button.CourseID, button.LearningPathIndex, button.NodeIndex, button.ContentID);
						}

						button.SetCompletedStatus(isCompleted);
					}
				}
			}
		}

		#endregion
	}
}
