/*
 * Asset that holds an audio clip, a volume and a list of start/end time ranges. Add clamps each
 * new range to the clip's length and re-sorts the list by start time. Expand and Shrink move both
 * edges of every range evenly about its centre. HasApproximateValue tests whether a start or end
 * lies within 0.05 of an existing range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Acronym
{
	public class AudioContainer : ScriptableObject
	{
		public AudioClip           audioClip;
		[Range(0, 1)]public float  volume = 1;
		public List<StartEnd> startEnds = new List<StartEnd>();


		public void SortStartEndList()
		{
			// Orders by start only, so ranges with the same start may end up in any order.
			startEnds.Sort( (StartEnd a, StartEnd b) => a.start.CompareTo( b.start ) );
		}

		public void Add( float start, float end )
		{
			Add( start, end, null );
		}

		public void Add( float start, float end, AudioClip clip )
		{
			if ( start < 0 )
			{
				Debug.LogWarning( "Trimming end value to 0.0f" );
				start = 0;
			}
			// The end is only clamped when a clip is assigned, and start is only clamped at zero.
			if ( audioClip != null && end > audioClip.length )
			{
				Debug.LogWarning( "Trimming end value to : " + audioClip.length );
				end = audioClip.length;
			}
			var obj = new StartEnd( start, end, clip );

			if ( !startEnds.Contains( obj ) )
				startEnds.Add( obj );
			SortStartEndList();
		}

		public void Remove( StartEnd startEnd )
		{
			if ( startEnds.Contains( startEnd ) )
				startEnds.Remove( startEnd );
		}

		/// <summary>
		/// Example: for the range 2 to 4 and value 0.5, the length is 2 and each edge moves out by
		/// 0.5, giving 1.5 to 4.5. Results are clamped to the clip length, or to 1000 when there is
		/// no clip.
		/// </summary>
		public void Expand( float value )
		{
			value = Mathf.Clamp01( value );
			foreach ( var obj in startEnds )
			{
				var length = Mathf.Abs( obj.end - obj.start );
				obj.start = Mathf.Clamp( obj.start - length * value * 0.5f, 0f, audioClip ? audioClip.length : 1000f );
				obj.end   = Mathf.Clamp( obj.end   + length * value * 0.5f, 0f, audioClip ? audioClip.length : 1000f );
			}
		}

		/// <summary>
		/// Example: for the range 2 to 4 and value 0.5, the result is 2.5 to 3.5. A value of 1
		/// collapses the range to its midpoint, 3.
		/// </summary>
		public void Shrink( float value )
		{
			value = Mathf.Clamp01( value );
			foreach ( var obj in startEnds )
			{
				var length = Mathf.Abs( obj.end - obj.start );
				obj.start = Mathf.Clamp( obj.start + length * value * 0.5f, 0f, audioClip ? audioClip.length : 1000f );
				obj.end   = Mathf.Clamp( obj.end   - length * value * 0.5f, 0f, audioClip ? audioClip.length : 1000f );
			}
		}

		/// <summary>
		/// Returns true if either the start or the end matches within plus or minus 0.05 of any
		/// range; both do not need to match.
		/// </summary>
		public bool HasApproximateValue( float start, float end )
		{
			var val = 0.05f;
			foreach ( var obj in startEnds )
			{
				if ( InRange( start, obj.start - val, obj.start + val ) || InRange( end, obj.end - val, obj.end + val ) )
					return true;
			}
			return false;
		}

		private bool InRange( float value, float min, float max )
		{
			return value >= min && value <= max;
		}
	}

	[Serializable]
	public class StartEnd
	{
		public float       start;
		public float       end;
		public AudioClip   clip;
		[Range(0, 1)]public float  volume = 1;

		public StartEnd( float start, float end ) : this( start, end, null )
		{

		}

		/// <summary>
		/// The per-range volume always starts at 1, independent of the container's volume.
		/// </summary>
		public StartEnd( float start, float end, AudioClip clip )
		{
			this.start = start;
			this.end = end;
			this.clip = clip;
			this.volume = 1;
		}
	}
}
