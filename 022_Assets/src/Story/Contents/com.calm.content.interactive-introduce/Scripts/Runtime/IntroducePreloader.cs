/*
 * Queues the audio and sprite resources the introduce game needs before play, and reports when the
 * resource system has finished loading them. PreloadResources subscribes this object to resource
 * events and registers three shared character sound groups. It then walks the stage data and stage
 * objects in parallel, registering each stage's answer-board backgrounds, word image, word sound
 * and sentence sound under IDs that carry the stage index. Completion arrives through
 * OnAllResourcesLoaded, which fires the OnLoadingDone handlers and unsubscribes, so each loading
 * round needs its own PreloadResources call; failures are only logged.
 */
using System.Text;
using UnityEngine;
using ResourceManager;
using ResourceManager.Components;
using ResourceManager.Events;
using ResourceManager.Rules;
namespace Introduce
{
    public class IntroducePreloader : IResourceEventsSubscriber
    {
        /// <summary>
        /// Tag sets for the shared character lines; each set is turned into filter rules with
        /// CreateFromTags, and every clip that matches is preloaded.
        /// </summary>
        static string[] IntroSoundTags = new string[] { "Characterpip", "Intro", "Maincharacter" };            // 사운드 시작부분의 캐릭터 사운드
        static string[] AgainSoundTags = new string[] { "Characterpip", "tryagain", "Maincharacter" };        // 캐릭터 틀렸을 시에 나는 사운드
        static string[] EndSoundTags = new string[] { "Characterpip", "thanks", "Maincharacter" };            // 끝났을 시에 캐릭터 멘트

        public delegate void FinishedLoading();
        static FinishedLoading lm;
        /// <summary>
        /// Starts with an empty handler, so invoking it with no subscribers does nothing, and
        /// removals through the event never take that handler away.
        /// </summary>
        FinishedLoading loadingDoneCallback = () => { };
        /// <summary>
        /// Custom accessors route subscribers into loadingDoneCallback, which OnAllResourcesLoaded
        /// invokes once loading completes.
        /// </summary>
        public event FinishedLoading OnLoadingDone
        {
            add => loadingDoneCallback += value;
            remove => loadingDoneCallback -= value;
        }

        /// <summary>
        /// The getters return the shared static arrays themselves, so a caller that changes an
        /// element changes the tags for every later preload.
        /// </summary>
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


