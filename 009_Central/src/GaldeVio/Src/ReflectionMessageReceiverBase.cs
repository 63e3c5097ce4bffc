/*
 * Base for receivers that wrap a method found on an attributed class. ChannelListener calls either
 * the ID overload or the name overload for each message.
 */
using System.Reflection;
using UnityEngine;

namespace GaldeVio
{
	internal abstract class ReflectionMessageReceiverBase
	{
		protected readonly MethodInfo methodInfo ;

		internal ReflectionMessageReceiverBase(MethodInfo methodInfo)
		{
			this.methodInfo = methodInfo ;
		}

		internal abstract void OnMessageReceived(ComUser sender, int messageID, object[] args) ;

		internal abstract void OnMessageReceived(ComUser sender, string messageName, object[] args) ;
	}
}
