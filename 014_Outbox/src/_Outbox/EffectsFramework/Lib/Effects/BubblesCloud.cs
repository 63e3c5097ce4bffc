/*
 * Builds and animates a mesh of quads that forms a cloud behind the parent TextMesh, sized by an
 * ellipse that follows the text's bounds. CloudInject must run before the first Update: it reads
 * the particle count and tuning from the BubblesKeeper, creates the mesh, and adds a MeshFilter
 * and BoxCollider. Each frame, CloudTransform grows or shrinks the ellipse, scales each quad by
 * where it sits inside it, and wiggles quads with a triangle wave. It then turns the parent to
 * face the main camera. ParticlesPos and ParticlesScale need at least ParticleCount entries before
 * Update runs.
 */
using UnityEngine;

namespace Effects
{
	public class BubblesCloud : MonoBehaviour
	{
		public Vector3[] ParticlesPos
		{
			set
			{
				particlesPos = value;
			}
			get
			{
				return particlesPos;
			}
		}
		public float[] ParticlesScale
		{
			set
			{
				particlesScale = value;
			}
			get
			{
				return particlesScale;
			}
		}



		public void CloudInject(BubblesKeeper reference)
		{
			bubblesKeeper = reference;
			particles = bubblesKeeper.ParticleCount;
			cloudFilter = gameObject.AddComponent<MeshFilter>();
			Mesh _mesh = new Mesh();
			// Each particle is one quad with four vertices and two triangles, so 10 particles give
			// 40 vertices and 60 triangle indices.
			int _vCount = 4 * particles;
			vertices = new Vector3[_vCount];
			Vector3[] _normals = new Vector3[_vCount];
			Vector2[] _uvs = new Vector2[_vCount];
			int[] _triangles = new int[6 * particles];

			for (int i = 0; i < particles; i++)
			{
				int index0 = i * 4;
				int index1 = i * 6;
				// Corners follow the VertexSet order (0 bottom-left, 1 top-left, 2 top-right, 3
				// bottom-right), so triangles (3,1,2) and (3,0,1) cover the quad.
				_triangles[index1] = 3 + index0;
				_triangles[index1 + 1] = 1 + index0;
				_triangles[index1 + 2] = 2 + index0;
				_triangles[index1 + 3] = 3 + index0;
				_triangles[index1 + 4] = index0;
				_triangles[index1 + 5] = 1 + index0;

				_uvs[index0].x = 0;
				_uvs[index0].y = 0;
				_uvs[index0 + 1].x = 0;
				_uvs[index0 + 1].y = 1;
				_uvs[index0 + 2].x = 1;
				_uvs[index0 + 2].y = 1;
				_uvs[index0 + 3].x = 1;
				_uvs[index0 + 3].y = 0;
			}
			_mesh.name = "__cloud";
			_mesh.vertices = vertices;
			_mesh.uv = _uvs;
			_mesh.triangles = _triangles;
			_mesh.normals = _normals;
			// The zero normals are replaced here, and MarkDynamic suits a mesh whose vertices are
			// rewritten every frame.
			_mesh.RecalculateNormals();
			_mesh.MarkDynamic();
			cloudFilter.mesh = _mesh;
			cloudFilter.mesh.RecalculateBounds();

			// The parent must hold a TextMesh, and its starting characterSize is kept as the base
			// size because EllipsoidRadius shrinks the text later.
			bubbleMesh = transform.parent.GetComponent<TextMesh>();
			textSizeOriginal = bubbleMesh.characterSize;
			textRenderer = bubbleMesh.GetComponent<Renderer>();
			radius = EllipsoidRadius();
			// No radius can equal Vector3.down because every component is clamped to zero or more,
			// so the first CloudTransform always rebuilds the vertices.
			radiusLast = Vector3.down;
			bubbleCollider = gameObject.AddComponent<BoxCollider>();

			wiggleOffsets = new float[_vCount];
			float _cloudWiggleOffset = bubblesKeeper.CloudWiggleOffset;
			for (int i = 0; i < _vCount; i++)
			{
				// Offsets fall in [0, CloudWiggleOffset), which phase-shifts each particle's wave.
				wiggleOffsets[i] = Random.value * _cloudWiggleOffset;
			}
		}
		private void Update()
		{
			CloudTransform();
			CloudScaleVerify();
		}




