/*
 * Dispatches every message on a channel, whether it arrives by numeric ID or by name, to one
 * static method invoked through reflection. That method receives three arguments: the sender's
 * name, the message ID or name, and the raw argument array. Exceptions from the call are logged
 * and not rethrown.
 */
using System;
using System.Reflection;
using Debug = UnityEngine.Debug;

namespace GaldeVio
{

	/// <summary>
	/// ReflectionAnyMessageReceiver receives and dispatches messages to the target type/method that should receive every message
	/// on a channel regardless of the names of the messages.
	/// </summary>
	internal sealed class ReflectionAnyMessageReceiver : ReflectionMessageReceiverBase
	{
		#region Private Fields

		/// <summary>
		/// One array is reused for every dispatch, so it is only filled and passed to Invoke while
		/// holding the methodInfo lock; otherwise concurrent messages could overwrite each other's
		/// slots.
		/// </summary>
		private readonly object[] methodArguments = new object[3];

		#endregion


		#region Construction

		internal ReflectionAnyMessageReceiver( MethodInfo methodInfo )
			: base( methodInfo )
		{ }

		#endregion


		#region ReflectionMessageReceiverBase Implementation

		internal override void OnMessageReceived( ComUser sender, int messageID, object[] args )
		{
			try
			{
				lock( methodInfo )
				{
					methodArguments[0] = sender.Name;
					methodArguments[1] = messageID;
					methodArguments[2] = args;
					methodInfo.Invoke( null, methodArguments );
				}
			}
			catch( Exception ex )
			{
				Debug.LogException( ex );
			}
		}

		internal override void OnMessageReceived( ComUser sender, string messageName, object[] args )
		{
			try
			{
				lock( methodInfo )
				{
					methodArguments[0] = sender.Name;
					methodArguments[1] = messageName;
					methodArguments[2] = args;
					methodInfo.Invoke( null, methodArguments );
				}
			}
			catch( Exception ex )
			{
				Debug.LogException( ex );
			}
		}

		#endregion
	}
}
