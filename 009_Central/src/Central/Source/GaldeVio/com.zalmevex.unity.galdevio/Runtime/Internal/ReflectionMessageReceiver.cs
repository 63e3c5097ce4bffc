/*
 * Dispatches a message to one static method whose first parameter receives the sender's name and
 * whose remaining parameters receive the message arguments, converted to their declared types.
 * Both overrides drop the message ID or name and go through the shared private method. Parameter
 * types are cached at construction, and one argument array is reused under a lock on methodInfo.
 */
using System;
using System.Reflection;
using Debug = UnityEngine.Debug;

namespace GaldeVio
{

	/// <summary>
	/// ReflectionMessageReceiver receives and dispatches messages to the target type/method.
	/// </summary>
	internal sealed class ReflectionMessageReceiver : ReflectionMessageReceiverBase
	{
		#region Private Fields

		private readonly Type[] parameterTypes;
		private readonly object[] methodArguments;

		#endregion


		#region Construction

		internal ReflectionMessageReceiver( MethodInfo methodInfo )
			: base( methodInfo )
		{
			ParameterInfo[] parameters = methodInfo.GetParameters();

			// The method's first parameter takes the sender name, so parameterTypes is shifted by
			// one: parameterTypes[i] describes methodArguments[i + 1].
			parameterTypes = new Type[parameters.Length - 1];
			methodArguments = new object[parameters.Length];

			for( int i = 1; i < parameters.Length; i++ )
				parameterTypes[i - 1] = parameters[i].ParameterType;
		}

		#endregion


		#region ReflectionMessageReceiverBase Implementation

		internal override void OnMessageReceived( ComUser sender, int messageID, object[] args )
		{
			OnMessageReceived( sender, args );
		}

		internal override void OnMessageReceived( ComUser sender, string messageName, object[] args )
		{
			OnMessageReceived( sender, args );
		}

		#endregion



		#region Private Methods

		private void OnMessageReceived( ComUser sender, object[] args )
		{
			try
			{
				// Extra message arguments are ignored, and missing ones get defaults below. For
				// example, three args and a method (string, int) give count 1, so only args[0] is
				// used.
				int count = Math.Min( args.Length, parameterTypes.Length );

				lock( methodInfo )
				{
					methodArguments[0] = sender.Name;

					// Convert the arguments
					for( int i = 0; i < count; i++ )
					{
						// A null argument becomes the type's default (0 for int, null for
						// reference types) instead of going to Convert.ChangeType.
						if( args[i] != null )
							methodArguments[i + 1] = Convert.ChangeType( args[i], parameterTypes[i] );
						else 
							methodArguments[i + 1] = ReflectionHelper.GetDefaultValue( parameterTypes[i] );
					}

					// Fill in default arguments
					for( int i = count; i < parameterTypes.Length; i++ )
						methodArguments[i + 1] = ReflectionHelper.GetDefaultValue( parameterTypes[i] );

					// Invoke the message receive method
					methodInfo.Invoke( null, methodArguments );
				}
			}
			catch( Exception ex )
			{
				// Rebuilds the signature the incoming arguments would match, with the sender name
				// first and nulls shown as object, so it can be logged. For example, args {5, "x"}
				// give "System.Void (System.String, System.Int32, System.String, ...)".
				var parameters = new Type[args.Length + 1];
				parameters[0] = typeof( string );

				for( int i = 0; i < args.Length; i++ )
					parameters[i + 1] = args[i] != null ? args[i].GetType() : typeof( object );

				string signature = ReflectionHelper.GetMethodSignature( typeof( void ), parameters, true );

				Debug.LogErrorFormat( "Unable to invoke Central message receiver method [{0}] on type [{1}].\nExpected a method signature: {2}\nPlease note that parameters can be automatically converted too, if supported.", 
					methodInfo.Name, methodInfo.DeclaringType.FullName, signature );

				// Output exception
				Debug.LogException( ex );
			}
		}

		#endregion
	}
}
