/*
 * Static registry of users and channels. Users are kept in a list indexed by ID, with freed IDs
 * queued for reuse, plus a map from lowercase name. Channels are kept in a list plus a map from
 * lowercase name, so lookups ignore case while each Name keeps its original casing. Joining or
 * leaving updates both the channel's member list and the user's channel map. At load,
 * InitializeCommunicators runs the static constructors of CommunicationInitializer classes, then
 * registers each CentralUser class and wires up its attributed methods.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GaldeVio
{
	public static class Communicator
	{
		private static bool		initialized = false ;

		private static List<ComUser> users = new List<ComUser>() ;
		private static Dictionary<string, ComUser> userMap = new Dictionary<string, ComUser>() ;
		/// <summary>
		/// IDs freed by UnregisterUser, handed out again in first-in, first-out order.
		/// </summary>
		private static Queue<int> emptyUserSlots = new Queue<int>() ;
		private static List<ComChannel> channels = new List<ComChannel>() ;
		private static Dictionary<string, ComChannel> channelMap = new Dictionary<string, ComChannel>() ;


		public static ComUser RegisterUser(string name, IComChannelListener listener)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name") ;
			}

			ComUser		result	= null ;

			// ToLower uses the current culture, so the map keys depend on it.
			string	nameLower = name.ToLower() ;

			// Locks are taken in the order users, then userMap, the same order UnregisterUser
			// uses.
			lock (users)
			{
				lock (userMap)
				{
					if (!userMap.ContainsKey(nameLower))
					{
						// For example, with users at slots 0, 1 and 2, unregistering slot 1 sets
						// it to null and queues 1. The next registration gets ID 1 and overwrites
						// users[1]. With the queue then empty, the registration after that gets ID
						// 3, which equals Count, and is appended.
						int		id = FindEmptyUserSlot() ;

						if (id == -1)
						{
							id = users.Count ;
						}

						result = new ComUser(id, name, listener) ;

						userMap.Add(nameLower, result) ;

						if (id < users.Count)
						{
							users[id] = result ;
						}
						else
						{
							users.Add(result) ;
						}
					}
				}
			}

			// Returns null when the name is taken in any casing, so "Foo" and "foo" conflict.
			return result ;
		}

		public static bool UnregisterUser(ComUser user)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user") ;
			}

			int		id = user.ID ;

			lock (users)
			{
				// A second call for the same user finds the slot null and returns false.
				if ((id >= 0) && (id < users.Count) && (users[id] != null))
				{
					string	nameLower = users[id].Name.ToLower() ;

					users[id] = null ;

					lock (userMap)
					{
						userMap.Remove(nameLower) ;
					}

					lock (channels)
					{
						for (int i = 0; i < channels.Count; i++)
						{
							// Removes the user from every channel's member list, so no later
							// broadcast reaches it.
							channels[i].RemoveUser(user) ;
						}
					}

					lock (emptyUserSlots)
					{
						emptyUserSlots.Enqueue(id) ;
					}

					return true ;
				}
			}

			return false ;
		}

		public static ComUser FindUserByName(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name") ;
			}

			string	nameLower = name.ToLower() ;

			lock (userMap)
			{
				ComUser	result ;

				if (userMap.TryGetValue(nameLower, out result))
				{
					return result ;
				}
			}

			return null ;
		}

		/// <summary>
		/// Copies the list without taking its lock.
		/// </summary>
		public static ComChannel[] GetAllChannels()
		{
			return channels.ToArray() ;
		}

		public static ComChannel FindChannel(string channelName)
		{
			if (channelName == null)
			{
				throw new ArgumentNullException("channelName") ;
			}

			string channelLower = channelName.ToLower() ;

			lock (channelMap)
			{
				ComChannel	result ;

				if (channelMap.TryGetValue(channelLower, out result))
				{
					return result ;
				}
			}

			return null ;
		}

		/// <summary>
		/// The channelMap lock is held across both the lookup and the insert, so concurrent calls
		/// with names that differ only in case get one shared channel.
		/// </summary>
		public static ComChannel FindOrCreateChannel(string channelName)
		{
			if (channelName == null)
			{
				throw new ArgumentNullException("channelName") ;
			}

			string channelLower = channelName.ToLower() ;

			lock (channelMap)
			{
				ComChannel	result ;

				if (channelMap.TryGetValue(channelLower, out result))
				{
					return result ;
				}

				lock (channels)
				{
					result = new ComChannel(channelName) ;

					channels.Add(result) ;

					channelMap.Add(channelLower, result) ;

					return result ;
				}
			}
		}

		public static bool ListenToChannel(ComUser user, string channelName)
		{
			return ListenToChannel(user, channelName, null) ;
		}

		/// <summary>
		/// A non-null listener becomes this channel's per-channel listener. It then handles the
		/// channel's messages before the user-level listener can.
		/// </summary>
		public static bool ListenToChannel(ComUser user, string channelName, IComChannelListener listener)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user") ;
			}

			if (channelName == null)
			{
				throw new ArgumentNullException("channelName") ;
			}

			ComChannel	channel = FindOrCreateChannel(channelName) ;

			return ListenToChannel(user, channel, listener) ;
		}

		public static bool ListenToChannel(ComUser user, ComChannel channel)
		{
			return ListenToChannel(user, channel, null) ;
		}

		public static bool ListenToChannel(ComUser user, ComChannel channel, IComChannelListener listener)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user") ;
			}

			if (channel == null)
			{
				throw new ArgumentNullException("channel") ;
			}

			// For an existing member, the user side is left untouched and the listener argument is
			// ignored.
			bool	added = channel.AddUser(user) ;

			if (added)
			{
				user.AddChannel(channel, listener) ;
			}

			return added ;
		}

		public static bool UnlistenToChannel(ComUser user, string channelName)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user") ;
			}

			if (channelName == null)
			{
				throw new ArgumentNullException("channelName") ;
			}

			// Looks the channel up without creating it, so an unknown name returns false.
			ComChannel	channel = FindChannel(channelName) ;

			if (channel != null)
			{
				return UnlistenToChannel(user, channel) ;
			}

			return false ;
		}

		public static bool UnlistenToChannel(ComUser user, ComChannel channel)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user") ;
			}

			if (channel == null)
			{
				throw new ArgumentNullException("channel") ;
			}

			bool	removed = channel.RemoveUser(user) ;

			if (removed)
			{
				user.RemoveChannel(channel) ;
			}

			return removed ;
		}

		private static int FindEmptyUserSlot()
		{
			lock (emptyUserSlots)
			{
				if (emptyUserSlots.Count > 0)
				{
					return emptyUserSlots.Dequeue() ;
				}
			}

			return -1 ;
		}

		/// <summary>
		/// Unity calls this at runtime load. The flag makes any later call, including one from
		/// InitializeFromEditor, do nothing.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		private static void InitializeCommunicators()
		{
			if (initialized)
			{
				return ;
			}

			initialized = true ;

			// Find all types that require initialization...
			{
				Type[]	communicationInitializers = ReflectionHelper.GetClasses<CommunicationInitializerAttribute>(true) ;

				for (int i = 0; i < communicationInitializers.Length; i++)
				{
					try
					{
						// RunClassConstructor runs each static constructor at most once. A failure
						// is logged for that type and the loop continues.
						System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(communicationInitializers[i].TypeHandle) ;
					}
					catch (Exception exception)
					{
						Debug.LogErrorFormat("Unable to initialize type with GaldeVio: {0}", communicationInitializers[i].FullName) ;
						Debug.LogException(exception) ;
					}
				}
			}

			// User classes are registered after all initializers have run.
			Type[]	userTypes = ReflectionHelper.GetClasses<GaldeVio.Callbacks.CentralUserAttribute>(true) ;

			foreach (Type type in userTypes)
			{
				object[]	allAttributes = type.GetCustomAttributes(false) ;

				object		attribute = ReflectionHelper.GetAttributeWithName(allAttributes, typeof(GaldeVio.Callbacks.CentralUserAttribute).Name, false) ;

				if (attribute != null)
				{
					string	userName ;

					if (ReflectionHelper.TryGetPropertyValue(attribute, GaldeVio.Callbacks.CentralUserAttribute.UserNamePropertyName, out userName))
					{
						// Registered with no fallback listener, so messages that no attributed
						// method handles are not delivered anywhere.
						ComUser	user = RegisterUser(userName, null) ;

						if (user != null)
						{
							user.InitializeReflectionReceivers(type) ;
						}
						else
						{
							Debug.LogErrorFormat("Unable to register user [{0}] since it was already registered.\nRegistration from type: {1}", userName, type.FullName) ;
						}
					}
				}
			}
		}

		/// <summary>
		/// Entry point for editor code. It shares the same one-time guard.
		/// </summary>
		internal static void InitializeFromEditor()
		{
			InitializeCommunicators() ;
		}
	}
}
