using System;
using Accounts;
using LibraryContent;
using LibraryContent.Database;
using UnityEngine;
using UnityEngine.UI;

namespace LearningPath
{
	/// <summary>
	/// Content panel buttons.
	/// </summary>
	[AddComponentMenu("Learning Path/Content Panel Button")]
	public class ContentPanelButton : MonoBehaviour
	{
		/// <summary>
		/// The content definition associated with button.
		/// </summary>
		[SerializeField]
		[Tooltip("The content definition associated with button.")]
		Content content = null;

		/// <summary>
		/// The image instance which should display the content icon.
		/// </summary>
		[SerializeField]
		[Tooltip("The image instance which should display the content icon.")]
		Image contentIcon = null;

		/// <summary>
		/// The text instance which should display the content name.
		/// </summary>
		[SerializeField]
		[Tooltip("The text instance which should display the content name.")]
		Text contentText = null;

		/// <summary>
		/// Game object which should be enabled if content associated with button is completed.
		/// </summary>
		[SerializeField]
		[Tooltip("Game object which should be enabled if content associated with button is completed.")]
		GameObject completedIndicator = null;

		/// <summary>
		/// Gets the course ID associated with this button.
		/// </summary>
		/// <value>The course ID.</value>
		public int CourseID
		{
			get
			{
				return content.Parent.ParentCourseID;
			}
		}

		/// <summary>
		/// The learning path index
		/// </summary>
		/// <value>The index.</value>
		public int LearningPathIndex
		{
			get
			{
				return content.Parent.Index;
			}
		}

		/// <summary>
		/// Gets the index of the node.
		/// </summary>
		/// <value>The index of the node.</value>
		public int NodeIndex
		{
			get
			{
				return content.NodeIndex;
			}
		}

		/// <summary>
		/// Gets the index of the node in.
		/// </summary>
		/// <value>The index of the node in.</value>
		public int IndexInNode
		{
			get
			{
				return content.IndexInNode;
			}
		}

		/// <summary>
		/// Gets id of the content.
		/// </summary>
		/// <value>The content ID.</value>
		public int ContentID
		{
			get
			{
				return content.ID;
			}
		}

		/// <summary>
		/// Plays the content.
		/// </summary>
		public void PlayContent()
		{
			if (AccountManager.Instance().Information.AccountInformation != null)
			{
				PlayerPrefs.SetInt(LearningPathFavouritesButton.PlayCheckKey, 1);
				PlayerPrefs.Save();
			}
			LearningPathContentInformation.SetRecentlyStartedContent(content);
			ContentPlaybackRequest.IssueContentPlaybackRequest(content, true);
		}

		/// <summary>
		/// Sets the content.
		/// </summary>
		/// <param name="content">Content.</param>
		public void SetContent(Content content)
		{
			this.content = content;

			var iconManager = ContentApplication.IconManager;

			var name = content.TypeName;

			var thumbnail = iconManager.GetDefaultContentIcon(content);
			if (thumbnail == null && content.HasIcon)
			{
				thumbnail = iconManager.GetIconSync(content);

				if (thumbnail == null)
				{
					iconManager.GetIconAsync(content, (resultContent, resultIcon, resultIconIsDefault) => 
					{
						if (this != null)
						{
							UpdateContentIcon(resultIcon, name);
						}
					});
				}
			}

			UpdateContentIcon(thumbnail, name);
		}

		public void UpdateContentIcon(Sprite thumbnail, string name)
		{
			if (this.contentIcon != null)
			{
				this.contentIcon.sprite = thumbnail;
			}

			if (this.contentText != null)
			{
				this.contentText.text = name;
			}
		}

		/// <summary>
		/// Sets the completed status, if the completed indicator has been assigned.
		/// </summary>
		/// <param name="completed">If set to <c>true</c> completed.</param>
		public void SetCompletedStatus(bool completed)
		{
			if (this.completedIndicator == null)
				return;

			if (completed)
			{
				this.completedIndicator.SetActive(true);
			}
			else
			{
				this.completedIndicator.SetActive(false);
			}
		}
	}
}
