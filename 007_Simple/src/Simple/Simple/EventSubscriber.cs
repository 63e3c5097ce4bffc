using System;
using System.Collections.Generic;
using System.Reflection;
using Utils;

namespace BackendAPI.Simple
{
	/// <summary>
	/// Encapsulates the list of event interfaces for a single event type.
	/// </summary>
	/// <typeparam name="TEvents">The event interface.</typeparam>
	public sealed class EventSubscriber<TEvents> where TEvents : class
	{
		/// <summary>
		/// The event type, this should always be the same as the generic argument but we cache it
		/// this way so we can avoid doing frequent calls to build/cache the type.
		/// </summary>
		private readonly Type eventsType = typeof(TEvents);
		/// <summary>
		/// The list of subscribers for this delegate.
		/// </summary>
		private List<TEvents> subscribers = new List<TEvents>();
		/// <summary>
		/// Dictionary containing cached <see cref="MethodInfo"/> infomation for each event.
		/// </summary>
		private Dictionary<string, MethodInfo> cachedEventMethods = new Dictionary<string, MethodInfo>();
		
		/// <summary>
		/// SyncRoot access to the stored list of subscribers.
		/// </summary>
		private TEvents[] GetSubscribers()
		{
			lock (this.subscribers)
			{
				return this.subscribers.ToArray();
			}
		}
		internal bool InvokeEvent(string eventName, params object[] parameters)
		{
			// Attempt to get the cached method
			MethodInfo methodInfo;
			lock (this.cachedEventMethods)
			{
				if (!this.cachedEventMethods.TryGetValue(eventName, out methodInfo))
				{
					// Not cached yet, attempt to get it from the type using reflection
					methodInfo = this.eventsType.GetMethod(eventName);
					if (methodInfo == null)
						return false;

					// Cache the value for later
					this.cachedEventMethods.Add(eventName, methodInfo);
				}
			}

			TEvents[] subscribers = this.GetSubscribers();
			for (int i = 0; i < subscribers.Length; ++i)
			{
				try
				{
					methodInfo.Invoke(subscribers[i], parameters);
				}
				catch (Exception e)
				{
					Logging.LogException(e);
				}
			}
			return true;
		}

		/// <summary>
		/// Subscribes the delegate to the event.
		/// </summary>
		/// <param name="events">The event that should subscribe.</param>
		public void Subscribe(TEvents events)
		{
			lock (this.subscribers)
			{
				if (!this.subscribers.Contains(events))
				{
					this.subscribers.Add(events);
				}
			}
		}
		/// <summary>
		/// Unsubscribes the delegate from the event.
		/// </summary>
		/// <param name="events">The event that should unsubscribe.</param>
		public void Unsubscribe(TEvents events)
		{
			lock (this.subscribers)
			{
				this.subscribers.Remove(events);
			}
		}
	}
}
