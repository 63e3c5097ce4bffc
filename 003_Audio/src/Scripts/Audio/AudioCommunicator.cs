/*
 * Bridges requests sent on the Communicator channel named "AudioMaster" to the AudioMaster object,
 * and sends any resulting AudioSource back on that channel. One component lives on a hidden
 * GameObject created on first request. OnEnable registers a user, finds or creates the channel and
 * listens to it, and OnDisable undoes those steps in reverse. Incoming integer message IDs are
 * dispatched to handlers that unpack positional object[] arguments, fill in defaults for missing
 * optional ones and call AudioMaster. Play handlers then broadcast a ReturnAudioSource message
 * pairing the original sender with the AudioSource that was returned.
 */
using UnityEngine;
using GaldeVio;

namespace Audio
{
    // This component will be placed in the scene if anything requires access to the AudioMaster
    internal class AudioCommunicator : MonoBehaviour, IComChannelListener
    {
        // The name for this user on the Communicator
        private const string CommunicationUser = "Audio";

        /// <summary>
        /// Requests and replies both travel on this one channel, which OnEnable finds or creates by
        /// this name, so senders must use the same name.
        /// </summary>
        private const string AudioMasterChannelName = "AudioMaster";

        // A reference to the singleton object for this class
        private static AudioCommunicator AudioCommunicatorSingleton = null;

        // The user for our communication on the Communicator
        private ComUser comUser = null;

        // The channel we will use to send and receive audio message broadcasts
        private ComChannel comChannel = null;

        // An enum describing the types of communication we use
        private enum MessageType
        {
            /// <summary>
            /// These values go over the channel as plain ints in declaration order (PlayAudioClip
            /// is 0, PlayResourceSoundWithRules is 5), so reordering or inserting members changes
            /// the IDs that senders and receivers have to agree on.
            /// </summary>
            PlayAudioClip,
            /// <summary>
            /// This ID is only broadcast by the play handlers below and has no case in the message
            /// switch.
            /// </summary>
            ReturnAudioSource,
            StopAudioSource,
            ClearAudioPlayers,
            PlayResourceSoundWithTags,
            PlayResourceSoundWithRules
        }

        // Used to get and/or create the global, persistent AudioCommunicator
        public static AudioCommunicator GetAudioCommunicator()
        {
            // The first call creates the holder, and later calls return the cached component until
            // OnDestroy clears it.
            if (AudioCommunicatorSingleton == null)
            {
                GameObject AudioCommHolder = new GameObject("_AudioCommunicator");
                // HideAndDontSave keeps the object out of the hierarchy and out of saved scenes,
                // and DontSave objects are not destroyed when a new scene loads.
                AudioCommHolder.hideFlags = HideFlags.HideAndDontSave;

                // AddComponent on an active GameObject runs OnEnable right away, so the component
                // is already registered and listening when it is returned.
                AudioCommunicatorSingleton = AudioCommHolder.AddComponent<AudioCommunicator>();
            }

            return AudioCommunicatorSingleton;
        }

        // ComChannel Listener Interface -----------------------------------------------------

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
        {
            // IDs with no case, including ReturnAudioSource, fall through the switch and are
            // ignored.
            switch (messageID)
            {
                case (int)MessageType.PlayAudioClip:
                {
                    HandlePlayAudioClipMessage(sender, args);
                    break;
                }

                case (int)MessageType.StopAudioSource:
                {
                    HandleStopAudioSourceMessage(args);
                    break;
                }

                case (int)MessageType.ClearAudioPlayers:
                {
                    HandleClearAudioPlayersMessage(args);

                    break;
                }

                case (int)MessageType.PlayResourceSoundWithTags:
                {
                    HandlePlayResourceSoundWithTagsMessage(sender, args);
                    break;
                }

                case (int)MessageType.PlayResourceSoundWithRules:
                {
                    HandlePlayResourceSoundWithRulesMessage(sender, args);
                    break;
                }
            }
        }

        /// <summary>
        /// Messages sent by name rather than by numeric ID are accepted and dropped.
        /// </summary>
        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
        {
        }

        // ComChannel Listener Interface -----------------------------------------------------
        
        private void OnEnable()
        {
            //Register our comuser with the communicator
            if (comUser == null)
            {
                //Register our user with the communicator
                comUser = Communicator.RegisterUser(CommunicationUser, this);
            }

            //Get a channel to start broadcasting messages
            if (comChannel == null)
            {
                // The null checks on both fields keep a repeated OnEnable from registering twice,
                // while OnDisable nulls them so a later enable registers again.
                comChannel = Communicator.FindOrCreateChannel(AudioMasterChannelName);
            }

            //Start listening to messages on that channel
            if (comUser != null && comChannel != null)
            {
                // Listening starts only if both registration and channel lookup produced objects,
                // otherwise no messages reach this component.
                Communicator.ListenToChannel(comUser, comChannel);
            }
        }

