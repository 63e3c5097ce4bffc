/*
 * Queues Unity audio and sprite preloads through the ResourceManager library and tells listeners
 * when every queued resource has finished loading. PreloadResources subscribes this object to
 * ResourceEventManager, then queues fixed intro, try-again and ending voice clips, a background
 * sprite, one clip for each distinct letter in the stage words, and a word clip and a sentence
 * clip for each stage. The library then calls back through the IResourceEventsSubscriber methods.
 * OnAllResourcesLoaded fires the OnLoadingDone event and unsubscribes, and a failed load is only
 * logged.
 */
using System;
using UnityEngine;
using ResourceManager;
using ResourceManager.Events;
using ResourceManager.Rules;
using ResourceManager.Components;
using UnityEngine.Events;

namespace IntroduceSightword
{
	public class IntroduceSightwordPreloader : IResourceEventsSubscriber
	{
		// 사운드 프리로드를	위한 태그
		static string[] IntroSoundTags = new string[]{"Characterpip","Intro","Maincharacter"};
		static string[] AgainSoundTags = new string[]{"Characterpip","tryagain","Maincharacter"};
		static string[] EndSoundTags = new string[]{"Characterpip","thanks","Maincharacter"};

		public delegate void FinishedLoading();
		/// <summary>
		/// Starting from an empty delegate lets OnAllResourcesLoaded invoke the callback even when
		/// nobody has added a handler to OnLoadingDone.
		/// </summary>
		private FinishedLoading loadingDoneCallback = delegate { };
		public event FinishedLoading OnLoadingDone
		{
			add { loadingDoneCallback += value; }
			remove { loadingDoneCallback -= value; }
		}

		static FinishedLoading lp = null;

		public string[] GetIntroSoundTags()
		{
			return IntroSoundTags;
		}

		public string[] GetAgainSoundTags()
		{
			return AgainSoundTags;
		}

		public string[] GetEndSoundTags()
		{
			return EndSoundTags;
		}

		public void PreloadResources(IntroduceSightwordStageData[] stages,Transform globalSoundsParent)
		{
			// Subscribing comes before any Preload call so that load events for these resources
			// reach this object; OnAllResourcesLoaded removes the subscription again.
			ResourceEventManager.Subscribe(this);
			
			// Preload sound
			string introClipPreloads = string.Format("Sound_Intro");
			string[] introWordSoundTags = GetIntroSoundTags();
			
			ResourceFilterRules introRule = ResourceFilterRules.CreateFromTags(introWordSoundTags);
			// A null result is counted as zero matches, so the loop below then queues nothing.
			Resource[] introResources = ResourceDatabase.GetResources(typeof(AudioClip), introRule, false);
			int introProductCount = introResources != null ? introResources.Length : 0;
			for (int j = 0; j < introProductCount; j++) {
				Resource wordResource = introResources[j];
				// Each matched clip gets its own rule on its exact path, but every intro clip is
				// queued under the same "Sound_Intro" key.
				ResourceFilterRule[] introFilter = {new ResourceFilterRule(ResourceRuleTypes.RESOURCE_PATH, false, wordResource.Path)};
				ResourcePreloader.Preload(introClipPreloads, new ResourceFilterRules(introFilter), globalSoundsParent, typeof(AudioClip));
			}
			
			string againClipPreloads = string.Format("Sound_Again");
			string[] againWordSoundTags = GetAgainSoundTags();
			
			ResourceFilterRules againRule = ResourceFilterRules.CreateFromTags(againWordSoundTags);
			Resource[] againResources = ResourceDatabase.GetResources(typeof(AudioClip), againRule, false);
			int againProductCount = againResources != null ? againResources.Length : 0;
			for (int j = 0; j < againProductCount; j++) {
				Resource wordResource = againResources[j];
				ResourceFilterRule[] againFilter = {new ResourceFilterRule(ResourceRuleTypes.RESOURCE_PATH, false, wordResource.Path)};
				ResourcePreloader.Preload(againClipPreloads, new ResourceFilterRules(againFilter), globalSoundsParent, typeof(AudioClip));
			}
			
			string endClipPreloads = string.Format("Sound_End");
			string[] endWordSoundTags = GetEndSoundTags();
			
			ResourceFilterRules endRule = ResourceFilterRules.CreateFromTags(endWordSoundTags);
			Resource[] endResources = ResourceDatabase.GetResources(typeof(AudioClip), endRule, false);
			int endProductCount = endResources != null ? endResources.Length : 0;
			for (int j = 0; j < endProductCount; j++) {
				Resource wordResource = endResources[j];
				ResourceFilterRule[] endFilter = {new ResourceFilterRule(ResourceRuleTypes.RESOURCE_PATH, false, wordResource.Path)};
				ResourcePreloader.Preload(endClipPreloads, new ResourceFilterRules(endFilter), globalSoundsParent, typeof(AudioClip));
			}
			
			
			int stageCount = stages != null ? stages.Length : 0;
			// The tag-based sound clips above are already queued when this returns, but the
			// background, letter, word and sentence preloads are not.
			if (stageCount == 0) 
			{
				Debug.LogError("Stage data is zero");
				return;
			}			
			
			string backgroundPreload = string.Format("Background");
			string[] backgroundTags = new string[]{"random","background"};
			
			ResourceFilterRules bgRules = ResourceFilterRules.CreateFromTags(backgroundTags);
			ResourcePreloader.Preload(backgroundPreload, bgRules, globalSoundsParent, typeof(Sprite));
			
			// Collects each distinct lowercase letter of all stage words in first-seen order; for
			// example, the words "The" and "then" give "then".
			string tempAnswers = string.Empty;

			for( int i = 0; i < stages.Length; i++)
			{

				for( int j = 0; j < stages[i].ParameterWord.Length; j++)
				{
					string tempSoundString = stages[i].ParameterWord.Substring(j,1).ToLower();

					if( !tempAnswers.Contains(tempSoundString) )
						tempAnswers = string.Format("{0}{1}",tempAnswers,tempSoundString);
				}
			}

			for (int j = 0; j < tempAnswers.Length; j++) 
			{
				// The key number is the letter's position in the collected string, not the letter
				// itself; in the "then" example, "n" is loaded as LetterSound_3.
				string soundPreloadKey = string.Format("LetterSound_{0}", j);
				// The letter itself is one of the tags, so the match is a clip that carries that
				// letter together with the "Characterpip" and "name" tags.
				string[] wordTags = new string[]{tempAnswers.Substring(j,1), "Characterpip","name"};
				ResourceFilterRules rules = ResourceFilterRules.CreateFromTags(wordTags);
				ResourcePreloader.Preload(soundPreloadKey, rules, globalSoundsParent, typeof(AudioClip));
			} 

			for (int i = 0; i < stageCount; i++) 
			{
				IntroduceSightwordStageData stageData = stages[i];
				
				// Preload sound
				string soundPreloadKey = string.Format("WordSound_{0}", i);
				string[] wordTags = stageData.GetWordSoundTags();
				ResourceFilterRules rules = ResourceFilterRules.CreateFromTags(wordTags);
				ResourcePreloader.Preload(soundPreloadKey, rules, globalSoundsParent, typeof(AudioClip));
				
				//preload sentence sound
				string sentenceSoundPreloadKey = string.Format("SentenceSound_{0}",i);
				string[] sentenceSoundTags = stageData.GetSentenceSoundTags();
				ResourceFilterRules rules2 = ResourceFilterRules.CreateFromTags(sentenceSoundTags);
				ResourcePreloader.Preload(sentenceSoundPreloadKey, rules2, globalSoundsParent, typeof(AudioClip));

			}
		}
		
