using System;
using UnityEngine;
using UnityEngine.EventSystems;
using InputModule;
using LibraryContent.Database;
using Profiles;
using Accounts;
using LibraryProgression;

namespace LearningPath
{
	/// <summary>
	/// Provides a Learning Path Button.
	/// </summary>
	[AddComponentMenu("Learning Path/Button")]
	[RequireComponent(typeof(Pressable))]
	public class LearningPathButton : MonoBehaviour, ILearningPathButton, IPointerEventsSubscriber
	{
		#region Delegates

		public delegate void OnPathButtonStateChange(ButtonState newState);

		#endregion

		#region Exposed To Editor

		/// <summary>
		/// Animator for the button.
		/// </summary>
		[SerializeField]
		[Tooltip("Animator for the button.")]
		Animator animator = null;

		/// <summary>
		/// Course content associated with this button.
		/// </summary>
		[SerializeField]
		[Tooltip("Course content associated with this button.")]
		LibraryContent.Database.Content[] content = null;

		/// <summary>
		/// Course ID for the content associated with this button.
		/// </summary>
		[SerializeField]
		[Tooltip("Course ID for the content associated with button.")]
		int courseID = -1;

		#endregion

		#region Private Data

		/// <summary>
		/// Input module's Pressable component.
		/// </summary>
		Pressable pressable;

		/// <summary>
		/// Current local button state.
		/// </summary>
		ButtonState buttonState = ButtonState.Locked;

		/// <summary>
		/// Current button state on the animator.
		/// </summary>
		ButtonState animatorButtonState = ButtonState.Locked;

		/// <summary>
		/// Visible bounds of this button.
		/// </summary>
		Bounds visibleBounds;

		/// <summary>
		/// ID of the learning path that this button belongs to.
		/// </summary>
		int learningPathIndex = -1;

		/// <summary>
		/// ID of the node that this button belongs to.
		/// </summary>
		int nodeIndex = -1;

		/// <summary>
		/// ID of node in current course.
		/// </summary>
		int nodeIndexInCourse = -1;

		/// <summary>
		/// Handlers called when the button is pressed.
		/// </summary>
		LearningPath.OnPathButtonPressed onPathButtonPressed;

		/// <summary>
		/// Handlers called when the button changes state.
		/// </summary>
		OnPathButtonStateChange onPathButtonStateChange;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the button state.
		/// </summary>
		/// <value>Button state.</value>
		public ButtonState ButtonState
		{
			get
			{
				return this.buttonState;
			}
			set
			{
				this.buttonState = value;
			}
		}

		/// <summary>
		/// Gets or sets the visible bounds of this button instance.
		/// </summary>
		/// <value>Bounds.</value>
		public Bounds VisibleBounds
		{
			get
			{
				return this.visibleBounds;
			}
			set
			{
				this.visibleBounds = value;
			}
		}

		/// <summary>
		/// Gets or sets the course ID for the content associated with this button.
		/// </summary>
		/// <value>Course ID.</value>
		public int CourseID
		{
			get
			{
				return this.courseID;
			}
			set
			{
				this.courseID = value;
			}
		}

		/// <summary>
		/// Gets or sets the content associated with this button.
		/// </summary>
		/// <value>Associated content.</value>
		public LibraryContent.Database.Content[] Content
		{
			get
			{
				return this.content;
			}
			set
			{
				this.content = value;
			}
		}

