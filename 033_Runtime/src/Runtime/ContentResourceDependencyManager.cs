/*
 * Collects resource rule dependencies for a piece of content by running registered evaluators at
 * three levels: global, per media type, and per media type plus sub type. The static constructor
 * creates the shared registries and then fills them by scanning loaded assemblies for attributed
 * evaluator classes, so later manual registrations add to that set. A query runs the global
 * evaluators first, then the group for the content's media type, then the sub group for its media
 * sub type, merging results into one list without duplicates. Resolving the rules through the
 * resource database then turns them into a list of unique resources.
 */
namespace LibraryContent.ResourceExtension
{
	using System;
	using System.Collections.Generic;
	using Database;
	using ResourceManager;
	using ResourceManager.Rules;
	using UnityEngine;

	/// <summary>Manages <see cref="ContentResourceDependencyEvaluatorAttribute">resource dependency evaluations</see></summary>
	public static class ContentResourceDependencyManager
	{
		#region Private Types

		/// <summary>
		/// Holds the evaluators registered for one media type, plus sub groups keyed by media sub
		/// type.
		/// </summary>
		private class MediaGroup
		{
			private Dictionary<int, MediaSubGroup> subGroups = new Dictionary<int, MediaSubGroup>();
			private List<IContentResourceDependencyEvaluator> evaluators = new List<IContentResourceDependencyEvaluator>();

			public void EvaluateResourceRuleDependencies(Content content, List<ResourceRuleDependency> dependencyList)
			{
				// Media-type evaluators run before the sub-type ones, so their results come first
				// in the merged list.
				ContentResourceDependencyManager.EvaluateResourceRuleDependencies(evaluators, content, dependencyList);

				MediaSubGroup subGroup;

				// A sub group is only consulted when one was registered for this exact sub type;
				// otherwise only the media-level evaluators apply.
				if(subGroups.TryGetValue(content.MediaSubType, out subGroup))
				{
					subGroup.EvaluateResourceRuleDependencies(content, dependencyList);
				}
			}

			public void RegisterEvaluator(IContentResourceDependencyEvaluator evaluator)
			{
				if(evaluators.Contains(evaluator) == false)
					evaluators.Add(evaluator);
			}

			public void RegisterSubEvaluator(int mediaSubType, IContentResourceDependencyEvaluator evaluator)
			{
				MediaSubGroup subGroup;
				// Sub groups are created lazily on the first registration for a given sub type.
				if(!subGroups.TryGetValue(mediaSubType, out subGroup)) 
				{
					subGroup = new MediaSubGroup();
					subGroups.Add(mediaSubType, subGroup);
				}

				subGroup.RegisterEvaluator(evaluator);
			}
		}

		private class MediaSubGroup
		{
			private List<IContentResourceDependencyEvaluator> evaluators = new List<IContentResourceDependencyEvaluator>();

			public void EvaluateResourceRuleDependencies(Content content, List<ResourceRuleDependency> dependencyList)
			{
				ContentResourceDependencyManager.EvaluateResourceRuleDependencies(evaluators, content, dependencyList);
			}

			public void RegisterEvaluator(IContentResourceDependencyEvaluator evaluator)
			{
				if(evaluators.Contains(evaluator) == false)
					evaluators.Add(evaluator);
			}
		}

		#endregion

		/// <summary>
		/// The registries must exist before the scan, because the scan calls the public Register
		/// methods, which write into them.
		/// </summary>
		static ContentResourceDependencyManager()
		{
			mediaGroups = new Dictionary<MediaType, MediaGroup>();
			evaluators = new List<IContentResourceDependencyEvaluator>();

			FindAutomaticRegistrations();
		}


