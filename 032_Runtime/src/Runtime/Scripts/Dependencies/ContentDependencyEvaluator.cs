using System;
using System.Collections.Generic;
using LibraryContent.Database;

namespace LibraryContent.Dependencies
{
	public static class ContentDependencyManager
	{
		private class MediaGroup
		{
			private Dictionary<int, MediaSubGroup> subGroups = new Dictionary<int, MediaSubGroup>();
			private List<IContentDependencyEvaluator> evaluators = new List<IContentDependencyEvaluator>();

			public void EvaluateContentDependencies(Content content, List<Content> dependencyList)
			{
				ContentDependencyManager.EvaluateContentDependencies(evaluators, content, dependencyList);

				MediaSubGroup subGroup;
				if (subGroups.TryGetValue(content.MediaSubType, out subGroup))
				{
					subGroup.EvaluateContentDependencies(content, dependencyList);
				}
			}

			public void EvaluateResourceDependencies(Content content, List<ResourceAsset> dependencyList)
			{
				ContentDependencyManager.EvaluateResourceDependencies(evaluators, content, dependencyList);

				MediaSubGroup subGroup;
				if (subGroups.TryGetValue(content.MediaSubType, out subGroup))
				{
					subGroup.EvaluateResourceDependencies(content, dependencyList);
				}
			}

			public void EvaluateExtraAssetFileDependencies(Content content, List<AssetFile> dependencyList)
			{
				ContentDependencyManager.EvaluateExtraAssetFileDependencies(evaluators, content, dependencyList);

				MediaSubGroup subGroup;
				if (subGroups.TryGetValue(content.MediaSubType, out subGroup))
				{
					subGroup.EvaluateExtraAssetFileDependencies(content, dependencyList);
				}
			}

			public void RegisterEvaluator(IContentDependencyEvaluator evaluator)
			{
				if (!evaluators.Contains(evaluator))
				{
					evaluators.Add(evaluator);
				}
			}

			public void RegisterSubEvaluator(int mediaSubType, IContentDependencyEvaluator evaluator)
			{
				MediaSubGroup subGroup;
				if (!subGroups.TryGetValue(mediaSubType, out subGroup))
				{
					subGroup = new MediaSubGroup();
					subGroups.Add(mediaSubType, subGroup);
				}

				subGroup.RegisterEvaluator(evaluator);
			}
		}

		private class MediaSubGroup
		{
			private List<IContentDependencyEvaluator> evaluators = new List<IContentDependencyEvaluator>();

			public void EvaluateContentDependencies(Content content, List<Content> dependencyList)
			{
				ContentDependencyManager.EvaluateContentDependencies(evaluators, content, dependencyList);
			}

			public void EvaluateResourceDependencies(Content content, List<ResourceAsset> dependencyList)
			{
				ContentDependencyManager.EvaluateResourceDependencies(evaluators, content, dependencyList);
			}

			public void EvaluateExtraAssetFileDependencies(Content content, List<AssetFile> dependencyList)
			{
				ContentDependencyManager.EvaluateExtraAssetFileDependencies(evaluators, content, dependencyList);
			}

			public void RegisterEvaluator(IContentDependencyEvaluator evaluator)
			{
				if (!evaluators.Contains(evaluator))
				{
					evaluators.Add(evaluator);
				}
			}
		}

		#region Private Members

		private static Dictionary<MediaType, MediaGroup> mediaGroups;
		private static List<IContentDependencyEvaluator> evaluators;

		#endregion // Private Members

		#region Public Methods

		static ContentDependencyManager()
		{
			mediaGroups = new Dictionary<MediaType, MediaGroup>();
			evaluators = new List<IContentDependencyEvaluator>();

			FindAutomaticRegistrations();
		}
		
		private static void EvaluateContentDependencies(List<IContentDependencyEvaluator> evaluators, Content content, List<Content> dependencyList)
		{
			var evaluatorCount = evaluators.Count;

			for (int i = 0; i < evaluatorCount; i++)
			{
				Content[] additionalDependencies = evaluators[i].GetContentDependencies(content);
				if (additionalDependencies != null)
				{
					for (int d = 0; d < additionalDependencies.Length; d++)
					{
						Content dependency = additionalDependencies[d];

						// Adding dependency only if not already on the list
						if (!dependencyList.Contains(dependency))
						{
							dependencyList.Add(dependency);
						}
					}
				}
			}
		}

		private static void EvaluateResourceDependencies(List<IContentDependencyEvaluator> evaluators, Content content, List<ResourceAsset> dependencyList)
		{
			var evaluatorCount = evaluators.Count;

			for (int i = 0; i < evaluatorCount; i++)
			{
				ResourceAsset[] additionalDependencies = evaluators[i].GetResourceDependencies(content);
				if (additionalDependencies != null)
				{
					for (int d = 0; d < additionalDependencies.Length; d++)
					{
						ResourceAsset dependency = additionalDependencies[d];

						// Adding dependency only if not already on the list
						if (!dependencyList.Contains(dependency))
						{
							dependencyList.Add(dependency);
						}
					}
				}
			}
		}