		/// <summary>
		/// Raises all resources loaded event.
		/// </summary>
		void IResourceEventsSubscriber.OnAllResourcesLoaded()
		{
			Debug.Log("All Resources Loaded");
			// Listeners are notified before the subscription is removed, and a later
			// PreloadResources call subscribes again.
			loadingDoneCallback();
			ResourceEventManager.Unsubscribe(this);
		}
		
		/// <summary>
		/// handle loading reosurces failed.
		/// </summary>
		/// <param name="behaviour">Resource behaviour.</param>
		/// <param name="resource">Resource.</param>
		/// <param name="parent">Parent.</param>
		void IResourceEventsSubscriber.OnResourceFailedToLoad(ResourceBehaviour behaviour, Resource resource, Transform parent)
		{
			// Joins the filter texts of the failing behaviour's rules with ", ", so rules "a" and
			// "b" are logged as "a, b". No separator follows the last one, and missing rules give
			// an empty list.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			ResourceFilterRules rules = behaviour.Rules;
			if (rules != null) {
				ResourceFilterRule[] resourceRules = rules.Rules;
				int ruleCount = resourceRules != null ? resourceRules.Length : 0;
				for (int i = 0; i < ruleCount; i++) {
					sb.Append(resourceRules[i].FilterText);
					if (i < ruleCount - 1) {
						sb.Append(", ");
					}
				}
			}
			// The log line names the GameObject that carries the failing behaviour. Loading is not
			// retried, and the failure does not change what happens to the OnLoadingDone event.
			Debug.LogErrorFormat("Failed loading resource: {0}, {1}", new object[]{behaviour.gameObject.name, sb.ToString()});
		}
		
		
		/// <summary>
		/// Raises the resource loaded event.
		/// </summary>
		/// <param name="behaviour">Resource Behaviour</param>
		/// <param name="resource">Resource resource</param>
		/// <param name="parent">Parent transform</param>
		/// <param name="spawnedObject">Spawned object.</param>
		void IResourceEventsSubscriber.OnResourceLoaded(ResourceBehaviour behaviour, Resource resource, Transform parent, UnityEngine.Object spawnedObject)
		{
		}
		
		/// <summary>
		/// loading progress
		/// </summary>
		/// <param name="progress">Progress.</param>
		void IResourceEventsSubscriber.OnResourcesLoadingProgress(float progress)
		{
		}
	}
}
