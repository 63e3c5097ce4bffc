using UnityEngine;

namespace Character
{
    /// <summary>
    /// This component controls one or more external NoiseTargets components, which drives his transform according
    /// to the loudness of the audio clip currently being played.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class LipNoise : MonoBehaviour
    {
        [SerializeField, Tooltip("How many samples to collect for calculating current volume. Default: 1024.")]
        private int sampleDataLength = 1024;                                        // Size of the buffer collected.
        private NoiseTarget[] noiseTargets;                                         // External NoiseTargets.
        private AudioSource audioSource;                                            // Current AudioSource playing.
        private float clipLoudness;                                                 // Current calculated loudness.
        private float[] clipSampleData;                                             // Buffer of the sample data.

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            clipSampleData = new float[sampleDataLength];
        }

        /// <summary>
        /// Do regularly updates on the mouths.
        /// </summary>
        private void Update()
        {
            for (int i = 0; i < noiseTargets.Length; i++)
            {
                noiseTargets[i].DoUpdate();
            }
        }

        /// <summary>
        /// Calculates the linked audio sources' loudness, and drives the NoiseTargets.
        /// </summary>
        private void LateUpdate()
        {
            // If the AudioSource is played...
            if (audioSource.isPlaying)
            {
                // Gets all needed datas: sample peak, overall loudness, global average loudness.
                float peak = 0;
                float currentTemp = 0;
                audioSource.clip.GetData(clipSampleData, audioSource.timeSamples);
                clipLoudness = 0;
                foreach (var sample in clipSampleData)
                {
                    currentTemp = Mathf.Abs(sample);
                    clipLoudness += currentTemp;
                    if (currentTemp > peak) peak = currentTemp;
                }

                if (sampleDataLength == 0)
                    clipLoudness = 0;
                else
                    clipLoudness /= sampleDataLength;

                if (peak == 0)
                    clipLoudness = 0;
                else
                    clipLoudness /= peak;

                // Sets all the NoiseTargets accordingly to this loudness.
                for (int i = 0; i < noiseTargets.Length; i++)
                {
                    if (noiseTargets[i].NoiseType != NoiseType.Rotation)
                        noiseTargets[i].ApplyPositionNoise(clipLoudness);

                    if (noiseTargets[i].NoiseType != NoiseType.Position)
                        noiseTargets[i].ApplyRotationNoise(clipLoudness);
                }
            }
            else // It is useful to reset the NoiseTargets when the AudioSource is stopped
            {
                for (int i = 0; i < noiseTargets.Length; i++)
                {
                    noiseTargets[i].Reset();
                }
            }
        }

        /// <summary>
        /// Gets all the NoiseTargets to drive.
        /// </summary>
        public void CollectTargets()
        {
            noiseTargets = GetComponentsInChildren<NoiseTarget>();
        }
    }
}
