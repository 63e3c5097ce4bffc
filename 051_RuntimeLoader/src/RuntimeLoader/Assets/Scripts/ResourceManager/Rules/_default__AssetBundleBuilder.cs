using UnityEngine;

namespace ResourceManager.Rules
{
	/// <summary>
	/// Builtin resource rule types
	/// </summary>
	public enum ResourceRuleTypes
	{
		HasTag,
		InGroup,
		NameContains,
		FileNameContains,
		PathContains,
		RESOURCE_PATH = PathContains,
		Path = PathContains,
		AnimalName = PathContains,
	}
}