        private void OnDisable()
        {
            //Stop listening to this channel
            if (comChannel != null)
            {
                Communicator.UnlistenToChannel(comUser, comChannel);
                // Clearing the field makes the next OnEnable look the channel up again instead of
                // reusing a stale reference.
                comChannel = null;
            }

            //Unregister our user with the communicator
            if (comUser != null)
            {
                Communicator.UnregisterUser(comUser);
                comUser = null;
            }
        }

        private void OnDestroy()
        {
            // Only the cached instance clears the static field, so destroying any other instance
            // leaves the cached reference untouched; after this, the next GetAudioCommunicator
            // call builds a fresh holder.
            if (AudioCommunicatorSingleton == this)
            {
                AudioCommunicatorSingleton = null;
            }
        }

        // Each of this functions processes one message type by routing the parameters from
        // the communication channel to the AudioMaster.
        void HandlePlayAudioClipMessage(ComUser sender, object[] args)
        {
            // With no AudioMaster available the request is dropped with no log and no reply, and
            // the other handlers do the same.
            AudioMaster master = AudioMaster.GetAudioMaster();
            if (master == null)
            {
                return;
            }

            // Expected layout is [0] AudioClip and [1] channel name, followed by optional [2] loop
            // as bool, [3] volume as float and [4] playFromBeginning as bool.
            if (args != null && args.Length >= 2)
            {
                AudioClip clip = args[0] as AudioClip;
                string channelName = args[1] as string;

                bool? loop = null;
                float? volume = null;
                bool? playFromBeginning = null;

                if (args.Length >= 3)
                {
                    // The as-cast yields null for any other boxed type, so for example a boxed int
                    // 1 counts as a missing loop flag rather than true.
                    loop = args[2] as bool?;
                }

                if (args.Length >= 4)
                {
                    volume = args[3] as float?;
                }

                if (args.Length >= 5)
                {
                    playFromBeginning = args[4] as bool?;
                }

                // Optional values are used only when every earlier one also parsed. For {clip,
                // "Music", null, 0.5f}, loop is null, so the 0.5 volume is ignored and the call
                // gets false, 0.0f, false.
                if (clip != null && !string.IsNullOrEmpty(channelName))
                {
                    AudioSource player = null;
                    if (loop != null)
                    {
                        if (volume != null)
                        {
                            if (playFromBeginning != null)
                            {
                                player = master.PlayAudioClip(clip, channelName, (bool)loop, (float)volume, (bool)playFromBeginning);
                            }
                            else
                            {
                                player = master.PlayAudioClip(clip, channelName, (bool)loop, (float)volume, false);
                            }
                        }
                        else
                        {
                            player = master.PlayAudioClip(clip, channelName, (bool)loop, 0.0f, false);
                        }
                    }
                    else
                    {
                        player = master.PlayAudioClip(clip, channelName, false, 0.0f, false);
                    }

                    //Send the AudioSource back
                    if (player != null)
                    {
                        // The reply goes to the whole channel, with the requesting sender first
                        // and the AudioSource second, so a listener can tell which request it
                        // answers.
                        comChannel.Broadcast(comUser, (int)MessageType.ReturnAudioSource, new object[] { sender, player });
                    }
                }
                else
                {
                    // A clip of the wrong type and a null or empty channel name both end here, and
                    // no reply is sent.
                    Debug.LogError("Failed to parse PlayAudioClip message, AudioClip or channel was null, empty or wrong type.");
                }
            }
            else
            {
                Debug.LogError("Failed to parse PlayAudioClip message, not enough parameters.");
            }
        }

        void HandleStopAudioSourceMessage(object[] args)
        {
            AudioMaster master = AudioMaster.GetAudioMaster();
            if (master == null)
            {
                return;
            }

            // Layout is [0] AudioSource and an optional [1] fade time as float. If the fade time
            // is missing or of another type, 0.0f is passed.
            if (args != null && args.Length >= 1)
            {
                AudioSource player = args[0] as AudioSource;
                float? fadeSeconds = null;

                if (args.Length >= 2)
                {
                    fadeSeconds = args[1] as float?;
                }

                // When the AudioSource is null or not an AudioSource, nothing is stopped and only
                // the error below is logged.
                if (player != null)
                {
                    if (fadeSeconds != null)
                    {
                        master.StopAudioSource(player, (float)fadeSeconds);
                    }
                    else
                    {
                        master.StopAudioSource(player, 0.0f);
                    }
                }
                else
                {
                    Debug.LogError("Failed to parse StopAudioSource message, AudioSource was null or wrong type.");
                }
            }
            else
            {
                Debug.LogError("Failed to parse StopAudioSource message, not enough parameters.");
            }
        }

        void HandleClearAudioPlayersMessage(object[] args)
        {
            AudioMaster master = AudioMaster.GetAudioMaster();
            if (master == null)
            {
                return;
            }

            // The fade value must be a boxed float exactly; an int or double, null or empty args,
            // all fall back to 0.0f rather than being rejected, so this message always clears.
            if (args != null && args.Length >= 1 && args[0] is float)
            {
                master.ClearAudioPlayers((float)args[0]);
            }
            else
            {
                master.ClearAudioPlayers(0.0f);
            }
        }

