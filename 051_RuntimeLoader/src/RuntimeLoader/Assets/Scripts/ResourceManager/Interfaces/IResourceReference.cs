using UnityEngine;

namespace ResourceManager
{
	/// <summary>
	/// Interface that can be attached to any behaviour.
	/// </summary>
	public interface IResourceReference
	{
		GameObject GameObject { get; }
		int InstanceID { get; }
	}
}