		private static void EvaluateExtraAssetFileDependencies(List<IContentDependencyEvaluator> evaluators, Content content, List<AssetFile> dependencyList)
		{
			var evaluatorCount = evaluators.Count;

			for (int i = 0; i < evaluatorCount; i++)
			{
				AssetFile[] additionalDependencies = evaluators[i].GetExtraAssetFileDependencies(content);
				if (additionalDependencies != null)
				{
					for (int d = 0; d < additionalDependencies.Length; d++)
					{
						AssetFile dependency = additionalDependencies[d];

						// Adding dependency only if not already on the list
						if (!dependencyList.Contains(dependency))
						{
							dependencyList.Add(dependency);
						}
					}
				}
			}
		}

		private static void FindAutomaticRegistrations()
		{
			var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			var evaluatorType = typeof(IContentDependencyEvaluator);

			for (int a = 0; a < allAssemblies.Length; a++)
			{
				var allTypes = GetAssemblyTypes(allAssemblies[a]);

				foreach (var type in allTypes)
				{
					if (type == null || type.IsAbstract || type.IsValueType || type.IsPrimitive)
					{
						continue;
					}
					if (!evaluatorType.IsAssignableFrom(type))
					{
						continue;
					}

					var attributes = type.GetCustomAttributes(typeof(ContentDependencyEvaluatorAttribute), false);
					if (attributes == null || attributes.Length == 0)
					{
						continue;
					}

					for (int attributeIndex = 0; attributeIndex < attributes.Length; attributeIndex++)
					{
						ContentDependencyEvaluatorAttribute evaluatorAttribute = attributes[attributeIndex] as ContentDependencyEvaluatorAttribute;
						if (evaluatorAttribute != null)
						{
							RegisterAutomatic(type, evaluatorAttribute);
						}
					}
				}
			}
		}

		private static void RegisterAutomatic(Type type, ContentDependencyEvaluatorAttribute evaluatorAttribute)
		{
			var instance = Activator.CreateInstance(type, true) as IContentDependencyEvaluator;
			if (instance != null)
			{
				// NOTE: This looks like a mess, but easy to understand...
				if (evaluatorAttribute.HasMediaType)
				{
					if (evaluatorAttribute.HasMediaSubType)
					{
						// Add only on that MediaType and SubType level
						RegisterMediaSubEvaluator(evaluatorAttribute.MediaType, evaluatorAttribute.MediaSubType, instance);
					}
					else
					{
						// Add only on that MediaType level
						RegisterMediaEvaluator(evaluatorAttribute.MediaType, instance);
					}
				}
				else
				{
					//Add on the Global level
					RegisterEvaluator(instance);
				}
			}
		}

		private static Type[] GetAssemblyTypes(System.Reflection.Assembly assembly)
		{
			Type[] allTypes;
			try
			{
				allTypes = assembly.GetTypes();
			}
			catch (System.Reflection.ReflectionTypeLoadException e)
			{
				allTypes = e.Types;
			}

			return allTypes;
		}

		/// <summary>
		/// Gets all the content dependencies of a content.
		/// </summary>
		/// <param name="content">source content.</param>
		/// <returns>an array of dependency <see cref="Content"/>s.</returns>
		public static Content[] GetContentDependencies(Content content)
		{
			if (content == null)
			{
				throw new ArgumentNullException("content");
			}
			var dependencyList = new List<Content>(100);
			
			// add global evaluator dependencies
			EvaluateContentDependencies(evaluators, content, dependencyList);

			// add media type dependencies
			MediaGroup group;
			if (mediaGroups.TryGetValue(content.MediaType, out group))
			{
				group.EvaluateContentDependencies(content, dependencyList);
			}

			return dependencyList.ToArray();
		}

		/// <summary>
		/// Gets all the resource dependencies of a content.
		/// </summary>
		/// <param name="content">source.</param>
		/// <returns>an array of resource <see cref="ResourceAsset"/>s.</returns>
		public static ResourceAsset[] GetResourceDependencies(Content content)
		{
			if (content == null)
			{
				throw new ArgumentNullException("content");
			}
			var dependencyList = new List<ResourceAsset>(100);
			
			// add global evaluator dependencies
			EvaluateResourceDependencies(evaluators, content, dependencyList);

			// add media type dependencies
			MediaGroup group;
			if (mediaGroups.TryGetValue(content.MediaType, out group))
			{
				group.EvaluateResourceDependencies(content, dependencyList);
			}

			return dependencyList.ToArray();
		}

