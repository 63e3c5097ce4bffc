namespace LibraryContent.ResourceExtension
{
	using System;
	using Database;
	using ResourceManager.Rules;

	/// <summary>A struct which contains all the data needed to resolve a resource dependency.</summary>
	public struct ResourceRuleDependency
	{
		private Type resourceType;
		private ResourceFilterRules filterRules;

		/// <summary>Gets the resource type.</summary>
		public Type ResourceType { get { return resourceType; } }

		/// <summary>Gets the resource filter rules.</summary>
		public ResourceFilterRules FilterRules { get { return filterRules; } }

		/// <summary>Initializes a new instance of the <see cref="ResourceRuleDependency">ResourceRuleDependency</see> struct.</summary>
		public ResourceRuleDependency(Type resourceType, ResourceFilterRules filterRules)
		{
			this.resourceType = resourceType;
			this.filterRules = filterRules;
		}
	}

	/// <summary>A interface which the content library can use to evaluate resource content dependencies.</summary>
	public interface IContentResourceDependencyEvaluator
	{
		/// <summary>Evaluates the given content and get all its resource rule dependencies.</summary>
		ResourceRuleDependency[] GetResourceRuleDependencies(Content content);
	}
}