		private static void EvaluateResourceRuleDependencies(
			List<IContentResourceDependencyEvaluator> evaluators, 
			Content content,
			List<ResourceRuleDependency> dependencyList)
		{
			// Evaluators run in registration order, and a null result from an evaluator is
			// skipped.
			for(int c = evaluators.Count, i = 0; i < c; i++) 
			{
				var result = evaluators[i].GetResourceRuleDependencies(content);

				if(result != null)
				{
					for(int j=0; j<result.Length; j++)
					{
						var resource = result[j];

						// This uses the struct's default equality, so a rule equal in both type
						// and filter rules is kept only once. For example, if the global results
						// are [A, B] and the media results are [B, C], the list becomes [A, B, C].
						if(dependencyList.Contains(resource) == false) {
							dependencyList.Add(result[j]);
						}
					}
				}
			}
		}

		/// <summary>Tries to automatically find all <see cref="IContentResourceDependencyEvaluator">IContentResourceDependencyEvaluator</see> implementations,
		/// and register them if they are annotated with the <see cref="ContentResourceDependencyEvaluatorAttribute">ContentResourceDependencyEvaluatorAttribute</see>.</summary>
		private static void FindAutomaticRegistrations()
		{
			// Get the current app domain
			var appDomain = AppDomain.CurrentDomain;
			// Only assemblies already loaded when the static constructor runs are scanned;
			// evaluators in assemblies loaded later must be registered by hand.
			var assemblies = appDomain.GetAssemblies();

			// Type interface of the evaluator
			var typeInterface = typeof(IContentResourceDependencyEvaluator);

			// Iterate the assemblies
			for (var assi = 0; assi < assemblies.Length; assi++)
			{
				// The returned array can contain null entries when some types failed to load,
				// which the null check below skips.
				foreach (var assemblyType in GetAssemblyTypes(assemblies[assi]))
				{
					// Ignore abstract classes
					if (assemblyType == null || assemblyType.IsAbstract || assemblyType.IsValueType || assemblyType.IsPrimitive)
						continue;

					if(typeInterface.IsAssignableFrom(assemblyType) == false)
						continue;

					// The attribute allows multiple uses, so one class can be registered under
					// several media types or sub types.
					var attributes = assemblyType.GetCustomAttributes(typeof(ContentResourceDependencyEvaluatorAttribute), false);
					if(attributes == null || attributes.Length == 0)
						continue;;

					for(int i=0; i<attributes.Length; i++)
					{
						var evaluatorAttribute = attributes[i] as ContentResourceDependencyEvaluatorAttribute;
						if(evaluatorAttribute != null)
							RegisterAutomatic(assemblyType, evaluatorAttribute);
					}
				}
			}
		}

		private static void RegisterAutomatic(Type type, ContentResourceDependencyEvaluatorAttribute evaluatorAttribute)
		{
			// A separate instance is created for each attribute. Passing true also allows a
			// non-public parameterless constructor. A type without a parameterless constructor
			// throws here, and that failure escapes the static constructor.
			var evaluator = Activator.CreateInstance(type, true) as IContentResourceDependencyEvaluator;

			if(evaluator != null)
			{
				if(evaluatorAttribute.HasMediaType)
				{
					// A sub type is only used together with a media type. An attribute that sets
					// only MediaSubType falls through to global registration.
					if(evaluatorAttribute.HasMediaSubType)
						RegisterMediaSubEvaluator(evaluatorAttribute.MediaType, evaluatorAttribute.MediaSubType, evaluator);
					else
						RegisterMediaEvaluator(evaluatorAttribute.MediaType, evaluator);
				}
				else
				{
					RegisterEvaluator(evaluator);
				}
			}
		}

		private static Type[] GetAssemblyTypes(System.Reflection.Assembly assembly)
		{
			try {
				return assembly.GetTypes();
			}
			catch (System.Reflection.ReflectionTypeLoadException exception) {
				// When only some types fail to load, the types that did load are still returned.
				return exception.Types;
			}
		}