		/// <summary>
		/// Gets the extra <see cref="AssetFile"> dependencies of a content. For most cases, it should be a <see cref="GetAllAssetFileDependencies"/> instead that will get the content and resource dependencies at once.
		/// </summary>
		/// <returns>an array of <see cref="AssetFile"/>s.</returns>
		/// <param name="content">source content.</param>
		public static AssetFile[] GetExtraAssetFileDependencies(Content content)
		{
			if (content == null)
			{
				throw new ArgumentNullException("content");
			}
			var dependencyList = new List<AssetFile>(100);
			
			// add global evaluator dependencies
			EvaluateExtraAssetFileDependencies(evaluators, content, dependencyList);

			// add media type dependencies
			MediaGroup mediaGroup;
			if (mediaGroups.TryGetValue(content.MediaType, out mediaGroup))
			{
				mediaGroup.EvaluateExtraAssetFileDependencies(content, dependencyList);
			}

			return dependencyList.ToArray();
		}
		
		/// <summary>
		/// Gets the asset file dependencies of a content from its folder, dependency contents and resources.
		/// </summary>
		/// <returns>an array of <see cref="AssetFile"/>s.</returns>
		/// <param name="content">source content.</param>
		public static AssetFile[] GetAllAssetFileDependencies(Content content)
		{
			if (content == null)
			{
				throw new ArgumentNullException("content");
			}
			
			List<AssetFile> dependencyList = new List<AssetFile> (100);

			Content[] contentDependencies = GetContentDependencies (content);
			ResourceAsset[] resourceDependencies = GetResourceDependencies (content);
			AssetFile[] assetFileDependencies = GetExtraAssetFileDependencies (content);

			for (int o = 0; o < contentDependencies.Length; o++) {
				foreach (var file in contentDependencies[o].GetAssetFiles()) {
					if (!dependencyList.Contains (file)) {
						dependencyList.Add (file);
					}
				}
			}

			for (int r = 0; r < resourceDependencies.Length; r++) {
				AssetFile resourceFile = resourceDependencies[r].GetFile ();
				if (!dependencyList.Contains (resourceFile)) {
					dependencyList.Add (resourceFile);
				}
			}

			for (int f = 0; f < assetFileDependencies.Length; f++) {
				var file = assetFileDependencies [f];
				if (!dependencyList.Contains (file)) {
					dependencyList.Add (file);
				}
			}

			return dependencyList.ToArray();
		}

		/// <summary>
		/// Register a global content dependency evaluator. This evaluator will be called for any media type content
		/// when dependencies are requested. Avoid relying on this method if you can, and instead use the
		/// ContentDependencyEvaluatorAttribute to register the evaluator automatically.
		/// </summary>
		/// <param name="evaluator">dependency evaluator to add.</param>
		public static void RegisterEvaluator(IContentDependencyEvaluator evaluator)
		{
			if (evaluator == null)
			{
				throw new ArgumentNullException("evaluator");
			}

			if (!evaluators.Contains(evaluator))
			{
				evaluators.Add(evaluator);
			}
		}

		/// <summary>
		/// Register a global content dependency evaluator associated with a specific media type.
		/// This evaluator will only be called for contents of that media type.
		/// Avoid relying on this method if you can, and instead use the
		/// ContentDependencyEvaluatorAttribute to register the evaluator automatically.
		/// </summary>
		/// <param name="mediaType">media type to attach to.</param>
		/// <param name="evaluator">dependency evaluator to add.</param>
		public static void RegisterMediaEvaluator(MediaType mediaType, IContentDependencyEvaluator evaluator)
		{
			if (evaluator == null)
			{
				throw new ArgumentNullException("evaluator");
			}

			MediaGroup group;
			if (!mediaGroups.TryGetValue(mediaType, out group))
			{
				group = new MediaGroup();
				mediaGroups.Add(mediaType, group);
			}

			group.RegisterEvaluator(evaluator);
		}

		/// <summary>
		/// Register a global content dependency evaluator associated with a specific media type and sub type.
		/// This evaluator will only be called for contents of that media type and sub type.
		/// Avoid relying on this method if you can, and instead use the
		/// ContentDependencyEvaluatorAttribute to register the evaluator automatically.
		/// </summary>
		/// <param name="mediaType">media type to attach to.</param>
		/// <param name="mediaSubType">media sub type to attach to.</param>
		/// <param name="evaluator">dependency evaluator to add.</param>
		public static void RegisterMediaSubEvaluator(MediaType mediaType, int mediaSubType, IContentDependencyEvaluator evaluator)
		{
			if (evaluator == null)
			{
				throw new ArgumentNullException("evaluator");
			}

			MediaGroup group;
			if (!mediaGroups.TryGetValue(mediaType, out group))
			{
				group = new MediaGroup();
				mediaGroups.Add(mediaType, group);
			}

			group.RegisterSubEvaluator(mediaSubType, evaluator);
		}

		#endregion // Public Methods
	}
}