        /* 사운드를 로딩 시킴, 이펙트, 단어 보관 상자, 배경화면은 제외 */
        public void PreloadResources(IntroduceStageData[] stages, IntroduceStage[] stageObjects, Transform globalSoundsParent)
        {
            // Subscribing before any Preload call lets this object receive the all-loaded event
            // for everything queued below; OnAllResourcesLoaded removes the subscription again.
            ResourceEventManager.Subscribe(this);

            // Intro Sounds.
            {
                string introSoundID = string.Format("Sound_Intro");
                string[] introSoundTags = GetIntroSoundTags();
                ResourceFilterRules introSoundFilterRules = ResourceFilterRules.CreateFromTags(introSoundTags);

                // Resolves the tag set to concrete clips first, then preloads each clip separately
                // by its path under the same ID; for example, three matching clips give three
                // Preload calls, all named Sound_Intro. A null result counts as zero clips.
                Resource[] resources = ResourceDatabase.GetResources(typeof(AudioClip), introSoundFilterRules, false);
                int resourceCount = resources != null ? resources.Length : 0;
                for (int j = 0; j < resourceCount; j++)
                {
                    Resource theData = resources[j];

                    // A single AnimalName rule holding the resource path narrows the preload to
                    // exactly this clip, rather than to any clip with the tags.
                    ResourceFilterRule[] filterRules = { new ResourceFilterRule(ResourceRuleTypes.AnimalName, false, theData.Path) };

                    ResourcePreloader.Preload(introSoundID, new ResourceFilterRules(filterRules), globalSoundsParent, typeof(AudioClip));
                }
            }

            // Again Sounds.
            {
                // Same pattern as the intro group, using the tryagain tags and the Sound_Again ID.
                string againSoundID = string.Format("Sound_Again");
                string[] againSoundTags = GetAgainSoundTags();
                ResourceFilterRules againSoundFilterRules = ResourceFilterRules.CreateFromTags(againSoundTags);

                Resource[] resources = ResourceDatabase.GetResources(typeof(AudioClip), againSoundFilterRules, false);
                int resourceCount = resources != null ? resources.Length : 0;
                for (int j = 0; j < resourceCount; j++)
                {
                    Resource theData = resources[j];

                    ResourceFilterRule[] filterRules = { new ResourceFilterRule(ResourceRuleTypes.AnimalName, false, theData.Path) };

                    ResourcePreloader.Preload(againSoundID, new ResourceFilterRules(filterRules), globalSoundsParent, typeof(AudioClip));
                }
            }

            // End Sounds.
            {
                // Same pattern again, using the thanks tags under Sound_End.
                string endSoundID = string.Format("Sound_End");
                string[] endSoundTags = GetEndSoundTags();
                ResourceFilterRules endSoundFilterRules = ResourceFilterRules.CreateFromTags(endSoundTags);

                Resource[] resources = ResourceDatabase.GetResources(typeof(AudioClip), endSoundFilterRules, false);
                int resourceCount = resources != null ? resources.Length : 0;
                for (int j = 0; j < resourceCount; j++)
                {
                    Resource theData = resources[j];

                    ResourceFilterRule[] filterRules = { new ResourceFilterRule(ResourceRuleTypes.AnimalName, false, theData.Path) };

                    ResourcePreloader.Preload(endSoundID, new ResourceFilterRules(filterRules), globalSoundsParent, typeof(AudioClip));
                }
            }

            // Stage data and stage objects are paired by index, so the counts must match. On a
            // mismatch the three shared sound groups above are already queued and only the
            // per-stage assets are skipped. Null arrays count as zero, so two nulls pass the check
            // and queue nothing more.
            int dataCount = stages != null ? stages.Length : 0;
            int objectCount = stageObjects != null ? stageObjects.Length : 0;
            if (dataCount != objectCount)
            {
                Debug.LogErrorFormat("Stage data and stage object count mismatch {0} != {1}.", dataCount, objectCount);
                return;
            }

            for (int i = 0; i < dataCount; i++)
            {
                IntroduceStageData stageData = stages[i];
                IntroduceStage stageObject = stageObjects[i];

                // Every type other than keyword is treated as a question stage, which allows only
                // one effect background; keyword stages allow two.
                bool introduceQuestionType = !string.Equals(stageData.parameterType, "keyword");

                // 이펙트 이미지 (정답 판이 나올 시에 나옴)
                {
                    string[] backgroundTags = stageData.GetBackgroundTags();
                    ResourceFilterRules backgroundFilterRules = ResourceFilterRules.CreateFromTags(backgroundTags);

                    // Counts all sprites that match the background tags before the clamp: a
                    // keyword stage with five matches is cut to 2, a number stage with five is cut
                    // to 1, and zero matches stays 0.
                    int backgroundCount = backgroundFilterRules.EvaluateAllMatches(typeof(Sprite));
                    Debug.LogFormat("Preloader found {0} backgrounds.", backgroundCount);

                    // 정답 판에 이펙트 이미지 갯수 정하기
                    if (introduceQuestionType)
                    {
                        backgroundCount = Mathf.Clamp(backgroundCount, 0, 1);
                    }
                    else
                    {
                        backgroundCount = Mathf.Clamp(backgroundCount, 0, 2);
                    }

                    // 이펙트 뽑기
                    Resource[] resources = ResourceDatabase.GetRandomResources(typeof(Sprite), backgroundFilterRules, backgroundCount,
                            false, false);
                    int resourceCount = resources != null ? resources.Length : 0;
                    // The random pick may return fewer sprites than asked for, so the loop bound
                    // drops to what came back, keeping resources[j] in range.
                    if (backgroundCount > resourceCount)
                    {
                        backgroundCount = resourceCount;
                    }

                    // 이펙트 이미지 컴포넌트 패치
                    for (int j = 0; j < backgroundCount; j++)
                    {
                        Resource theData = resources[j];
                        // IDs carry both stage and slot; for example, the second background of
                        // stage 3 is Background_3_1. Each background is placed under the stage's
                        // BackgroundParent child.
                        string backgroundID = string.Format("Background_{0}_{1}", i, j);
                        string[] theBackgroundTags = stageData.GetBackgroundTags();
                        Transform parent = stageObject.BackgroundParent;

                        Debug.LogFormat("Preloading: {0}", theData.Path);
                        ResourceFilterRule backgroundFilterRule = new ResourceFilterRule(ResourceRuleTypes.AnimalName, false, theData.Path);
                        ResourceFilterRules backgroundPathFilterRules = new ResourceFilterRules(new ResourceFilterRule[] { backgroundFilterRule });
                        ResourcePreloader.Preload(backgroundID, backgroundPathFilterRules, parent, typeof(Sprite));
                    }
                }

                // 단어 그림 이미지 (단어 판의 뒷 배경)
                {
                    string imageID = string.Format("Image_{0}", i);
                    string[] imageTags = stageData.GetImageTags();
                    Transform imageParent = stageObject.ImageParent;
                    ResourceFilterRules imageFilterRules = ResourceFilterRules.CreateFromTags(imageTags);

                    // Unlike the backgrounds, the word image is preloaded by its tags rather than
                    // by a resolved path, and it goes into the stage's card parent.
                    ResourcePreloader.Preload(imageID, imageFilterRules, imageParent, typeof(Sprite));
                }

                // 단어 음성 (단어/문장 중 소문자로 된 단어의 음성)
                {
                    string soundID = string.Format("WordSound_{0}", i);
                    string[] soundTags = stageData.GetWordSoundTags();
                    ResourceFilterRules soundFilterRules = ResourceFilterRules.CreateFromTags(soundTags);
                    // Word and sentence sounds go under the shared sounds parent rather than the
                    // stage, keyed WordSound_i and SentenceSound_i by stage index.
                    ResourcePreloader.Preload(soundID, soundFilterRules, globalSoundsParent, typeof(AudioClip));
                }

                // 문장 음성 (단어/문장 중 대문자로 된 문장의 음성)
                {
                    string soundID = string.Format("SentenceSound_{0}", i);
                    string[] soundTags = stageData.GetSentenceSoundTags();
                    ResourceFilterRules soundFilterRules = ResourceFilterRules.CreateFromTags(soundTags);
                    ResourcePreloader.Preload(soundID, soundFilterRules, globalSoundsParent, typeof(AudioClip));
                }
            }
        }

