/*
 * Mirrors exercise loading state onto a loading screen by listening to a named communication
 * channel. OnEnable registers a ComUser once and subscribes it to the channel. OnDisable
 * unsubscribes, unregisters and clears both, so the next enable registers afresh. Each incoming
 * string message is matched by name against a fixed set and forwarded to the progress object or
 * the LoadingScreen. Every target is optional.
 */
namespace ApplicationUI
{
    using GaldeVio;
    using UnityEngine;

    public class ExercisePlayback : MonoBehaviour, IComChannelListener
    {
        private static readonly string ExerciseLoadingChannel = "Application.ExerciseLoadingChannel";
        private static readonly string ExercisePlaybackUser = "ExercisePlayback";
        [SerializeField][Tooltip("Progress loading screen game object.")]
        private GameObject loadingScreenProgress = null;
        [SerializeField][Tooltip("Loading screen behaviour instance.")]
        private LoadingScreen load = null;
        private ComChannel exerciseLoadingChannel = null;
        private ComUser comUser = null;

        private void OnEnable()
        {
            if (comUser == null)
            {
                comUser = Communicator.RegisterUser(ExercisePlaybackUser, this);
            }

            // FindOrCreateChannel lets this start listening before any sender has created the
            // channel.
            exerciseLoadingChannel = Communicator.FindOrCreateChannel(ExerciseLoadingChannel);

            Communicator.ListenToChannel(comUser, exerciseLoadingChannel);
        }

        private void OnDisable()
        {
            Communicator.UnlistenToChannel(comUser, exerciseLoadingChannel);

            exerciseLoadingChannel = null;

            if (comUser != null)
            {
                Communicator.UnregisterUser(comUser);
                comUser = null;
            }
        }

        /// <summary>
        /// Messages from other channels are ignored. The names below are checked one after another
        /// rather than as else branches, but a message can match at most one of them.
        /// </summary>
        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
        {
            if (channel != exerciseLoadingChannel)
            {
                return;
            }

            if (string.Equals(messageName, "LoadingStarted"))
            {
                if (loadingScreenProgress != null)
                {
                    loadingScreenProgress.SetActive(true);
                }
            }

            if (string.Equals(messageName, "LoadingFinished"))
            {
                if (loadingScreenProgress != null)
                {
                    loadingScreenProgress.SetActive(false);
                }
            }

            if (string.Equals(messageName, "LoadingProgress") && load != null && args != null && args.Length > 0)
            {
                // Unboxing requires args[0] to be exactly a boxed float; a boxed double or int
                // would throw InvalidCastException.
                float progress = (float)args[0];
                load.SetProgress(progress);
            }

            if (string.Equals(messageName, "LoadingError"))
            {
                if (load != null)
                {
                    load.SetErrorState(true);
                }
            }

            if (string.Equals(messageName, "LoadingCount"))
            {
                if (load != null && args != null && args.Length > 1)
                {
                    // Both arguments must be boxed ints, current first and then total, for example
                    // (2, 5). With fewer than two arguments this message does nothing.
                    int current = (int)args[0];
                    int total = (int)args[1];
                    load.SetText(current, total);
                }
            }

            if (string.Equals(messageName, "LoadingShowBack"))
            {
                if (load != null)
                {
                    load.ShowBack();
                }
            }

            if (string.Equals(messageName, "LoadingHideBack"))
            {
                if (load != null)
                {
                    load.HideBack();
                }
            }
        }

        /// <summary>
        /// Integer-ID messages are accepted and ignored.
        /// </summary>
        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
        {
        }
    }
}