		/// <summary>
		/// Gets or sets the node index that this button belongs to.
		/// </summary>
		/// <value>Node index.</value>
		public int NodeIndex
		{
			get
			{
				return this.nodeIndex;
			}
			set
			{
				this.nodeIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets the node index in Course that this button belongs to.
		/// </summary>
		/// <value>Node index in course.</value>
		public int NodeIndexInCourse
		{
			get
			{
				return this.nodeIndexInCourse;
			}
			set
			{
				this.nodeIndexInCourse = value;
			}
		}

		/// <summary>
		/// Gets or sets the learning path index that this button belongs to.
		/// </summary>
		/// <value>Learning path index.</value>
		public int LearningPathIndex
		{
			get
			{
				return this.learningPathIndex;
			}
			set
			{
				this.learningPathIndex = value;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Event called when the button is pressed.
		/// </summary>
		public event LearningPath.OnPathButtonPressed OnPressed
		{
			add
			{
				onPathButtonPressed += value;
			}
			remove
			{
				onPathButtonPressed -= value;
			}
		}

		/// <summary>
		/// Event called when the button changes state.
		/// </summary>
		public event OnPathButtonStateChange OnStateChange
		{
			add
			{
				onPathButtonStateChange += value;
			}
			remove
			{
				onPathButtonStateChange -= value;
			}
		}

		#endregion

		#region Public Methods

		public void EncapsulateBoundsFromRenderers()
		{
			// Since button is 3d object and it will include extra children. we should encapsulate visible bounds for all renderer.
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				if (i == 0)
				{
					visibleBounds = renderers[i].bounds;
				}
				else
				{
					var rendererBounds = renderers[i].bounds;
					visibleBounds.Encapsulate(rendererBounds);
				}
			}
		}

		/// <summary>
		/// Handles the pressed event from the button animator.
		/// </summary>
		public void AnimatorPressedEvent()
		{
			if (onPathButtonPressed != null)
			{
				onPathButtonPressed(this);
			}
		}

		#endregion

		#region Monobehaviour

		void Awake()
		{
			EncapsulateBoundsFromRenderers();

			pressable = this.GetComponent<Pressable>();
			if (pressable != null)
			{
				pressable.Subscribe(this);
			}
		}

		void OnEnable()
		{
			this.animatorButtonState = ButtonState.Locked;
		}

		void OnDestroy()
		{
			if (this.pressable != null)
			{
				this.pressable.Unsubscribe(this);
			}
		}

		void Update()
		{
			if (this.animator != null && this.animatorButtonState != this.buttonState)
			{
				switch (this.buttonState)
				{
				case ButtonState.Current:
					this.animator.SetBool("unlocked", true);
					this.animator.SetBool("current", true);
					break;
				case ButtonState.Locked:
					this.animator.SetBool("unlocked", false);
					this.animator.SetBool("current", false);
					break;
				case ButtonState.Unlocked:
					this.animator.SetBool("unlocked", true);
					this.animator.SetBool("current", false);
					break;
				}

				animatorButtonState = buttonState;

				if (onPathButtonStateChange != null)
				{
					onPathButtonStateChange(buttonState);
				}
			}
		}

		#endregion

		#region IPointerEventsSubscriber implementation

		void IPointerEventsSubscriber.OnPointerClick(GameObject objectOnPointer, PointerEventData eventData)
		{
			if (this.buttonState == ButtonState.Locked)
			{
				return;
			}
			LearningPathHelper LearningPathHelper = UnityEngine.Object.FindObjectOfType<LearningPathHelper>();

			this.animator.SetTrigger("clicked");

			string[] contentsComment = GetContentsComment();
			if (contentsComment == null)
			{
				Debug.Log("No Content in learningPath button");
				return;
			}
			if (LearningPathHelper != null && LearningPathHelper.PopupKeyword != null)
			{
				LearningPathHelper.PopupKeyword.ShowPopup(this.transform.position, contentsComment);
			}
		}

		void IPointerEventsSubscriber.OnPointerDown(GameObject objectOnPointer, PointerEventData eventData)
		{
		}

		void IPointerEventsSubscriber.OnPointerEnter(GameObject objectOnPointer, PointerEventData eventData)
		{
		}

		void IPointerEventsSubscriber.OnPointerExit(GameObject objectOnPointer, PointerEventData eventData)
		{
		}

		void IPointerEventsSubscriber.OnPointerUp(GameObject objectOnPointer, PointerEventData eventData)
		{
		}

		#endregion

		#region ILearningPathButton implementation

		public void SetButtonState(ButtonState state)
		{
			this.ButtonState = state;
		}

		public void SetNodeIndex(int index)
		{
			this.nodeIndex = index;
		}

		public void SetNodeIndexInCourse(int index)
		{
			this.nodeIndexInCourse = index;
		}

		public void SetLearningPathIndex(int index)
		{
			this.learningPathIndex = index;
		}

		public void SetCourseID(int courseID)
		{
			this.CourseID = courseID;
		}

		public void SetContent(LibraryContent.Database.Content content)
		{
			this.Content = new LibraryContent.Database.Content[] { content };
		}

		public void SetContent(LibraryContent.Database.Content[] content)
		{
			this.Content = content;
		}

		public Bounds GetVisibleBounds()
		{
			return this.VisibleBounds;
		}

		public bool IsMultipleContent()
		{
			return true;
		}

		public bool IsButtonCompleted(ProfileProgression profileProgression)
		{
			bool completed = false;

			if (profileProgression != null)
			{
				completed = profileProgression.HasCompletedNode(this.courseID, this.learningPathIndex, this.nodeIndex);
			}

			return completed;
		}

		public void SubscribeOnPressed(LearningPath.OnPathButtonPressed onPressed)
		{
			this.OnPressed += onPressed;
		}

		public void UnsubscribeOnPressed(LearningPath.OnPathButtonPressed onPressed)
		{
			this.OnPressed -= onPressed;
		}

		public void UpdateCompletedStatus(ProfileProgression profileProgression)
		{
		}

		public string[] GetContentsComment()
		{
			if (content == null || content.Length == 0)
			{
				Debug.LogWarning("No Content in learningPath button");
				return null;
			}

			// Get each content
			for (int i = 0; i < content.Length; i++)
			{
				LibraryContent.Database.Content learningContent = content[i];

				if (learningContent.Parameters != null)
				{
					for (int j = 0; j < learningContent.Parameters.Length; j++)
					{
						LibraryContent.Database.ContentParameter parameter = learningContent.Parameters[j];

						if (string.Equals(parameter.Name, "comment", StringComparison.OrdinalIgnoreCase))
						{
							object value = parameter.Value;

							if (value is string[])
							{
								return value as string[];
							}
							else if (value is string)
							{
								string[] strs = new string[1];
								strs[0] = value as string;
								return strs;
							}
							else
							{
								break;
							}
						}
					}
				}
			}
			Debug.Log("No comment in learningPath button");
			return null;
		}

		#endregion
	}
}
