/*
 * Splits a polygon outline into triangle indices by ear clipping: Triangulate orders the corners
 * counterclockwise by the signed shoelace area from Area, then repeatedly cuts off consecutive
 * corner triples that IsEar accepts, dropping each middle corner.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HardCore.Unity
{
	/// <summary>
	/// Splits a simple polygon (corners in order, either winding) into triangles by ear clipping.
	/// </summary>
	public static class HardCoreTriangulator
	{
		/// <summary>
		/// Returns three indices per triangle, and count − 2 triangles for a simple polygon.
		/// Example: the square (0,0),(1,0),(1,1),(0,1) has area 1 and yields 3,0,1 then 1,2,3.
		/// </summary>
		public static int[] Triangulate( List<Vector2> points )
		{
			var indices = new List<int>();
			int count = points.Count;
			if ( count < 3 )
				return indices.ToArray();

			var remaining = new List<int>();
			bool counterClockwise = Area( points ) > 0f;
			for ( int i = 0; i < count; i++ )
				remaining.Add( counterClockwise ? i : count - 1 - i );

			// Two full passes without finding an ear end the loop, and the triangles found so far
			// are returned; each cut resets the guard.
			int guard = 2 * count;
			for ( int v = count - 1; remaining.Count > 2 && guard-- > 0; )
			{
				int u = v % remaining.Count;
				v = ( u + 1 ) % remaining.Count;
				int w = ( v + 1 ) % remaining.Count;

				if ( IsEar( points, remaining, u, v, w ) )
				{
					indices.Add( remaining[u] );
					indices.Add( remaining[v] );
					indices.Add( remaining[w] );
					remaining.RemoveAt( v );
					guard = 2 * remaining.Count;
				}
			}

			return indices.ToArray();
		}

		static float Area( List<Vector2> points )
		{
			float area = 0f;
			for ( int p = points.Count - 1, q = 0; q < points.Count; p = q++ )
				area += points[p].x * points[q].y - points[q].x * points[p].y;
			return area * 0.5f;
		}

		static bool IsEar( List<Vector2> points, List<int> remaining, int u, int v, int w )
		{
			Vector2 a = points[remaining[u]], b = points[remaining[v]], c = points[remaining[w]];
			// A cross product at or below Mathf.Epsilon means a reflex or collinear corner, which
			// can never be an ear.
			if ( ( b.x - a.x ) * ( c.y - a.y ) - ( b.y - a.y ) * ( c.x - a.x ) <= Mathf.Epsilon )
				return false;
			for ( int p = 0; p < remaining.Count; p++ )
			{
				if ( p == u || p == v || p == w )
					continue;
				if ( Inside( a, b, c, points[remaining[p]] ) )
					return false;
			}
			return true;
		}

		static bool Inside( Vector2 a, Vector2 b, Vector2 c, Vector2 p )
		{
			return ( c.x - b.x ) * ( p.y - b.y ) - ( c.y - b.y ) * ( p.x - b.x ) >= 0f
				&& ( a.x - c.x ) * ( p.y - c.y ) - ( a.y - c.y ) * ( p.x - c.x ) >= 0f
				&& ( b.x - a.x ) * ( p.y - a.y ) - ( b.y - a.y ) * ( p.x - a.x ) >= 0f;
		}
	}
}
