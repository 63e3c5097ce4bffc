/*
 * Moves a favourite-menu character between two anchor transforms and opens its category page when
 * clicked. A caller first calls StartInterpolating to record the current position. It then drives
 * InterpolateWithMenu with t from 0 to 1, so the blend starts from wherever the character was when
 * the transition began.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ApplicationUI
{
	public class FavouriteMenuCharacter : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
	{
		public void EnableInteraction(bool enabled)
		{
			this.collider.enabled = enabled;
		}

		public void StartInterpolating()
		{
			this.interpolateStartPosition = base.transform.position;
		}

		public void InterpolateWithMenu(bool toMenu, float t)
		{
			if (toMenu)
			{
				base.transform.position = Vector3.Lerp(this.interpolateStartPosition, this.nextPosition.position, t);
				return;
			}
			base.transform.position = Vector3.Lerp(this.interpolateStartPosition, this.basePosition.position, t);
		}

		/// <summary>
		/// Clicks arrive through the EventSystem and need a raycaster that can hit this collider,
		/// which EnableInteraction switches on and off.
		/// </summary>
		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			Debug.Log("OnPointerClick", this);
			this.favouriteMenu.SetCategoryPage(this.pageIndex);
		}

		[Tooltip("The parent favourite menu.")]
		[SerializeField]
		private FavouriteMenu favouriteMenu;

		[Tooltip("The pressable collider.")]
		[SerializeField]
		private Collider collider;

		[Tooltip("The page index this character belongs to, starting at 1.")]
		[SerializeField]
		private int pageIndex;

		[Tooltip("The base position for this character.")]
		[SerializeField]
		private Transform basePosition;

		[Tooltip("The next position for this character after navigating into the menu.")]
		[SerializeField]
		private Transform nextPosition;

		private Vector3 interpolateStartPosition = Vector3.zero;
	}
}
