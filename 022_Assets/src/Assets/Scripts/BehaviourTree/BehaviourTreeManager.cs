/*
 * Builds and tears down the program-wide behaviour trees: one weather-change tree, one effect
 * tree, an optional character animation tree and one animation tree per extra animator. Initialize
 * loads metadata, then creates the trees. Run drives the weather-change tree and then the effect
 * tree. Shutdown detaches the animation trees from their events and drops every reference. The
 * fields are static and shared by all callers, so Initialize must run before Shutdown, which walks
 * the list Initialize creates.
 */
using System.Collections.Generic;
using UnityEngine;
using SolvoVex;
using CurlysWeather.Element;
using CurlysWeather.Parts;

namespace CurlysWeather.BehaviourTree
{
    /// <summary>
    /// When WeatherCenter.SetUpTestWeather is called, BehaviourTreeManager.Run is called for test.
    /// If BehaviourTreeManager cannot be made, use delay technique for call WeatherCenter.Start after complete of constructing BehaviourTreeManager.
    /// </summary>
    public static class BehaviourTreeManager
    {
        private static EffectTree effectTree;

        private static CharacterAnimationTree characterAnimationTree;
        private static List<EccoAnimationTree> eccoAnimationTrees;

        public static CharacterAnimationTree CharacterAnimationTree
        {
            get { return characterAnimationTree; }
        }

        public static void Initialize(Animator characterAnimator, params Animator[] eccoAnimators)
        {
            // It should be called earlier than effectTree is created.
            LoadMetadata();

            eccoAnimationTrees = new List<EccoAnimationTree>();

            // First initialize tree for weather changing.
            weatherChangeTree = new WeatherChangeTree(null, null);

            effectTree = new EffectTree(null, null);

            var characterObject = GameObject.Find("Character");
            // The character tree is created only when a "Character" object is found and has an
            // Animator in its children; it is built on the characterAnimator argument, and the
            // property stays null otherwise.
            if (true == characterObject)
            {
                var childAnimator = characterObject.GetComponentInChildren<Animator>();
                if (true == childAnimator)
                {
                    characterAnimationTree = new CharacterAnimationTree(characterAnimator);
                }
            }

            foreach (var eccoAnimator in eccoAnimators)
            {
                eccoAnimationTrees.Add(new EccoAnimationTree(eccoAnimator));
            }
        }

        /// <summary>
        /// Passes the weather-change flag to the weather tree, then runs the effect tree; the null
        /// checks make both calls no-ops before Initialize or after Shutdown.
        /// </summary>
        public static void Run(bool changedWeather)
        {
            if (null != weatherChangeTree)
            {
                weatherChangeTree.Run(changedWeather);
            }

            if (null != BehaviourTreeManager.effectTree)
            {
                BehaviourTreeManager.effectTree.Run();
            }
        }

        /// <summary>
        /// Uses the same order as Run(bool), but runs the weather tree through RunAllTree instead
        /// of passing a flag.
        /// </summary>
        public static void Run()
        {
            if (null != weatherChangeTree)
            {
                weatherChangeTree.RunAllTree();
            }

            if (null != BehaviourTreeManager.effectTree)
            {
                BehaviourTreeManager.effectTree.Run();
            }
        }

        public static void Shutdown()
        {
            weatherChangeTree = null;
            effectTree = null;

            // The animation trees are shut down before their references are dropped so that their
            // handlers leave the static events, which would otherwise keep calling them.
            if (null != characterAnimationTree)
            {
                characterAnimationTree.Shutdown();
            }
            characterAnimationTree = null;
            foreach (var eccoAnimationTree in eccoAnimationTrees)
            {
                eccoAnimationTree.Shutdown();
            }
            eccoAnimationTrees.Clear();

            eccoAnimationTrees = null;
        }

        private static WeatherChangeTree weatherChangeTree = null;

        private static void LoadMetadata()
        {
            var lMetadata = new MetaData();
            // A failed load is only logged; Initialize carries on and builds the trees anyway.
            if (!lMetadata.Load())
            {
                LogManager.Log("Failed to load metadata");
                return;
            }

            return;
        }
    }
}
