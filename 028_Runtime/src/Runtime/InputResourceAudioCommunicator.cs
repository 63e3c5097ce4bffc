using UnityEngine;
using ResourceManager.Rules;
using GaldeVio;

namespace InputModule.ResourceManager
{
    /// <summary>
    /// Internal script that communicates with the AudioVisualizer.ResourceManager for playing resource sounds.
    /// </summary>
    [AddComponentMenu("")]
    internal class InputResourceAudioCommunicator : MonoBehaviour, IComChannelListener
    {
        private enum MessageType
        {
            /// <summary>
            /// Send a play audio message via sequencer to AudioMaster. Pass an AudioTag instance as the first argument. Optionally pass clip looping as a boolean and the mixer channel as a string for the second and third arguments.
            /// </summary>
            PlayAudio,

            /// <summary>
            /// A message sent back from AudioMaster when the audio following a PlayAudio message is done.
            /// </summary>
            ReturnAudioSource,

            /// <summary>
            /// Stop audio being played on a channel - the channel channel is the first argument. Optionally pass false as a second argument to avoid removing queued play actions from memory.
            /// </summary>
            StopAudio,

            /// <summary>
            /// Clear one or more audio sources in AudioMaster - pass an optional first argument - the AudioSource instance. Second argument is NOT optional and should always be true (it means "get player homes from AudioMaster" as well).
            /// </summary>
            ClearAudioPlayers,
            
            /// <summary>
            /// Play a resource sound via sequencer to AudioMaster. Pass an AudioTag array as the first argument and a mixer channel as the second. Optionally pass as the third argument whether or not to automatically loop the resource sound from starting path when it reaches its end.
            /// Optionally pass as the fourth argument the amount of time it takes to fade out the sound if it is stopped. Optionally pass as the fifth argument whether the sound is to be played exclusively
            /// (if another sound is already being played on the channel, it should override the other sound).
            /// </summary>
            PlayResourceSoundWithTags,

            /// <summary>
            /// Play a resource sound via sequencer to AudioMaster. Pass a ResourceFilterRules as the first argument and a mixer channel as the second. Optionally pass as the third argument whether or not to automatically loop the resource sound from starting path when it reaches its end.
            /// Optionally pass as the fourth argument the amount of time it takes to fade out the sound if it is stopped. Optionally pass as the fifth argument whether the sound is to be played exclusively
            /// (if another sound is already being played on the channel, it should override the other sound).
            /// </summary>
            PlayResourceSoundWithRules

        }

        private const string CommunicationUser = "InputResourceManager";

        private const string AudioMasterChannelName = "AudioMaster";

        private ComUser comUser;
        private ComChannel comChannel;

        /// <summary>
        /// Holder for the audio source returned by a ComMessage. Only valid for one frame after the message has returned.
        /// </summary>
        private AudioSource playAudioReturnValue = null;

        private static InputResourceAudioCommunicator AudioCommunicatorSingleton;

        /// <summary>
        /// Retrieve the singleton InputResourceAudioCommunicator.
        /// </summary>
        public static InputResourceAudioCommunicator GetAudioCommunicator()
        {
            if (AudioCommunicatorSingleton == null)
            {
                GameObject audioCommunicator = new GameObject("_InputResourceAudioCommunicator");
                audioCommunicator.hideFlags = HideFlags.HideAndDontSave;

                AudioCommunicatorSingleton = audioCommunicator.AddComponent<InputResourceAudioCommunicator>();
            }

            return AudioCommunicatorSingleton;
        }

        /// <summary>
        /// Play the given resource sound rules on the specified channel (AudioMaster must be set up with this channel, and the use of multisource audio mixers is recommended (see the documentation for AudioMaster)).
        /// Optionally specify whether the resource sound should be played exclusively - playing only one sound (or one resource sound at a time).
        /// 
        /// Resource sound rules support playing sound as a sequence - playing them back-to-back, or at a set transition time (crossfading or preemptive sound).
        /// </summary>
        /// <param name="rules"></param>
        /// <param name="channel"></param>
        /// <param name="looping"></param>
        /// <param name="fade"></param>
        /// <param name="playExclusively"></param>
        public void PlayResourceSound(ResourceFilterRules rules, string channel, bool looping = false, float fade = 0f, bool playExclusively = false)
        {
            if (comUser == null || comChannel ==null)
            {
                // Reinitialize all references if the component hasn't been enabled yet.
                OnEnable();
            }

            comChannel.Broadcast(comUser, (int)MessageType.PlayResourceSoundWithRules, rules, channel, looping, fade, playExclusively);
        }

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
        {
            switch((MessageType)messageID)
            {
                case MessageType.ReturnAudioSource:

                    if (args != null && args.Length >= 2)
                    {
                        ComUser messageUser = args[0] as ComUser;
                        AudioSource source = args[1] as AudioSource;

                        if (messageUser != null && messageUser.Equals(comUser))
                        {
                            playAudioReturnValue = source;
                        }
                    }

                    break;
            }
        }

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
        {

        }

        #region Communicator functionality

        /// <summary>
        /// Register in communication channel if component was disabled.
        /// </summary>
        void OnEnable()
        {
            if (comUser == null)
            {
                comUser = Communicator.RegisterUser(CommunicationUser, this);
            }

            if (comChannel == null)
            {
                comChannel = Communicator.FindOrCreateChannel(AudioMasterChannelName);
            }

            if (comUser != null && comChannel != null)
            {
                Communicator.ListenToChannel(comUser, comChannel);
            }
        }

        /// <summary>
        /// Unregister self from communication channel if component was disabled.
        /// </summary>
        void OnDisable()
        {
            if (comChannel != null)
            {
                Communicator.UnlistenToChannel(comUser, comChannel);
                comChannel = null;
            }

            if (comUser != null)
            {
                Communicator.UnregisterUser(comUser);
                comUser = null;
            }
        }

        #endregion

        void OnDestroy()
        {
            if(AudioCommunicatorSingleton == this)
            {
                AudioCommunicatorSingleton = null;
            }
        }
    }
}
