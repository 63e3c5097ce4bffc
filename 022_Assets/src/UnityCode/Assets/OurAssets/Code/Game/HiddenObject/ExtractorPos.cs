using System;
using UnityEngine;

namespace Acronym.Extractor
{
	/// <summary>
	/// A corner of an extraction outline, in the image's UI coordinates.
	/// </summary>
	[Serializable]
	public class ExtractorPos
	{
		public Vector2 Pos;

		public ExtractorPos(Vector2 pos)
		{
			Pos = pos;
		}

		public Vector3 MeshPos { get { return new Vector3(Pos.x, Pos.y, 0f); } }

		public static explicit operator ExtractorPos(Vector2 pos)
		{
			return new ExtractorPos(pos);
		}

		public static implicit operator Vector2(ExtractorPos pos)
		{
			return pos.Pos;
		}
	}
}
