/*
 * Lets a closed polygon be marked out over a UI image and turned into a textured mesh showing just
 * that region. Corners hold the polygon in local UI units. Nodes and Segments wrap each corner and
 * each edge as editable handles whose menu actions call InsertOnSegment and DeleteCorner.
 * GenerateMesh triangulates the corners, maps them to UVs across the image rect, and gives the
 * mesh and a new material to a child canvas renderer, creating that child if needed. In play mode
 * Start rebuilds the mesh once the image texture is loaded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HardCore.Unity;

namespace Acronym.Extractor
{
	[ExecuteInEditMode, AddComponentMenu("Acronym/Extractor Gon")]
	public class ExtractorGon : MonoBehaviour
	{
		/// <summary>
		/// Shader for the generated material; when null, GenerateMesh falls back to
		/// Unlit/Transparent.
		/// </summary>
		[SerializeField, HideInInspector]
		public Shader Shader = null;
		[SerializeField, HideInInspector]
		public bool OverrideSorting = false;
		/// <summary>
		/// Distance the canvas child is moved along negative local Z by GenerateMesh.
		/// </summary>
		[SerializeField, HideInInspector]
		public float TowardsCameraZ = 0f;
		/// <summary>
		/// Mesh child from an older setup; in edit mode GenerateMesh destroys its GameObject and
		/// clears this field.
		/// </summary>
		[SerializeField, HideInInspector]
		public MeshFilter Mesh = null;
		[SerializeField, HideInInspector]
		public HardCoreCanvasMeshRenderer CanvasMesh = null;
		[SerializeField, HideInInspector]
		public HardCoreSortingLayer SortingLayer = "Default";
		[SerializeField, HideInInspector]
		public int OrderInLayer = 1;

		/// <summary>
		/// Polygon vertices in loop order; the last corner joins back to the first.
		/// </summary>
		public List<ExtractorPos> Corners = new List<ExtractorPos>();

		public IEnumerable<ExtractorNode> Nodes
		{
			get
			{
				foreach (var corner in Corners)
					yield return new ExtractorNode(this, corner);
			}
		}

		public IEnumerable<ExtractorSegment> Segments
		{
			get
			{
				// Starting from the last corner makes the first segment the closing edge, from
				// last to first; with no corners nothing is yielded.
				var prev = Corners.LastOrDefault();
				foreach (var corner in Corners)
				{
					yield return new ExtractorSegment(this, prev, corner);
					prev = corner;
				}
			}
		}

		public IEnumerable<ExtractorItem> Items
		{
			get
			{
				// Union uses default equality, and neither wrapper overrides Equals, so every node
				// and segment instance is kept.
				return Nodes.OfType<ExtractorItem>().Union(Segments.OfType<ExtractorItem>());
			}
		}

		/// <summary>
		/// Starts from a zero-size rect at the first corner and widens its edges for later ones:
		/// corners (0,0), (10,5), (-2,3) give x from -2 to 10 and y from 0 to 5. With no corners
		/// the default empty Rect is returned.
		/// </summary>
		public Rect CalculateUIBounds()
		{
			var bounds = new Rect();
			var assigned = false;
			Corners.ForEach(c =>
			{
				if (assigned == false)
				{
					assigned = true;
					bounds = new Rect(c.Pos, Vector2.zero);
				}
				else
				{
					if (c.Pos.x < bounds.xMin) bounds.xMin = c.Pos.x;
					else if (c.Pos.x > bounds.xMax) bounds.xMax = c.Pos.x;

					if (c.Pos.y < bounds.yMin) bounds.yMin = c.Pos.y;
					else if (c.Pos.y > bounds.yMax) bounds.yMax = c.Pos.y;
				}
			});
			return bounds;
		}

		/// <summary>
		/// Scales the UI offset by the lossy scale and adds the position, ignoring rotation: with
		/// scale 2, (3,4) maps to position plus (6,8,0). GetUIPos reverses this and drops Z.
		/// </summary>
		public Vector3 GetWorldPos(Vector2 uiPos)
		{
			return transform.position + new Vector3(transform.lossyScale.x * uiPos.x, transform.lossyScale.y * uiPos.y, 0f);
		}

		/// <summary>
		/// Normalises pos against the given rect: with xMin -50 and width 100, x 0 gives u 0.5.
		/// </summary>
		public Vector2 GetUV(RectTransform transform, Vector2 pos)
		{
			return new Vector2((pos.x - transform.rect.xMin) / transform.rect.width, (pos.y - transform.rect.yMin) / transform.rect.height);
		}

		public Vector2 GetUIPos(Vector3 worldPos)
		{
			var uiPos = worldPos - transform.position;
			return new Vector2(uiPos.x / transform.lossyScale.x, uiPos.y / transform.lossyScale.y);
		}

		/// <summary>
		/// Inserting after Start puts the new corner, at the segment midpoint, between Start and
		/// End; for the closing segment Start is the last corner, so the new one is appended.
		/// </summary>
		public void InsertOnSegment(ExtractorSegment segment)
		{
			var idx = Corners.IndexOf(segment.Start);
			Corners.Insert(idx + 1, new ExtractorPos(segment.OffsetPos));
		}

		public void DeleteCorner(ExtractorPos corner)
		{
			Corners.Remove(corner);
		}

		/// <summary>
		/// Rebuilds only when a renderer child already exists, so nothing is created before the
		/// first GenerateMesh.
		/// </summary>
		public void RefreshMesh()
		{
			if (CanvasMesh != null || Mesh != null) GenerateMesh();
		}

		/// <summary>
		/// Needs a MaskableGraphic on this GameObject, because the image supplies both the UV rect
		/// and the texture.
		/// </summary>
		[ContextMenu("Generate Mesh")]
		public void GenerateMesh()
		{
			// Destroy old mesh child
			if (Application.isPlaying == false && Mesh != null)
			{
				Debug.LogWarningFormat("'{0}': Destroying old-style {1} GameObject!", name, Mesh.GetType().Name);
				DestroyImmediate(Mesh.gameObject);
				Mesh = null;
			}

			if (CanvasMesh == null)
			{
				// The child is parented without keeping its world position and takes this object's
				// layer and tag.
				var childGo = new GameObject(string.Format("Extraction Canvas ({0})", name), new Type[] { typeof(RectTransform), typeof(HardCoreCanvasMeshRenderer) });
				childGo.transform.SetParent(transform, false);
				childGo.layer = gameObject.layer;
				childGo.tag = gameObject.tag;
				CanvasMesh = childGo.GetComponent<HardCoreCanvasMeshRenderer>();
			}

			var image = Image;
			var vertices = Corners.Select(c => c.MeshPos).ToArray();
			var uvs = Corners.Select(c => GetUV(image.rectTransform, c.MeshPos)).ToArray();
			// Triangle indices come from the corners' 2D positions only; the Z of each MeshPos
			// stays in the vertices.
			var indices = HardCoreTriangulator.Triangulate(vertices.Select(v3 => (Vector2)v3).ToList());
			var mesh = new Mesh();
			mesh.name = name;
			mesh.vertices = vertices;
			mesh.uv = uvs;
			mesh.triangles = indices;
			var material = new Material(Shader != null ? Shader : Shader.Find("Unlit/Transparent"));
			material.mainTexture = image.mainTexture;

			CanvasMesh.transform.localPosition = Vector3.back * TowardsCameraZ;
			CanvasMesh.OverrideSorting = OverrideSorting;
			CanvasMesh.SortingLayerName = SortingLayer;
			CanvasMesh.OrderInLayer = OrderInLayer;
			// Destroy is not allowed outside play mode, so edit mode uses DestroyImmediate to free
			// the previous mesh before it is replaced.
			if (CanvasMesh.Mesh != null)
			{
				if (Application.isPlaying) Destroy(CanvasMesh.Mesh);
				else                       DestroyImmediate(CanvasMesh.Mesh);
			}
			CanvasMesh.Mesh = mesh;
			CanvasMesh.Material = material;
		}

		void Reset()
		{
			// Sets the default shader and, if an image is present, adds four corners at its rect:
			// bottom-left, top-left, top-right, bottom-right.
			Shader = Shader.Find("Unlit/Transparent");
			if (Image != null)
			{
				var rect = Image.rectTransform.rect;
				Corners.Add((ExtractorPos)new Vector2(rect.xMin, rect.yMin));
				Corners.Add((ExtractorPos)new Vector2(rect.xMin, rect.yMax));
				Corners.Add((ExtractorPos)new Vector2(rect.xMax, rect.yMax));
				Corners.Add((ExtractorPos)new Vector2(rect.xMax, rect.yMin));
			}
		}

		void Awake()
		{
		}

		void Start()
		{
			// In edit mode the mesh is rebuilt only by explicit calls such as the Generate Mesh
			// context menu.
			if (Application.isPlaying) StartCoroutine(RegenerateMeshWhenImageReady());
		}

		/// <summary>
		/// Draws the closed outline in blue, then restores the previous Gizmos colour.
		/// </summary>
		void OnDrawGizmosSelected()
		{
			var colourWas = Gizmos.color;
			Gizmos.color = Color.blue;
			foreach (var segment in Segments)
				Gizmos.DrawLine(segment.WorldStart, segment.WorldEnd);
			Gizmos.color = colourWas;
		}

		MaskableGraphic Image
		{
			get
			{
				return GetComponent<MaskableGraphic>();
			}
		}

		/// <summary>
		/// A texture whose width and height are both at most this many pixels is treated as not yet
		/// ready.
		/// </summary>
		static int InvalidImageSize = 4;

		System.Collections.IEnumerator RegenerateMeshWhenImageReady()
		{
			// As we start as part of, and during, the prefab loading I have
			// found more reliable results by waiting for the texture to be
			// available rather than the initiation of the load, and
			// attempting to create the mesh immediately and using a coroutine
			while (Image.mainTexture == null || (Image.mainTexture.width <= InvalidImageSize && Image.mainTexture.height <= InvalidImageSize)) yield return new WaitForEndOfFrame();

			GenerateMesh();
		}
	}

	/// <summary>
	/// Label and action pair offered by a node or segment handle.
	/// </summary>
	public class ExtractorMenuItem
	{
		public readonly string Text;
		public readonly Action Func;

		public ExtractorMenuItem(string text, Action func)
		{
			Text = text;
			Func = func;
		}
	}

	/// <summary>
	/// Editable handle tied to one extractor; OffsetPos is its position in that extractor's UI
	/// units.
	/// </summary>
	public abstract class ExtractorItem
	{
		readonly ExtractorGon extractor;

		public ExtractorGon Extractor { get { return extractor; } }
		public abstract UnityEngine.Vector2 OffsetPos { get; }
		public abstract IEnumerable<ExtractorMenuItem> MenuItems { get; }

		protected ExtractorItem(ExtractorGon extractor)
		{
			this.extractor = extractor;
		}
	}

	public class ExtractorNode : ExtractorItem
	{
		readonly ExtractorPos target;

		public ExtractorNode(ExtractorGon extractor, ExtractorPos target) : base(extractor)
		{
			this.target = target;
		}

		public override Vector2 OffsetPos { get { return target.Pos; } }

		public override IEnumerable<ExtractorMenuItem> MenuItems
		{
			get
			{
				// Delete is offered only when there are more than three corners, so at least three
				// remain for triangulation.
				if (Extractor.Corners.Count > 3) yield return new ExtractorMenuItem("Delete Node", Delete);
			}
		}

		public void Delete()
		{
			Extractor.DeleteCorner(target);
		}
	}

	public class ExtractorSegment : ExtractorItem
	{
		readonly ExtractorPos start;
		readonly ExtractorPos end;

		public ExtractorSegment(ExtractorGon extractor, ExtractorPos start, ExtractorPos end) : base(extractor)
		{
			this.start = start;
			this.end = end;
		}

		public ExtractorPos Start { get { return start; } }
		public ExtractorPos End { get { return end; } }
		public Vector3 WorldPos { get { return (WorldStart + WorldEnd) / 2f; } }
		public Vector3 WorldStart { get { return Extractor.GetWorldPos(start); } }
		public Vector3 WorldEnd { get { return Extractor.GetWorldPos(end); } }
		/// <summary>
		/// Midpoint of the edge, where an inserted corner goes: (0,0) and (10,4) give (5,2).
		/// </summary>
		public override Vector2 OffsetPos { get { return (start.Pos + end.Pos) / 2f; } }

		public override IEnumerable<ExtractorMenuItem> MenuItems
		{
			get
			{
				yield return new ExtractorMenuItem("Insert Node", InsertNode);
			}
		}

		void InsertNode()
		{
			Extractor.InsertOnSegment(this);
		}
	}
}
