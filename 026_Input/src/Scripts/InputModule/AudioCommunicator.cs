using UnityEngine;
using System;
using GaldeVio;


namespace InputModule
{
	/// <summary>
	/// Marking one of the linked scripts as Singleton will automatically find or create
	/// an instance of this script once it is needed (Lazy Instantiation).
	/// That is why the script does not need to be placed in the scene manually.
	/// </summary>
	[AddComponentMenu("")]
	internal class InputAudioCommunicator : MonoBehaviour, IComChannelListener
	{
		/// <summary>
		/// Tha singleton instance of this script.
		/// Use static method GetAudioComunicator to gain access to this.
		/// </summary>
		private static InputAudioCommunicator AudioCommunicatorSingleton;

		/// <summary>
		/// Gets the audio communicator. Creates one if there is none yet in the scene.
		/// </summary>
		/// <returns>The audio communicator.</returns>
		public static InputAudioCommunicator GetAudioCommunicator()
		{
			if (AudioCommunicatorSingleton == null)
			{
				GameObject go = new GameObject("_InputAudioCommunicator");
				go.hideFlags = HideFlags.HideAndDontSave;
				AudioCommunicatorSingleton = go.AddComponent(typeof(InputAudioCommunicator)) as InputAudioCommunicator;
			}

			return AudioCommunicatorSingleton;
		}

		#region Private Declarations
		/// <summary>
		/// Defines the different Message Tags.
		/// </summary>
		private enum MessageType
		{
			// NOTE the order declared here corresponds to the messageID number used when sending and receive messages.
			PlayAudio,
			ReturnAudioSource,
			StopAudio,
			ClearAudioPlayers,

			PlayResourceSoundWithTags,
			PlayResourceSoundWithRules
		}

		/// <summary>
		/// The name the AudioCommunicator will have.
		/// </summary>
		private const String CommunicationUser = "Input";

		/// <summary>
		/// The name of the master channel.
		/// </summary>
		private const String AudioMasterChannelName = "AudioMaster";

		/// <summary>
		/// The audio master communication user.
		/// </summary>
		private ComUser comUser = null;

		/// <summary>
		/// The transmitting channel.
		/// </summary>
		private ComChannel comChannel = null;
		#endregion

		#region GENERAL FUNCTION MODULES
		/// <summary>
		/// Gets the latest used audio source.
		/// Note that the returned audio clip may not be playing as this function should be used in conjunction with fading out the audio.
		/// </summary>
		/// <returns>A reference to the last used audio source.</returns>
		public AudioSource GetLatestUsedAudioSource()
		{
			AudioSource tempReturnValue = playAudioReturnValue;
			playAudioReturnValue = null;
			return tempReturnValue;
		}

		/// <summary>
		/// Stops the audio.
		/// </summary>
		/// <param name="audioSource">Audio Source.</param>
		/// <param name="fade">Fade factor.</param>
		public void StopAudio(AudioSource audioSource, float fade = 0f)
		{
			if (comUser == null || comChannel == null)
				OnEnable();

			comChannel.Broadcast(comUser, (int) MessageType.StopAudio, new object[] {audioSource, fade});
		}

		/// <summary>
		/// Clears all the Audio Players.
		/// </summary>
		/// <param name="fade">fade out factor.</param>
		public void ClearAudioPlayers(float fade = 0f)
		{
			if (comUser == null || comChannel == null)
				OnEnable();

			comChannel.Broadcast(comUser, (int) MessageType.ClearAudioPlayers, new object[] {fade});
		}
		#endregion

		#region INTERNAL COM MESSAGES HANDLING
		/// <summary>
		/// Handles incomming non-tagged messages.
		/// </summary>
		/// <param name="channel">Channel the message is sent though.</param>
		/// <param name="sender">User that sent the message.</param>
		/// <param name="messageID">Tag for the message.</param>
		/// <param name="args">Passed parameters.</param>
		void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
		{
			MessageType Type = ((MessageType)messageID);
			switch (Type)
			{
				case MessageType.ReturnAudioSource:
					{
						if (args != null && args.Length >= 2)
						{
							ComUser user = args[0] as ComUser;
							AudioSource source = args[1] as AudioSource;

							if (user != null && user.Equals(comUser))
								playAudioReturnValue = source;
						}
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Handle Tagged messages.
		/// </summary>
		/// <param name="channel">Channel.</param>
		/// <param name="sender">Sender.</param>
		/// <param name="messageName">Message name.</param>
		/// <param name="args">Arguments.</param>
		void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
		{
		}
		#endregion

		#region PRIVATE MEMBERS
		/// <summary>
		/// Holds the latest returned value when using the Coms.
		/// </summary>
		private AudioSource playAudioReturnValue = null;

		/// <summary>
		/// Called on start.
		/// </summary>
		private void OnEnable()
		{
			if (comUser == null)
				comUser = Communicator.RegisterUser(CommunicationUser, this);

			if (comChannel == null)
				comChannel = Communicator.FindOrCreateChannel(AudioMasterChannelName);

			if (comUser != null && comChannel != null)
				Communicator.ListenToChannel(comUser, comChannel);
		}

		/// <summary>
		/// Called when finishing this object.
		/// </summary>
		private void OnDisable()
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

		/// <summary>
		/// Cleans it all upp, upon destruction.
		/// </summary>
		private void OnDestroy()
		{
			if (AudioCommunicatorSingleton == this)
				AudioCommunicatorSingleton = null;
		}
		#endregion
	}
}