		/// <summary>
		/// While the text is empty and the radius is nonzero, this counts down about one second and
		/// then collapses the radius to zero.
		/// </summary>
		private void CloudScaleVerify()
		{
			if (bubbleMesh && bubbleMesh.text.Length <= 0 && radius != Vector3.zero)
			{
				if (radiusTimer <= 0)
					radiusTimer = 1f;
				radiusTimer -= Time.deltaTime;
				if (radiusTimer <= 0)
				{
					radius = Vector3.zero;
					radiusTimer = 0;
				}
			}
		}
		private void CloudTransform()
		{
			// EllipsoidRadius is the first operand, so it runs and advances the radius animation
			// every frame, even when the rebuild is skipped.
			if (radiusLast != EllipsoidRadius() || bubblesKeeper.CloudWiggleLength > 0 || bubblesKeeper.CloudSqueeze > 0)
			{
				//Radius update.
				radiusLast = radius;

				//For loop rule of tread.
				float timer = bubblesKeeper.ClockCloud;
				Vector3 _textSize;
				float wiggle;

				for (int i = 0; i < particles; i++)
				{
					#region RangeBounding
					// WaveLinear returns values in [-1, 1], so the wiggle and squeeze stay within
					// their keeper lengths.
					float _wiggle = WaveLinear(timer, wiggleOffsets[i]);
					float _wiggleWavelength = _wiggle * bubblesKeeper.CloudWiggleLength;
					float _squeeze = _wiggle * bubblesKeeper.CloudSqueeze;

					#endregion

					#region ScaleComputing
					float _scaleMin = bubblesKeeper.ParticleScaleMin;
					float _scaleGeneral = bubblesKeeper.ParticleScale;
					// For example, a scale of 0.5 times a general scale of 2 gives 1, which is
					// then raised to ParticleScaleMin if it is smaller.
					float _pScale = Mathf.Max(particlesScale[i] * _scaleGeneral, _scaleMin);
					if (_pScale < bubblesKeeper.ParticleCutoff)
						_pScale = 0;
					int index = i * 4;
					#endregion

					#region RangeComputing
					Vector2 _pPos = new Vector2(particlesPos[i].x, particlesPos[i].y);
					float _pPadding = bubblesKeeper.ParticlePadding * .5f;
					// Positions are spread by ParticlePadding and offset by half of it, so (1,0)
					// with a padding of 0.4 becomes (0.6,0.2).
					_pPos = _pPos * bubblesKeeper.ParticlePadding + new Vector2(_pPadding, _pPadding);

					float _pRange = EllipsoidRange(_pPos, radius);
					// A range of 0 (the centre) doubles the scale, 1 (the ellipse edge) keeps it,
					// and 2 or more gives zero, so a scale of 1 at a range of 0.5 becomes 1.5.
					float _pRangeClamp = _pScale * Mathf.Max(((1 - _pRange) + 1), 0);
					_pScale = _pRangeClamp < bubblesKeeper.ParticleCutoff ? 0 : _pRangeClamp + _squeeze;
					#endregion

					#region VertexSet
					vertices[index].x = -0.5f * _pScale + _pPos.x;
					vertices[index].y = -0.5f * _pScale + _pPos.y + _wiggleWavelength;
					vertices[index + 1].x = -0.5f * _pScale + _pPos.x;
					vertices[index + 1].y = 0.5f * _pScale + _pPos.y + _wiggleWavelength;
					vertices[index + 2].x = 0.5f * _pScale + _pPos.x;
					vertices[index + 2].y = 0.5f * _pScale + _pPos.y + _wiggleWavelength;
					vertices[index + 3].x = 0.5f * _pScale + _pPos.x;
					vertices[index + 3].y = -0.5f * _pScale + _pPos.y + _wiggleWavelength;
					#endregion
				}
				cloudFilter.mesh.vertices = vertices;

				// The collider spans the ellipse's full width and height plus padding, with a
				// fixed depth of 0.25.
				_textSize = new Vector3(
					radius.x * 2f +
					bubblesKeeper.ColliderPadding,
					radius.y * 2f +
					bubblesKeeper.ColliderPadding,
					.25f);

				bubbleCollider.size = _textSize;
				// The parent bobs vertically using the first particle's wave.
				wiggle = WaveLinear(timer, wiggleOffsets[0]) * bubblesKeeper.CloudWiggleLength;
				transform.parent.transform.localPosition = new Vector3(0, wiggle, 0);

			}

			Transform _src = Camera.main.transform;
			Transform _dst = transform.parent.transform;
			// The parent faces the same way as the camera, so the cloud stays flat to the view.
			_dst.LookAt(_dst.position + _src.rotation * Vector3.forward, _src.rotation * Vector3.up);

			Color _colorText = bubbleMesh.color;
			if (colorTextlast != _colorText)
			{
				colorTextlast = _colorText;
				textRenderer.material.SetColor("_Color", _colorText);
			}
			
		}

