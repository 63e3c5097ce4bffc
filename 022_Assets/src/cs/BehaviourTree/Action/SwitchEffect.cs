/*
 * Leaf that resolves its effect once, in the constructor, and then plays or stops it on every Run.
 * It returns false when no effect was resolved, which makes the surrounding play or stop sequence
 * in EffectTree fail.
 */
using System.Collections.Generic;
using CurlysWeather.Enums;
using SolvoVex;
using UnityEngine;

namespace CurlysWeather.BehaviourTree
{
    /// <summary>
    /// Play or stop effect by effect item.
    /// </summary>
    public class SwitchEffect : Action
    {
        private bool playOrStop;
        private List<IEffect> effects = new List<IEffect>();

        public SwitchEffect(int id, bool playOrStop)
        {
            this.playOrStop = playOrStop;
            
            var effect = this.FindEffectWithId(id);
            if (null != effect)
            {
                effects.Add(effect);
            }
        }

        private IEffect FindEffectWithId(int id)
        {
            string effectName = EffectIdLookup.GetNameById(id);
            if (string.IsNullOrEmpty(effectName))
            {
                return null;
            }

            // GameObject.Find only sees active objects. If nothing is found, the Resources prefab
            // at Prefabs/Effects/{id}, for example Prefabs/Effects/7, is instantiated.
            GameObject effectObject = GameObject.Find(effectName);
            if (null == effectObject)
            {
                string path = string.Format("Prefabs/Effects/{0}", id.ToString());
                GameObject effectPrefab = Resources.Load<GameObject>(path);
                if (null == effectPrefab)
                {
                    LogManager.LogWarningFormat("Can't find effect object with id {0}", id);
                    return null;
                }

                effectObject = GameObject.Instantiate(effectPrefab) as GameObject;
                // Renaming the instance lets a later SwitchEffect for the same id, such as the
                // stop node EffectTree builds beside the play node, find it by name instead of
                // creating a second copy.
                effectObject.name = effectName;
            }

            // Returns null when the object has no IEffect component, and the constructor then
            // leaves the list empty.
            return effectObject.GetComponent<IEffect>();
        }


        public override bool Run()
        {
            if (this.effects.Count <= 0)
            {
                return false;
            }

            PlayOrStop(this.effects, this.playOrStop);
            return true;
        }

        private void PlayOrStop(IEnumerable<IEffect> effects, bool playOrStop)
        {
            foreach (var effect in effects)
            {
                if (null == effect)
                {
                    continue;
                }

                if (playOrStop)
                {
                    effect.Play();
                    
                    LogManager.LogWarningFormat("Play {0} particle.", effect.ToString());
                }
                else
                {
                    effect.Stop();

                    LogManager.LogWarningFormat("Stop {0} particle.", effect.ToString());
                }
            }
        }
    }
}