        void IResourceEventsSubscriber.OnAllResourcesLoaded()
        {
            Debug.Log("All Resources Loaded");

            // Handlers run while this object is still subscribed; it is unsubscribed right after,
            // so later loading events reach it only after another PreloadResources call.
            loadingDoneCallback();

            ResourceEventManager.Unsubscribe(this);
        }

        void IResourceEventsSubscriber.OnResourceFailedToLoad(ResourceBehaviour behaviour, Resource resource, Transform parent)
        {
            // Joins the FilterText of each rule on the failed behaviour with commas; for example,
            // rules dog, introduce and word are logged as "dog, introduce, word". With null rules
            // the tag part is empty.
            StringBuilder tags = new StringBuilder();
            ResourceFilterRules rules = behaviour.Rules;
            if (rules != null)
            {
                ResourceFilterRule[] filterRules = rules.Rules;
                int ruleCount = filterRules != null ? filterRules.Length : 0;
                for (int i = 0; i < ruleCount; i++)
                {
                    tags.Append(filterRules[i].FilterText);
                    if (i < ruleCount - 1)
                    {
                        tags.Append(", ");
                    }
                }
            }
            Debug.LogErrorFormat("Failed loading resource: {0}, {1}", behaviour.gameObject.name, tags.ToString());
        }

        /// <summary>
        /// Per-resource and progress events are not used here; only completion and failure matter
        /// to the preloader.
        /// </summary>
        void IResourceEventsSubscriber.OnResourceLoaded(ResourceBehaviour behaviour, Resource resource, Transform parent, Object spawnedObject)
        {

        }

        void IResourceEventsSubscriber.OnResourcesLoadingProgress(float progress)
        {

        }
    }
}