		/// <summary>
		/// Text bounds are measured at the original character size, and the current size is
		/// restored afterwards. This keeps this method's own shrinking from feeding back into the
		/// measurement.
		/// </summary>
		private Vector3 EllipsoidRadius()
		{
			float precision = bubblesKeeper.BoundPrecision;
			bool seX = false, seY = false;
			Vector3 padding = new Vector3(bubblesKeeper.EllipsePadding, bubblesKeeper.EllipsePadding, 0.2f);
			float _textSize = bubbleMesh.characterSize;
			bubbleMesh.characterSize = textSizeOriginal;
			Vector3 _textExtends = textRenderer.bounds.extents;
			float _extendsMax = Mathf.Max(_textExtends.x, _textExtends.z);
			_textExtends.x = _extendsMax;
			Vector3 _rawExtends = _textExtends + padding;
			Vector3 _paddingExtends = (Vector3.zero + padding);
			Vector3 _sizingExtends = Vector3.Max(_paddingExtends, _rawExtends);
			bubbleMesh.characterSize = _textSize;
			// Extents are scaled by CloudScaleMin plus the text's x extent, capped at 1, so short
			// text gives a smaller cloud.
			float _scaleMin = Mathf.Min(bubblesKeeper.CloudScaleMin + _textExtends.x, 1f);
			_sizingExtends = Vector3.Max(_sizingExtends * _scaleMin, Vector3.zero);

			// An axis retargets only when the target leaves the range from radius minus precision
			// up to radius plus precision. With a radius of 1.0 and a precision of 0.05, a target
			// of 1.03 leaves that axis still.
			if (_sizingExtends.x < radius.x - precision | _sizingExtends.x >= radius.x + precision)
			{
				seX = true;
				radiusBuffer.x = _sizingExtends.x;
			}
			else
				_sizingExtends.x = radiusBuffer.x;
			if (_sizingExtends.y < radius.y - precision | _sizingExtends.y >= radius.y + precision)
			{
				seY = true;
				radiusBuffer.y = _sizingExtends.y;
			}
			else
				_sizingExtends.y = radiusBuffer.y;

			if (seX | seY)
			{
				float deltaTime = Time.deltaTime;
				float _animationSpeed = bubblesKeeper.BoundAnimationSpeed;
				Vector3 _directions = new Vector3(Mathf.Sign(_sizingExtends.x - radius.x), Mathf.Sign(_sizingExtends.y - radius.y), Mathf.Sign(_sizingExtends.z - radius.z));
				Vector3 _animationSpeeds = new Vector3(_directions.x * _animationSpeed * deltaTime, _directions.y * _animationSpeed * deltaTime, _directions.z * _animationSpeed * deltaTime);

				if (seX)
				{
					// The radius moves toward the target by BoundAnimationSpeed per second and is
					// clamped so that it never passes the target.
					if (_directions.x > 0)
						radius.x = _animationSpeeds.x + radius.x < _sizingExtends.x ? radius.x + _animationSpeeds.x : _sizingExtends.x;
					else
						radius.x = _animationSpeeds.x + radius.x >= _sizingExtends.x ? radius.x + _animationSpeeds.x : _sizingExtends.x;
				}
				if (seY)
				{
					if (_directions.y > 0)
						radius.y = _animationSpeeds.y + radius.y < _sizingExtends.y ? radius.y + _animationSpeeds.y : _sizingExtends.y;
					else
						radius.y = _animationSpeeds.y + radius.y >= _sizingExtends.y ? radius.y + _animationSpeeds.y : _sizingExtends.y;
				}

				// The text shrinks by how far the radius lags behind the x target. A target of 1.3
				// with a radius of 1.0 gives 0.7 times the original size.
				float _scalingClamp = 1 - Mathf.Clamp01(_sizingExtends.x - radius.x);
				bubbleMesh.characterSize = _scalingClamp * textSizeOriginal;
			}
			return radius;
		}
		/// <summary>
		/// Sums each squared coordinate divided by the radius, giving 1 on the ellipse and less
		/// inside; a zero radius axis adds nothing. For example, (0.5,0) with a radius of (1,1)
		/// gives 0.25.
		/// </summary>
		private float EllipsoidRange(Vector3 pos, Vector3 ellipseRadius)
		{
			float _posX = ellipseRadius.x != 0 ? Mathf.Pow(pos.x / ellipseRadius.x, 2) : 0;
			float _posY = ellipseRadius.y != 0 ? Mathf.Pow(pos.y / ellipseRadius.y, 2) : 0;
			float _posZ = ellipseRadius.z != 0 ? Mathf.Pow(pos.z / ellipseRadius.z, 2) : 0;

			float _return = _posX + _posY + _posZ;

			return _return;
		}
		/// <summary>
		/// Triangle wave with a period of 1: for t = timer plus offset wrapped to [0,1), it gives 1
		/// at 0, falls to -1 at 0.5, and rises back toward 1.
		/// </summary>
		private float WaveLinear(float timer, float offset)
		{
			timer = Mathf.Repeat(timer + offset, 1);
			float _sgn = Mathf.Sign(timer * 2 - 1) * 4;
			float _return = _sgn * timer - _sgn * .5f - 1;
			return _return;
		}


		private Vector3[] particlesPos;
		private float[] particlesScale;
		private MeshFilter cloudFilter;
		/// <summary>
		/// This array is shared between the mesh setup and the per-frame rebuild, and is pushed
		/// back to the mesh after each rebuild.
		/// </summary>
		private Vector3[] vertices;
		private float[] wiggleOffsets;
		private int particles;
		private BubblesKeeper bubblesKeeper;
		private Vector3 radius;
		private Vector3 radiusLast;
		/// <summary>
		/// Holds the last accepted target on each axis for use when the target change stays within
		/// the precision range.
		/// </summary>
		private Vector3 radiusBuffer;
		private Renderer textRenderer;
		private TextMesh bubbleMesh;
		private float textSizeOriginal;
		private BoxCollider bubbleCollider;
		private Color colorTextlast;

		private float radiusTimer = 0;
	}

}
