/*
 * Defines PartInformation, a record of an item's name, the body slots it fits and the GameObjects
 * forming its mesh, and PropObject, a MonoBehaviour on a placed prop. A PropObject is prepared
 * from a template through Initialize, which takes the template's Item and count and then positions
 * itself. After that, its condition checks delegate to the Item, and DestroyIfNotInCondition has
 * the parent PlacementManager remove it once it leaves its area or stops matching the weather.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace CurlysWeather.Parts {
public class PartInformation {
	public enum PartType
	{
		HEAD,
		BODY,
		HAND,
		LEG,
		FOOT
	}
	
	/// <summary>
	/// Starts the mesh list with the part's own GameObject, so a new PartInformation holds at least
	/// one mesh object.
	/// </summary>
	public PartInformation(PartObject itemInfo)
	{
		itemName = itemInfo.gameObject.name;
		fitPositons = itemInfo.FitPositions;
		meshObjects.Add(itemInfo.gameObject);
	}
	
	public string ItemName
	{
		set { itemName = value; }
		get { return itemName; }
	}
	
	public PartType[] FitPositons
	{
		set
		{
			fitPositons = new PartType[value.Length];
			fitPositons = value;
		}
		get { return fitPositons; }
	}
	
	/// <summary>
	/// Setting appends each element to the existing list rather than replacing it, and a null array
	/// is ignored. Getting returns a new array, so edits to that array do not reach the list.
	/// </summary>
	public GameObject[] MeshObjects
	{
		set
		{
			if(value == null)
			{
				return;
			}

			for (int i = 0; i < value.Length; i++)
			{
				meshObjects.Add(value[i]);
			}
		}
		get { return meshObjects.ToArray(); }
	}
	
	/// <summary>
	/// Write-only, and appends one object per assignment.
	/// </summary>
	public GameObject MeshObject
	{
		set
		{
			meshObjects.Add(value);
		}
	}
	
	public void CleanMeshList()
	{
		if (meshObjects != null)
		{
			meshObjects.Clear();
		}
	}
	
	/// <summary>
	/// Returns true as soon as any entry of fitPositons equals any entry of areas. For example,
	/// fitPositons {HEAD, HAND} and areas {LEG, HAND} match at HAND. A null or empty array on
	/// either side gives false.
	/// </summary>
	public bool IsOverlapArea(PartType[] areas)
	{
		if (fitPositons == null || fitPositons.Length == 0 || areas == null || areas.Length == 0)
		{
			return false;
		}

		for (int i = 0; i < fitPositons.Length; i++)
		{
			for (int area = 0; area < areas.Length; area++)
			{
				if (fitPositons[i] == areas[area])
				{
					return true;
				}
			}
		}

		return false;
	}
	
	private PartType[] fitPositons;
	private string itemName = string.Empty;
	private List<GameObject> meshObjects = new List<GameObject>();
	}
}
namespace CurlysWeather.Parts
{
	/// <summary>
	/// Unity adds an ItemSpecifyPosition alongside this component, so the GetComponent call in
	/// Awake finds one.
	/// </summary>
	[RequireComponent(typeof(ItemSpecifyPosition))]
    public class PropObject : MonoBehaviour
    {
        //The Id
        [SerializeField]
        private string id = string.Empty;

        //The area where the item can be placed
        [SerializeField]
        private PropArea area;

        [SerializeField]
        private string animationName = string.Empty;

        [SerializeField]
        private int visibleCount = 1;

        /// <summary>
        /// Not serialized; it is set through CountInSameObject or copied from the template in
        /// Initialize.
        /// </summary>
        private int countInSameObject = 0;

        /// <summary>
        /// Passed to the IDestroyable child's Destroy when one exists.
        /// </summary>
        [SerializeField]
        private float waitTimeBeforeDestroy = 1f;

        /// <summary>
        /// Null until Initialize or the Item setter assigns it, and every condition check reads
        /// through it.
        /// </summary>
        private Item item;

        private ItemSpecifyPosition itemSpecifyPosition;

        private IDestroyable behaviourOfItem;

        private SpriteRenderer spriteRenderer;

        /// <summary>
        /// Makes the child sprite fully opaque through its property block and looks up the optional
        /// IDestroyable child, which may stay null.
        /// </summary>
        private void Awake()
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            SpriteFader.SetAlphaToPropertyBlock(spriteRenderer, 1f);

            itemSpecifyPosition = GetComponent<ItemSpecifyPosition>();

            behaviourOfItem = GetComponentInChildren<IDestroyable>();
        }

        /// <summary>
        /// Inside the fade callback, Destroy(gameObject) resolves to UnityEngine.Object.Destroy and
        /// not to this method, because it passes an argument.
        /// </summary>
        public void Destroy()
        {
            if (behaviourOfItem != null)
            {
                behaviourOfItem.Destroy(waitTimeBeforeDestroy);
            }

            // Gradually fade out the renderer and destroy the gameobject
            SpriteFader.FadeOut(spriteRenderer, 1f, 0f, 0f, () => Destroy(gameObject));
        }
        public bool IsMatchWithWeatherCondition(int currentValue)
        {
            return item.Condition.IsMatchWithWeatherConditions(currentValue);
        }

        public bool IsMatchWithTemperatureCondition(int currentValue)
        {
            return item.Condition.IsMatchWithTemperatureCondition(currentValue);
        }

        public bool IsMatchWithWindLevelCondition(int currentValue)
        {
            return item.Condition.IsMatchWithWindLevelCondition(currentValue);
        }
        /// <summary>
        /// Takes the count and Item from the template, then places this prop through
        /// ItemSpecifyPosition with false.
        /// </summary>
        public void Initialize(PropObject propObject)
        {
            countInSameObject = propObject.CountInSameObject;

            item = propObject.item;

            itemSpecifyPosition.SpecifyPosition(false);
        }

        public void DestroyIfNotInCondition()
        {
            // Keeps the prop only when both checks hold. The weather check is skipped when the
            // prop is already outside its area.
            if (IsInsideOfArea() && IsMatchWithCurrentWeather())
            {
                return;
            }

            // Needs a PlacementManager on this object or a parent; with none, the call throws
            // NullReferenceException.
            GetComponentInParent<PlacementManager>().DestroyPropObject(this);
        }

        public bool IsInsideOfArea()
        {
            return itemSpecifyPosition.IsInsideOfArea();
        }

        public bool IsMatchWithCurrentWeather()
        {
            return item.IsCondtionMatchWithCurrentWeather();
        }

        public bool IsSame(PropObject prop)
        {
            // True only for this very component at an equal position; Vector3 == compares within a
            // small tolerance.
            return this == prop && transform.position == prop.transform.position;
        }

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public PropArea Area
        {
            get { return area; }
            set { area = value; }
        }

        public string AnimationName
        {
            get { return animationName; }
        }

        public int VisibleCount
        {
            get { return visibleCount; }
        }

        public int CountInSameObject
        {
            get { return countInSameObject; }
            set { countInSameObject = value; }
        }

        public Item Item
        {
            get { return item; }
            set { item = value; }
        }
    }
}
