/*
 * Base MonoBehaviour that holds a user in the communication system while the component is enabled.
 * OnEnable registers a ComUser under ComName with the component as its fallback listener, then
 * joins each channel in ListenChannels. OnDisable unregisters it, which also removes it from every
 * channel. The listen and broadcast helpers need that user, so while it is disabled they return
 * false or log and drop the message. Messages from other users on the joined channels arrive
 * through the two abstract OnComMessageReceived overloads.
 */
using System ;

using UnityEngine ;

namespace GaldeVio
{
	public abstract class ComBehaviour : MonoBehaviour, IComChannelListener
	{
		private ComUser	user ;


		protected abstract string[] ListenChannels { get ; }
		

		public abstract void OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args) ;

		public abstract void OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args) ;


		/// <summary>
		/// User names must be unique ignoring case. With this default, a second enabled instance of
		/// the same type fails to register, and RegisterUser returns null. Instances that are
		/// active at the same time need distinct names.
		/// </summary>
		protected virtual string ComName
		{
			get{ return GetType().FullName; }
		}



		protected void OnEnable()
		{
			// Returns null when the lowercase name is already registered.
			user = Communicator.RegisterUser(ComName, this) ;
	
			if (user != null)
			{
				// A null array means the component joins no channels at startup.
				string[]	channels = ListenChannels ;

				if (channels != null)
				{
					foreach (string channel in channels)
					{
						ListenToChannel(channel) ;
					}
				}
			}
			else
			{
				Debug.LogError("Unable to register us as a user in the GaldeVio communication system.", this) ;
			}
		}

		protected void OnDisable()
		{
			if (user != null)
			{
				// Unregistering also removes the user from every channel's member list.
				if (!Communicator.UnregisterUser(user))
				{
					Debug.LogError("Unable to unregister us as a user from the GaldeVio communication system.", this) ;
				}

				// Cleared so that the helpers below treat the component as unregistered until the
				// next OnEnable.
				user = null ;
			}
		}

		protected bool ListenToChannel(string channelName)
		{
			if (channelName == null)
			{
				throw new ArgumentNullException("channelName") ;
			}

			// Returns false both when the component is not registered and when it is already on
			// the channel.
			return (user != null) && Communicator.ListenToChannel(user, channelName) ;
		}

		protected bool ListenToChannel(ComChannel channel)
		{
			if (channel == null)
			{
				throw new ArgumentNullException("channel") ;
			}

			return (user != null) && Communicator.ListenToChannel(user, channel) ;
		}

		protected bool UnlistenToChannel(string channelName)
		{
			if (channelName == null)
			{
				throw new ArgumentNullException("channelName") ;
			}

			return (user != null) && Communicator.UnlistenToChannel(user, channelName) ;
		}

		protected bool UnlistenToChannel(ComChannel channel)
		{
			if (channel == null)
			{
				throw new ArgumentNullException("channel") ;
			}

			return (user != null) && Communicator.UnlistenToChannel(user, channel) ;
		}

		public void Broadcast(string channelName, int messageID, params object[] args)
		{
			if (channelName == null)
			{
				throw new ArgumentNullException("channelName") ;
			}

			// Broadcasting by name creates the channel if it does not exist, even when nobody
			// listens to it.
			ComChannel	channel = Communicator.FindOrCreateChannel(channelName) ;

			Broadcast(channel, messageID, args) ;
		}

		public void Broadcast(ComChannel channel, int messageID, params object[] args)
		{
			if (channel == null)
			{
				throw new ArgumentNullException("channel") ;
			}

			if (user != null)
			{
				// ComChannel.Broadcast skips the sender, so the component never receives its own
				// message.
				channel.Broadcast(user, messageID, args) ;
			}
			else
			{
				Debug.LogError("Unable to broadcast a message to the GaldeVio communication system due to not being registered. Message is ignored.", this) ;
			}
		}

		public void Broadcast(string channelName, string messageName, params object[] args)
		{
			if (channelName == null)
			{
				throw new ArgumentNullException("channelName") ;
			}

			ComChannel	channel = Communicator.FindOrCreateChannel(channelName) ;

			Broadcast(channel, messageName, args) ;
		}

		public void Broadcast(ComChannel channel, string messageName, params object[] args)
		{
			if (channel == null)
			{
				throw new ArgumentNullException("channel") ;
			}

			// This check comes before the registration check, so a null name throws even while the
			// component is disabled.
			if (messageName == null)
			{
				throw new ArgumentNullException("messageName") ;
			}

			if (user != null)
			{
				channel.Broadcast(user, messageName, args) ;
			}
			else
			{
				Debug.LogError("Unable to broadcast a message to the GaldeVio communication system due to not being registered. Message is ignored.", this) ;
			}
		}
	}
}
