/*
 * Shows a loading screen object while storybook content loads, driven by "LoadingStarted" and
 * "LoadingFinished" messages on a named communication channel. A ComUser is registered once in
 * Awake. The channel is found or created and listened to on enable, and unlistened on disable.
 * ShowLoadingScreen and HideLoadingScreen are public, so callers can also toggle the screen
 * directly; both do nothing when no screen object is set.
 */
namespace ApplicationUI
{
    using GaldeVio;
    using UnityEngine;

    public class StorybookPlayback : MonoBehaviour, IComChannelListener
    {

        private static string StorybookLoadingChannelName = "LearningLibrary.Content.StorybookLoading";
        private ComChannel storybookLoadingChannel = null;

        private ComUser channelUser = null;

        [SerializeField][Tooltip("Loading screen game object instance.")]
        private GameObject loadingScreen = null;

        private void Awake()
        {
            channelUser = Communicator.RegisterUser("StorybookPlayback", this);
        }

        private void OnEnable()
        {
            // FindOrCreateChannel ensures the channel exists even if no sender has created it yet.
            storybookLoadingChannel = Communicator.FindOrCreateChannel(StorybookLoadingChannelName);         
            Communicator.ListenToChannel(channelUser, StorybookLoadingChannelName);
        }

        private void OnDisable()
        {
            Communicator.UnlistenToChannel(channelUser, storybookLoadingChannel);
            storybookLoadingChannel = null;
        }
 
        public void ShowLoadingScreen()
        {
            if (loadingScreen != null)
            {
                loadingScreen.SetActive(true);
            }
        }

        public void HideLoadingScreen()
        {
            if (loadingScreen != null)
            {
                loadingScreen.SetActive(false);
            }
        }

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
        {
            // Only messages on the stored storybook loading channel reach the name checks, and
            // names other than the two below are ignored.
            if (channel != storybookLoadingChannel)
            {
                return;
            }

            if (string.Equals(messageName, "LoadingStarted"))
            {
                ShowLoadingScreen();
            }

            if (string.Equals(messageName, "LoadingFinished"))
            {
                HideLoadingScreen();
            }
        }

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
        {
            // Integer-ID messages take no action on any channel.
            if (channel != storybookLoadingChannel)
            {
                return;
            }
        }

    }
}
