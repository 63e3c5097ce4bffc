/*
 * Draws a mesh with a material through the CanvasRenderer on its own GameObject. It exposes the
 * sibling Canvas's pixel-perfect and sorting settings as properties. Each setter compares against
 * the current value and only writes on a change. Mesh and Material forward to the CanvasRenderer,
 * while the other properties read and write the Canvas directly. Both components are fetched
 * lazily and cached, and hidden in the inspector so this component is the one edited.
 * HardCoreSortingLayer wraps a layer name with implicit conversions to and from string.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace HardCore.Unity
{
	[RequireComponent(typeof(Canvas), typeof(CanvasRenderer))]
	[ExecuteInEditMode()]
	public class HardCoreCanvasMeshRenderer : MonoBehaviour
	{
		public enum AttributeOverride
		{
			Inherit = 0,
			Off,
			On
		}
		
		/// <summary>
		/// The mesh is serialized so it survives saving, but it is only sent to the CanvasRenderer
		/// when assigned through the Mesh property.
		/// </summary>
		[SerializeField(), HideInInspector]
		private Mesh mesh;
		[SerializeField(), HideInInspector]
		private Material material;
		
		public Mesh Mesh
		{
			get { return this.mesh; }
			set
			{
				if ( value != this.mesh )
				{
					this.mesh = value;
					this.CanvasRenderer.SetMesh( this.mesh );
				}
			}
		}
		public Material Material
		{
			get { return this.material; }
			set
			{
				if ( value != this.Material )
				{
					this.material = value;
					this.CanvasRenderer.SetMaterial( this.material, null );
				}
			}
		}
		public Texture Texture
		{
			get { return (this.Material != null) ? this.Material.mainTexture : null; }
			// Writes into the material's mainTexture, so every user of that material sees the
			// change; nothing happens when there is no material.
			set
			{
				if ( value != this.Texture && this.Material != null )
				{
					this.Material.mainTexture = value;
				}
			}
		}
		
		public AttributeOverride PixelPerfect
		{
			get
			{
				if ( this.Canvas.overridePixelPerfect )
					return ( this.Canvas.pixelPerfect ) ? AttributeOverride.On : AttributeOverride.Off;
				return AttributeOverride.Inherit;
			}
			set
			{
				if ( value != this.PixelPerfect )
				{
					if ( value == AttributeOverride.Inherit )
						this.Canvas.overridePixelPerfect = false;
					else
					{
						this.Canvas.overridePixelPerfect = true;
						this.Canvas.pixelPerfect = ( value == AttributeOverride.On );
					}
				}
			}
		}
		public bool OverrideSorting
		{
			get { return this.Canvas.overrideSorting; }
			set
			{
				if ( value != this.OverrideSorting )
				{
					this.Canvas.overrideSorting = value;
				}
			}
		}
		public string SortingLayerName
		{
			get { return this.Canvas.sortingLayerName; }
			set
			{
				if ( value != this.SortingLayerName )
				{
					this.Canvas.sortingLayerName = value;
				}
			}
		}
		public int OrderInLayer
		{
			get { return this.Canvas.sortingOrder; }
			set
			{
				if ( value != this.OrderInLayer )
				{
					this.Canvas.sortingOrder = value;
				}
			}
		}
		
		private Canvas __canvas;
		protected Canvas Canvas
		{
			get
			{
				// Unity's null comparison also treats a destroyed component as null, so the cache
				// refetches it in that case.
				if ( this.__canvas == null )
					this.__canvas = this.GetComponent<Canvas>();
				return this.__canvas;
			}
		}
		private CanvasRenderer __canvasRenderer;
		protected CanvasRenderer CanvasRenderer
		{
			get
			{
				if ( this.__canvasRenderer == null )
					this.__canvasRenderer = this.GetComponent<CanvasRenderer>();
				return this.__canvasRenderer;
			}
		}
		
		private void Awake()
		{
			this.Canvas.hideFlags = HideFlags.HideInInspector;
			this.CanvasRenderer.hideFlags = HideFlags.HideInInspector;
		}
	  }

	[Serializable]
	public class HardCoreSortingLayer
	{
		public string Name;

		public HardCoreSortingLayer( string layerName )
		{
			this.Name = layerName;
		}

		public static implicit operator HardCoreSortingLayer( string layerName )
		{
			return new HardCoreSortingLayer( layerName );
		}

		public static implicit operator string( HardCoreSortingLayer layer )
		{
			return layer.Name;
		}
	}
}
