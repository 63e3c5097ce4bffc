/*
 * Keeps one process-wide listener on a named GaldeVio channel and turns incoming integer message
 * IDs into content playback requests. GetAppSystemCommunicator lazily creates the single instance
 * and registers its user, channel and subscription. Destroy tears these down in reverse order and
 * clears the instance, so a later call builds a fresh one. Messages arrive through the integer
 * overload of the listener interface, which dispatches them to the play and stop handlers.
 */
using System;
using GaldeVio;
using LibraryContent;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LearningLibrary
{
    /// <summary>
    /// Communicates with the app system (GaldeVio).
    /// </summary>
    public class AppSystemCommunicator : IComChannelListener
    {
        /// <summary>
        /// Gets the persistent learning library communicator handle.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static AppSystemCommunicator GetAppSystemCommunicator()
        {
            // Unity calls this once at load because of the attribute, so the channel is open
            // before any scene code asks for it; later calls return the cached instance.
            if (appSystemCommunicatorSingleton == null)
            {
                appSystemCommunicatorSingleton = new AppSystemCommunicator();
                appSystemCommunicatorSingleton.InitializeCommunication();
            }
            return appSystemCommunicatorSingleton;
        }

        /// <summary>
        /// Destroy the persistent learning library communicator.
        /// </summary>
        public static void Destroy()
        {
            if (appSystemCommunicatorSingleton != null)
            {
                // Unlistens and unregisters before clearing the reference, since clearing alone
                // would leave the old user registered and subscribed.
                appSystemCommunicatorSingleton.FinalizeCommunication();
                appSystemCommunicatorSingleton = null;
            }
        }

        /// <summary>
        /// These numeric values must match the integer IDs carried by incoming messages.
        /// </summary>
        private enum MessageType
        {
            PlayContent = 0,
            StopPlayingContent = 1,
        }

        private const string CommunicationUser = "AppSystem";

        private const string AppSystemChannelName = "AppSystem";

        private ComUser comUser;
        private ComChannel comChannel;

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
        {
            // Do nothing (not dealing with string versions of messages).
        }

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
        {
            // IDs outside MessageType are ignored without any log.
            switch (messageID)
            {
                case (int)MessageType.PlayContent:
                    HandlePlayContentMessage(args);
                    break;

                case (int)MessageType.StopPlayingContent:
                    HandleStopPlayingContentMessage();
                    break;
            }
        }

        private void InitializeCommunication()
        {
            // Register user on GaldeVio
            if (comUser == null)
            {
                comUser = Communicator.RegisterUser(CommunicationUser, this);
            }

            // Open a communication channel on GaldeVio
            if (comChannel == null)
            {
                comChannel = Communicator.FindOrCreateChannel(AppSystemChannelName);
            }

            // Start listening to com channel messages from GaldeVio
            if (comUser != null && comChannel != null)
            {
                // Listening needs both handles; if either registration came back null, the object
                // receives nothing.
                Communicator.ListenToChannel(comUser, comChannel);
            }
        }

        private void FinalizeCommunication()
        {
            // Unregister communication channel
            if (comChannel != null)
            {
                // Stops listening while the user is still registered; the user itself is removed
                // below.
                Communicator.UnlistenToChannel(comUser, comChannel);
                comChannel = null;
            }

            // Unregister GaldeVio user
            if (comUser != null)
            {
                Communicator.UnregisterUser(comUser);
                comUser = null;
            }
        }

        private void HandlePlayContentMessage(object[] args)
        {
            // Only a single-argument payload is acted on, and null or longer arrays are dropped
            // silently. Example: args = {5} requests playback of content 5.
            if (args != null && args.Length == 1)
            {
                // A boxed non-int, such as a string or a long, is rejected with a warning instead
                // of being cast.
                if (args[0] is int)
                {
                    int contentID = (int)args[0];
                    ContentPlaybackRequest.IssueContentPlaybackRequest(contentID, true);
                }
                else
                {
                    Debug.LogWarning("Tried to play content on AppSystem, but the asset bundle path to the content was null or empty.");
                }
            }
        }

        private void HandleStopPlayingContentMessage()
        {
            ContentPlaybackRequest.IssueContentExitRequest();
        }

        private static AppSystemCommunicator appSystemCommunicatorSingleton = null;
    }
}
