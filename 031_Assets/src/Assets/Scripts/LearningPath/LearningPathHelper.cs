using UnityEngine;

namespace LearningPath
{
	/// <summary>
	/// Learning path helper class.
	/// </summary>
	public class LearningPathHelper : MonoBehaviour {

		#region Exposed to editor

		/// <summary>
		/// Content panel that using in this scene
		/// </summary>
		[SerializeField]
		[Tooltip("Content panel that using in this scene")]
		ContentPanel contentsPanel = null;

		/// <summary>
		/// Button effect can see when click learningPath button
		/// </summary>
		[SerializeField]
		[Tooltip("Button effect can see when click learningPath button")]
		ButtonEffect buttonsEffect = null;

		/// <summary>
		/// Purchase popup can see when do not pay
		/// </summary>
		[SerializeField]
		[Tooltip("Purchase popup can see when do not pay")]
		PurchasePopupPanel popupPanel = null;

		/// <summary>
		/// Keyword popup can see when clicked button
		/// </summary>
		[SerializeField]
		[Tooltip("Keyword popup can see when clicked button")]
		ButtonPopup popupKeyword = null;

		/// <summary>
		/// Camera controller.
		/// </summary>
		[SerializeField]
		[Tooltip("Camera controller.")]
		LearningPathCameraController cameraController = null;


		#endregion


		public ContentPanel ContentsPanel
		{
			get
			{
				return contentsPanel;
			}
		}

		public ButtonEffect ButtonsEffect
		{
			get
			{
				return buttonsEffect;
			}
		}

		public PurchasePopupPanel PopupPanel
		{
			get
			{
				return popupPanel;
			}
		}

		public ButtonPopup PopupKeyword
		{
			get
			{
				return popupKeyword;
			}
		}

		public LearningPathCameraController CameraController
		{
			get
			{
				return cameraController;
			}
		}
	}

}
