/*
 * A registered participant with an ID slot and a name from Communicator, an optional fallback
 * IComChannelListener, and one ChannelListener for each channel it has joined. For classes marked
 * CentralUser, InitializeReflectionReceivers finds the attributed methods, joins each method's
 * channel and stores the method in that channel's ChannelListener. Delivery runs
 * ComChannel.Broadcast, then SendMessageNoCheck, then the ChannelListener (catch-all receivers,
 * then the exact receiver, then the per-channel listener), and finally the user-level listener if
 * the message is still unhandled.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GaldeVio
{
	public sealed class ComUser
	{
		/// <summary>
		/// Index into Communicator's users list. The slot is reused after this user unregisters.
		/// </summary>
		private readonly int id ;
		private readonly string name ;
		/// <summary>
		/// Has one key per joined channel. IsMemberOfChannel treats the presence of a key as
		/// membership.
		/// </summary>
		private readonly Dictionary<ComChannel, ChannelListener> channelListeners = new Dictionary<ComChannel, ChannelListener>();
		/// <summary>
		/// Fallback receiver. It is null for users registered from CentralUser classes.
		/// </summary>
		private readonly IComChannelListener listener;

		public int ID
		{
			get{ return id ; }
		}

		public string Name
		{
			get{ return name ; }
		}

		internal ComUser(int id, string name, IComChannelListener listener)
		{
			this.id = id ;
			this.name = name ;
			this.listener = listener;
		}

		/// <summary>
		/// The channel is joined before the dictionary lookup because ListenToChannel calls
		/// AddChannel, which creates the ChannelListener. If the user is already a member, AddUser
		/// returns false, but the existing entry is still found.
		/// </summary>
		private void AddReceiverMethod(MethodInfo method)
		{
			object[]	allAttributes = method.GetCustomAttributes(false) ;
 
			// The attribute is found by the base class's type name, so any of the four method
			// attributes matches.
			object		attribute = ReflectionHelper.GetAttributeWithName(allAttributes, typeof(GaldeVio.Callbacks.CentralMessageAttribute).Name, true) ;

			if (attribute != null)
			{
				string	channelName ;

				if (ReflectionHelper.TryGetPropertyValue(attribute, GaldeVio.Callbacks.CentralMessageAttribute.ChannelNamePropertyName, out channelName))
				{
					ComChannel	channel		= Communicator.FindOrCreateChannel(channelName) ;

					Communicator.ListenToChannel(this, channel) ;

					ChannelListener	channelListener ;

					if (channelListeners.TryGetValue(channel, out channelListener))
					{
						channelListener.AddReceiverMethod(method) ;
					}
				}
				else
				{
					Debug.LogErrorFormat("Unable to find the {0} property on the attribute: {1}", Callbacks.CentralMessageAttribute.ChannelNamePropertyName, attribute.GetType().FullName) ;
				}
			}
		}

		private void AddReceiverMethods(MethodInfo[] methods)
		{
			for (int i = 0; i < methods.Length; i++)
			{
				AddReceiverMethod(methods[i]) ;
			}
		}

		/// <summary>
		/// Only the first join creates an entry. Communicator calls this only after
		/// ComChannel.AddUser succeeds.
		/// </summary>
		internal void AddChannel(ComChannel channel, IComChannelListener listener)
		{
			lock (channelListeners)
			{
				if (!channelListeners.ContainsKey(channel))
				{
					channelListeners.Add(channel, new ChannelListener(channel, listener)) ;
				}
			}
		}

		internal void RemoveChannel(ComChannel channel)
		{
			lock (channelListeners)
			{
				channelListeners.Remove(channel) ;
			}
		}

		/// <summary>
		/// The four kinds are gathered separately, filtered by signature, then registered in this
		/// order.
		/// </summary>
		internal void InitializeReflectionReceivers(Type type)
		{
			MethodInfo[]	optimizedMessageMethods = ReflectionHelper.GetMethods<Callbacks.CentralOptimizedMessageAttribute>(type) ;
			MethodInfo[]	anyOptimizedMessageMethods = ReflectionHelper.GetMethods<Callbacks.CentralAnyOptimizedMessageAttribute>(type) ;
			MethodInfo[]	namedMessageMethods = ReflectionHelper.GetMethods<Callbacks.CentralNamedMessageAttribute>(type) ;
			MethodInfo[]	anyNamedMessageMethods = ReflectionHelper.GetMethods<Callbacks.CentralAnyNamedMessageAttribute>(type) ;

			// Every filter takes void and string. The catch-all kinds also list the key type (int
			// or string) and object[], which the exact kinds do not.
			optimizedMessageMethods = ReflectionHelper.FilterMethodsByRequirements(optimizedMessageMethods, true, true, typeof(void), typeof(string)) ;
			anyOptimizedMessageMethods = ReflectionHelper.FilterMethodsByRequirements(anyOptimizedMessageMethods, false, true, typeof(void), typeof(string), typeof(int), typeof(object[])) ;
			namedMessageMethods = ReflectionHelper.FilterMethodsByRequirements(namedMessageMethods, true, true, typeof(void), typeof(string)) ;
			anyNamedMessageMethods = ReflectionHelper.FilterMethodsByRequirements(anyNamedMessageMethods, false, true, typeof(void), typeof(string), typeof(string), typeof(object[])) ;

			AddReceiverMethods(optimizedMessageMethods) ;
			AddReceiverMethods(anyOptimizedMessageMethods) ;
			AddReceiverMethods(namedMessageMethods) ;
			AddReceiverMethods(anyNamedMessageMethods) ;
		}

		/// <summary>
		/// Skips the membership check. The result is true when handled, including when the listener
		/// threw, because the exception is only logged.
		/// </summary>
		internal bool SendMessageNoCheck(ComChannel channel, ComUser sender, int messageID, object[] args)
		{
			if (args == null)
			{
				// Receivers never see null arguments.
				args = EmptyArguments ;
			}

			ChannelListener	channelListener ;

			lock (channelListeners)
			{
				// The lock is held while the reflection receivers and the per-channel listener
				// run, and released before the user-level listener.
				if (channelListeners.TryGetValue(channel, out channelListener) && channelListener.OnMessageReceived(sender, messageID, args))
				{
					return true ;
				}
			}
		
			// For example, a ComBehaviour joins with no per-channel listener and no receivers, so
			// ChannelListener returns false and the message reaches the component here.
			if (listener != null)
			{
				try
				{
					listener.OnComMessageReceived(channel, sender, messageID, args);
				}
				catch (Exception exception)
				{
					Debug.LogException (exception);
				}

				return true;
			}

			return false;
		}

		internal bool SendMessageNoCheck(ComChannel channel, ComUser sender, string messageName, object[] args)
		{
			if (args == null)
			{
				args = EmptyArguments ;
			}

			ChannelListener	channelListener ;

			lock (channelListeners)
			{
				if (channelListeners.TryGetValue(channel, out channelListener) && channelListener.OnMessageReceived(sender, messageName, args))
				{
					return true ;
				}
			}

			if (listener != null)
			{
				try
				{
					listener.OnComMessageReceived(channel, sender, messageName, args);
				}
				catch (Exception exception)
				{
					Debug.LogException (exception);
				}

				return true;
			}
			
			return false;
		}

		public bool IsMemberOfChannel(ComChannel channel)
		{
			lock (channelListeners)
			{
				return channelListeners.ContainsKey(channel) ;
			}
		}

		/// <summary>
		/// Public entry point that returns false for a channel the user has not joined, instead of
		/// delivering or throwing.
		/// </summary>
		public bool SendMessage(ComChannel channel, ComUser sender, int messageID, params object[] args)
		{
			if (channel == null)
			{
				throw new ArgumentNullException("channel") ;
			}

			if (sender == null)
			{
				throw new ArgumentNullException("sender") ;
			}

			if (!IsMemberOfChannel(channel))
			{
				return false ;
			}

			return SendMessageNoCheck(channel, sender, messageID, args) ;
		}

		public bool SendMessage(ComChannel channel, ComUser sender, string messageName, params object[] args)
		{
			if (channel == null)
			{
				throw new ArgumentNullException("channel") ;
			}

			if (sender == null)
			{
				throw new ArgumentNullException("sender") ;
			}

			if (messageName == null)
			{
				throw new ArgumentNullException("messageName") ;
			}

			if (!IsMemberOfChannel(channel))
			{
				return false ;
			}
			
			return SendMessageNoCheck(channel, sender, messageName, args) ;
		}

		public override string ToString()
		{
			return name ;
		}

		/// <summary>
		/// Shared by all calls, so a receiver that wrote into args would affect later messages sent
		/// without arguments.
		/// </summary>
		private static readonly object[] EmptyArguments = new object[0] ;


		/// <summary>
		/// Dispatch table for one user on one channel. It holds the receivers built from attributed
		/// methods and an optional per-channel listener.
		/// </summary>
		private class ChannelListener
		{
			private readonly ComChannel channel;
			private readonly IComChannelListener listener;

			private Dictionary<int, ReflectionMessageReceiver>		optimizedReceivers = new Dictionary<int, ReflectionMessageReceiver>() ;
			private Dictionary<string, ReflectionMessageReceiver>	namedReceivers = new Dictionary<string, ReflectionMessageReceiver>() ;
			private List<ReflectionAnyMessageReceiver>				anyOptimizedReceivers = new List<ReflectionAnyMessageReceiver>() ;
			private List<ReflectionAnyMessageReceiver>				anyNamedReceivers = new List<ReflectionAnyMessageReceiver>() ;

			public ChannelListener(ComChannel channel, IComChannelListener listener)
			{
				this.channel = channel;
				this.listener = listener;
			}

			/// <summary>
			/// Only the first attribute found registers the method, checked in the order optimized,
			/// any-optimized, named, any-named.
			/// </summary>
			internal void AddReceiverMethod(MethodInfo methodInfo)
			{
				object[]	allAttributes = methodInfo.GetCustomAttributes(false) ;
 
				object		optimized = ReflectionHelper.GetAttributeWithName(allAttributes, typeof(GaldeVio.Callbacks.CentralOptimizedMessageAttribute).Name, false) ;
				object		anyOptimized = ReflectionHelper.GetAttributeWithName(allAttributes, typeof(GaldeVio.Callbacks.CentralAnyOptimizedMessageAttribute).Name, false) ;
				object		named = ReflectionHelper.GetAttributeWithName(allAttributes, typeof(GaldeVio.Callbacks.CentralNamedMessageAttribute).Name, false) ;
				object		anyNamed = ReflectionHelper.GetAttributeWithName(allAttributes, typeof(GaldeVio.Callbacks.CentralAnyNamedMessageAttribute).Name, false) ;

				if (optimized != null)
				{
					int	value ;

					if (ReflectionHelper.TryGetPropertyValue(optimized, Callbacks.CentralOptimizedMessageAttribute.MessageIDPropertyName, out value))
					{
						// Dictionary.Add throws ArgumentException when another method on this
						// channel already uses the same ID.
						optimizedReceivers.Add(value, new ReflectionMessageReceiver(methodInfo)) ;
					}
					else
					{
						Debug.LogErrorFormat("Could not find the {0} property on attribute: {1}", Callbacks.CentralOptimizedMessageAttribute.MessageIDPropertyName, optimized.GetType().FullName) ;
					}
				}
				else if (anyOptimized != null)
				{
					anyOptimizedReceivers.Add(new ReflectionAnyMessageReceiver(methodInfo)) ;
				}
				else if (named != null)
				{
					string	value ;

					if (ReflectionHelper.TryGetPropertyValue(named, Callbacks.CentralNamedMessageAttribute.MessageNamePropertyName, out value))
					{
						namedReceivers.Add(value, new ReflectionMessageReceiver(methodInfo)) ;
					}
					else
					{
						Debug.LogErrorFormat("Could not find the {0} property on attribute: {1}", Callbacks.CentralNamedMessageAttribute.MessageNamePropertyName, named.GetType().FullName) ;
					}
				}
				else if (anyNamed != null)
				{
					anyNamedReceivers.Add(new ReflectionAnyMessageReceiver(methodInfo)) ;
				}
				else
				{
					Debug.LogErrorFormat("The method [{0}] on type [{1}] did not have any recognized GaldeVio message attributes.", methodInfo.Name, methodInfo.DeclaringType.FullName) ;
				}
			}

			/// <summary>
			/// Catch-all receivers run for every message and do not mark it handled. For example,
			/// ID 5 with only a catch-all receiver runs that receiver, then the per-channel
			/// listener. If there is no listener, the method returns false, so ComUser also calls
			/// its own listener.
			/// </summary>
			internal bool OnMessageReceived(ComUser sender, int messageID, object[] args)
			{
				int	count = anyOptimizedReceivers.Count ;

				for (int i = 0; i < count; i++)
				{
					anyOptimizedReceivers[i].OnMessageReceived(sender, messageID, args) ;
				}

				ReflectionMessageReceiver	receiver ;

				if (optimizedReceivers.TryGetValue(messageID, out receiver))
				{
					receiver.OnMessageReceived(sender, messageID, args) ;
					return true ;
				}
				
				// When present, this per-channel listener handles the message and ComUser skips
				// its user-level listener.
				if (listener != null)
				{
					try
					{
						listener.OnComMessageReceived(channel, sender, messageID, args);
					}
					catch (Exception exception)
					{
						Debug.LogException (exception);
					}

					return true;
				}

				return false ;
			}

			/// <summary>
			/// Same order as the ID overload. Unlike channel and user names, message names match
			/// case-sensitively.
			/// </summary>
			internal bool OnMessageReceived(ComUser sender, string messageName, object[] args)
			{
				int	count = anyNamedReceivers.Count ;

				for (int i = 0; i < count; i++)
				{
					anyNamedReceivers[i].OnMessageReceived(sender, messageName, args) ;
				}
				
				ReflectionMessageReceiver	receiver ;

				if (namedReceivers.TryGetValue(messageName, out receiver))
				{
					receiver.OnMessageReceived(sender, messageName, args) ;
					return true ;
				}

				if (listener != null)
				{
					try
					{
						listener.OnComMessageReceived(channel, sender, messageName, args);
					}
					catch (Exception exception)
					{
						Debug.LogException (exception);
					}

					return true;
				}

				return false ;
			}
		}
	}
}
