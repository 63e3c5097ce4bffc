/*
 * Grows a resource's parent transform from zero to full scale, or shrinks it back, while a
 * particle effect plays. Once all resources are loaded, it finds the ParticleSystem under
 * particleEffectParent and allows effects. When a resource loads, it looks for a
 * ResourcePrefabSpawnBounds child. PlaySpawnEffect starts an effect, Update drives the scale each
 * frame, and OnFinishedPlayingEffect reports whether the finished effect was a spawn or a despawn.
 */
using System;
using ResourceManager.Events;
using UnityEngine;

namespace ResourceManager.Components
{
    [AddComponentMenu("Driftwood Games/Resource Manager/Resource Spawn Effect")]
    public sealed class ResourceSpawnEffect : MonoBehaviour, IResourceEventsSubscriber
    {
        /// <summary>
        /// The argument is true for a finished spawn and false for a finished despawn.
        /// </summary>
        public delegate void FinishedPlayingEffectDelegate(bool spawn);

        [SerializeField]
        [Tooltip("The parent transform of the spawning resource.")]
        private Transform resourceParent;

        [SerializeField]
        [Tooltip("The parent transform of the particle effect to play when spawning and despawning the resource.")]
        private Transform particleEffectParent;

        private ParticleSystem particleEffect;

        private const float SpawnSpeed = 1.5f;
        private const float DespawnSpeed = 2.5f;
        private const float SpawnDestinationScale = 1.0f;
        private const float DespawnDestinationScale = 0.0f;

        /// <summary>
        /// False until a ParticleSystem is found, and false again while an effect runs, so effects
        /// cannot overlap.
        /// </summary>
        private bool canPlayEffect;
        private bool isPlayingEffect;
        /// <summary>
        /// Current uniform scale of resourceParent, kept between 0 and 1 by the clamped Lerp in
        /// Update.
        /// </summary>
        private float scaleModifier;
        private bool isSpawn = true;

        private ResourcePrefabSpawnBounds resourceSpawnBounds;

        private FinishedPlayingEffectDelegate onFinishedPlayingEffect;

        public bool CanPlayEffect
        {
            get
            {
                return canPlayEffect;
            }
        }

        public event FinishedPlayingEffectDelegate OnFinishedPlayingEffect
        {
            add
            {
                onFinishedPlayingEffect += value;
            }

            remove
            {
                onFinishedPlayingEffect -= value;
            }
        }

        public bool PlaySpawnEffect(bool spawn)
        {
            // A call made while an effect is running returns false, and the direction is stored
            // only when an effect actually starts.
            if (canPlayEffect)
            {
                isSpawn = spawn;
                canPlayEffect = false;
                particleEffect.Play();
                isPlayingEffect = true;
                return true;
            }
            else
            {
                // The error is logged only when no ParticleSystem was found, not when an effect is
                // already running.
                if (particleEffect == null)
                {
                    Debug.LogErrorFormat(gameObject, "The given particle effect parent has no ParticleSystem component, unable to play spawn effect.");
                }
                return false;
            }
        }

        void IResourceEventsSubscriber.OnAllResourcesLoaded()
        {
            particleEffect = particleEffectParent.GetComponentInChildren<ParticleSystem>();
            if (particleEffect != null)
            {
                canPlayEffect = true;
            }
        }

        void IResourceEventsSubscriber.OnResourceFailedToLoad(ResourceBehaviour behaviour, Resource resource, Transform parent)
        {
        }

        void IResourceEventsSubscriber.OnResourceLoaded(ResourceBehaviour behaviour, Resource resource, Transform parent, UnityEngine.Object spawnedObject)
        {
            if (resourceSpawnBounds == null)
            {
                // If Start found no bounds, the search repeats on each resource load until bounds
                // appear. Once found, the parent is shown at full scale and is hidden again when
                // spawning finishes.
                resourceSpawnBounds = gameObject.GetComponentInChildren<ResourcePrefabSpawnBounds>();

                if (resourceSpawnBounds != null)
                {
                    resourceParent.transform.localScale = Vector3.one;
                    resourceSpawnBounds.OnFinishedSpawning += OnFinishedSpawnBounds;
                }
            }
        }

        void IResourceEventsSubscriber.OnResourcesLoadingProgress(float progress)
        {
        }

        private void OnFinishedSpawnBounds()
        {
            resourceParent.transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// The subscription lasts for the component's whole lifetime and ends in OnDestroy.
        /// </summary>
        private void Awake()
        {
            ResourceEventManager.Subscribe(this);
        }

        private void OnDestroy()
        {
            ResourceEventManager.Unsubscribe(this);
        }

        private void Start()
        {
            resourceSpawnBounds = gameObject.GetComponentInChildren<ResourcePrefabSpawnBounds>();
            // Without bounds, the resource starts hidden at zero scale until a spawn effect grows
            // it. With bounds, it is hidden only when they report that spawning has finished.
            if (resourceSpawnBounds == null)
            {
                resourceParent.transform.localScale = Vector3.zero;
            }
            else
            {
                resourceSpawnBounds.OnFinishedSpawning += OnFinishedSpawnBounds;
            }
        }

        private void Update()
        {
            if (isPlayingEffect)
            {
                if (isSpawn)
                {
                    // Spawn example with deltaTime 0.1: adding 0.15 each frame gives 0.15, 0.30
                    // and so on. On the seventh frame Lerp clamps 1.05 to 1, and the next frame
                    // sees 1 and finishes.
                    if (scaleModifier < SpawnDestinationScale)
                    {
                        float lerpRange = scaleModifier + Time.deltaTime * SpawnSpeed;
                        scaleModifier = Mathf.Lerp(DespawnDestinationScale, SpawnDestinationScale, lerpRange);
                        resourceParent.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
                    }
                    else
                    {
                        // Effects are re-enabled before the listener is notified, so a listener
                        // may start the next effect from inside the callback.
                        canPlayEffect = true;
                        isPlayingEffect = false;

                        if (onFinishedPlayingEffect != null)
                        {
                            onFinishedPlayingEffect(true);
                        }
                    }
                }
                else
                {
                    // Despawn example from 1 with deltaTime 0.1: subtracting 0.25 each frame gives
                    // 0.75, 0.5, 0.25 and 0, and the following frame finishes.
                    if (scaleModifier > DespawnDestinationScale)
                    {
                        float lerpRange = scaleModifier - (Time.deltaTime * DespawnSpeed);
                        scaleModifier = Mathf.Lerp(DespawnDestinationScale, SpawnDestinationScale, lerpRange);
                        resourceParent.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
                    }
                    else
                    {
                        canPlayEffect = true;
                        isPlayingEffect = false;

                        if(onFinishedPlayingEffect != null)
                        {
                            onFinishedPlayingEffect(false);
                        }
                    }
                }
            }
        }
    }
}