        /// <summary>
        /// Uses the same argument layout and defaulting cascade as the PlayAudioClip handler,
        /// except that [0] is a string array of tags; an empty array still passes the check below.
        /// </summary>
        void HandlePlayResourceSoundWithTagsMessage(ComUser sender, object[] args)
        {
            AudioMaster master = AudioMaster.GetAudioMaster();
            if (master == null)
            {
                return;
            }

            if (args != null && args.Length >= 2)
            {
                string[] tags = args[0] as string[];
                string channelName = args[1] as string;

                bool? loop = null;
                float? volume = null;
                bool? playFromBeginning = null;

                if (args.Length >= 3)
                {
                    loop = args[2] as bool?;
                }

                if (args.Length >= 4)
                {
                    volume = args[3] as float?;
                }

                if (args.Length >= 5)
                {
                    playFromBeginning = args[4] as bool?;
                }

                // Only null or wrong-typed tags are rejected here, and the contents of the array
                // are passed on unchecked.
                if (tags != null && !string.IsNullOrEmpty(channelName))
                {
                    AudioSource player = null;
                    if (loop != null)
                    {
                        if (volume != null)
                        {
                            if (playFromBeginning != null)
                            {
                                player = master.PlayResourceSound(tags, channelName, (bool)loop, (float)volume, (bool)playFromBeginning);
                            }
                            else
                            {
                                player = master.PlayResourceSound(tags, channelName, (bool)loop, (float)volume, false);
                            }
                        }
                        else
                        {
                            player = master.PlayResourceSound(tags, channelName, (bool)loop, 0.0f, false);
                        }
                    }
                    else
                    {
                        player = master.PlayResourceSound(tags, channelName, false, 0.0f, false);
                    }

                    //Send the AudioSource back
                    if (player != null)
                    {
                        // The reply is built the same way as for PlayAudioClip, pairing the
                        // requester with the AudioSource that was returned.
                        comChannel.Broadcast(comUser, (int)MessageType.ReturnAudioSource, new object[] { sender, player });
                    }
                }
                else
                {
                    Debug.LogError("Failed to parse PlayResourceSoundWithTags message, tags or channel was null, empty or wrong type.");
                }
            }
            else
            {
                Debug.LogError("Failed to parse PlayResourceSoundWithTags message, not enough parameters.");
            }
        }

        /// <summary>
        /// Uses the same layout and defaults as the tag-based handler, but [0] must be a
        /// ResourceFilterRules object, and it is passed to the PlayResourceSound overload for
        /// rules.
        /// </summary>
        void HandlePlayResourceSoundWithRulesMessage(ComUser sender, object[] args)
        {
            AudioMaster master = AudioMaster.GetAudioMaster();
            if (master == null)
            {
                return;
            }

            if (args != null && args.Length >= 2)
            {
                ResourceManager.Rules.ResourceFilterRules rules = args[0] as ResourceManager.Rules.ResourceFilterRules;
                string channelName = args[1] as string;

                bool? loop = null;
                float? volume = null;
                bool? playFromBeginning = null;

                if (args.Length >= 3)
                {
                    loop = args[2] as bool?;
                }

                if (args.Length >= 4)
                {
                    volume = args[3] as float?;
                }

                if (args.Length >= 5)
                {
                    playFromBeginning = args[4] as bool?;
                }

                // A rules argument of any other type casts to null and lands in the error branch
                // below.
                if (rules != null && !string.IsNullOrEmpty(channelName))
                {
                    AudioSource player = null;
                    if (loop != null)
                    {
                        if (volume != null)
                        {
                            if (playFromBeginning != null)
                            {
                                player = master.PlayResourceSound(rules, channelName, (bool)loop, (float)volume, (bool)playFromBeginning);
                            }
                            else
                            {
                                player = master.PlayResourceSound(rules, channelName, (bool)loop, (float)volume, false);
                            }
                        }
                        else
                        {
                            player = master.PlayResourceSound(rules, channelName, (bool)loop, 0.0f, false);
                        }
                    }
                    else
                    {
                        player = master.PlayResourceSound(rules, channelName, false, 0.0f, false);
                    }

                    //Send the AudioSource back
                    if (player != null)
                    {
                        // The reply is sent only when AudioMaster returned an AudioSource, so a
                        // requester gets no message when nothing matched or nothing played.
                        comChannel.Broadcast(comUser, (int)MessageType.ReturnAudioSource, new object[] { sender, player });
                    }
                }
                else
                {
                    Debug.LogError("Failed to parse PlayResourceSoundWithRules message, rules or channel was null, empty or wrong type.");
                }
            }
            else
            {
                Debug.LogError("Failed to parse PlayResourceSoundWithRules message, not enough parameters.");
            }
        }
    }
}