		/// <summary>Gets a listing of all resource rule dependencies for the given content.</summary>
		public static ResourceRuleDependency[] GetResourceRuleDependencies(Content content)
		{
			if(content == null)
				throw new ArgumentNullException("content");

			// The capacity of 100 is only an initial size; the list grows as needed.
			var dependencyList = new List<ResourceRuleDependency>(100);

			EvaluateResourceRuleDependencies(evaluators, content, dependencyList);

			MediaGroup group;

			// If no media group exists for the content's media type, only the global evaluators
			// contribute.
			if(mediaGroups.TryGetValue(content.MediaType, out group))
			{
				group.EvaluateResourceRuleDependencies(content, dependencyList);
			}

			return dependencyList.ToArray();
		}

		/// <summary>Gets a all unique resource bundle requests for the given content.</summary>
		public static Resource[] GetAllResourceDependencies(Content content)
		{
			if(content == null)
				throw new ArgumentNullException("content");

			var resourceList = new List<Resource>(100);

			// First get all resource dependency rules 
			var resourceDependencies = GetResourceRuleDependencies(content);

			// Now fetch all possible resources
			for(int i=0; i<resourceDependencies.Length; i++) 
			{
				var resourceRules = resourceDependencies[i];

				var resourceType = resourceRules.ResourceType;
				var filterRules = resourceRules.FilterRules;

				// Each rule is resolved independently, so different rules may return the same
				// resource.
				var resources = ResourceDatabase.GetResources(resourceType, filterRules, false);

				if(resources == null || resources.Length == 0)
					continue;

				for(int j=0; j<resources.Length; j++)
				{
					var resource = resources[j];

					// The resource list is deduplicated across all rules, so each resource appears
					// at most once, in the order it was first found.
					if(resourceList.Contains(resource) == false) {
						resourceList.Add(resource);
					}
				}
			}

			// Done
			return resourceList.ToArray();
		}

		// Evaluators
		private static Dictionary<MediaType, MediaGroup> mediaGroups;
		/// <summary>
		/// Both registries are created in the static constructor and are shared by all registration
		/// and query calls.
		/// </summary>
		private static List<IContentResourceDependencyEvaluator> evaluators;

		/// <summary>Registers an evaluator for all curriculum content.</summary>
		public static void RegisterEvaluator(IContentResourceDependencyEvaluator evaluator)
		{
			if(evaluator == null)
				throw new ArgumentNullException("evaluator");

			// Registering the same evaluator twice has no effect, because Contains detects the
			// repeat.
			if(evaluators.Contains(evaluator) == false)
				evaluators.Add(evaluator);
		}

		/// <summary>Registers an evaluator for only the given media type.</summary>
		public static void RegisterMediaEvaluator(MediaType mediaType, IContentResourceDependencyEvaluator evaluator)
		{
			if(evaluator == null)
				throw new ArgumentNullException("evaluator");

			MediaGroup mediaGroup;
			// A media group is created on first use, the same way for media and sub-type
			// registrations.
			if(!mediaGroups.TryGetValue(mediaType, out mediaGroup)) 
			{
				mediaGroup = new MediaGroup();
				mediaGroups.Add(mediaType, mediaGroup);
			}

			mediaGroup.RegisterEvaluator(evaluator);
		}

		/// <summary>Registers an evaluator for only the given media type and media sub type.</summary> 
		public static void RegisterMediaSubEvaluator(MediaType mediaType, int mediaSubType, IContentResourceDependencyEvaluator evaluator)
		{
			if(evaluator == null)
				throw new ArgumentNullException("evaluator");

			MediaGroup mediaGroup;
			if(!mediaGroups.TryGetValue(mediaType, out mediaGroup)) 
			{
				mediaGroup = new MediaGroup();
				mediaGroups.Add(mediaType, mediaGroup);
			}

			// A sub-type evaluator runs only for content that matches both the media type and the
			// sub type, and only after that media type's own evaluators.
			mediaGroup.RegisterSubEvaluator(mediaSubType, evaluator);
		}
	}
}
