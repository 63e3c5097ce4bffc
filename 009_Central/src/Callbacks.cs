/*
 * Attributes that mark methods as message receivers on a named channel, and classes as users of
 * the communication system. Every method attribute carries a channel name. The optimized and named
 * kinds add the int ID or string name they answer to, and the two "any" kinds take every message
 * of their kind on the channel. ComUser and Communicator read these values by reflection, looking
 * up the property names held in the *PropertyName constants, so each constant must keep matching
 * its property.
 */
using System ;

using UnityEngine ;

namespace GaldeVio
{
	namespace Callbacks
	{
		[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
		public abstract class CentralMessageAttribute : PreserveAttribute
		{
			/// <summary>
			/// ComUser.AddReceiverMethod uses this string to read the channel from any attribute
			/// derived from this class.
			/// </summary>
			public const string ChannelNamePropertyName = "ChannelName" ;

			private readonly string channelName ;

			[Preserve]
			public string ChannelName
			{
				get{ return channelName ; }
			}

			public CentralMessageAttribute(string channelName)
			: base()
			{
				this.channelName = channelName ;
			}
		}


		[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
		public sealed class CentralOptimizedMessageAttribute : CentralMessageAttribute
		{
			/// <summary>
			/// ChannelListener reads this property and keys its receivers by the value. A second
			/// method with the same ID on the same channel makes Dictionary.Add throw.
			/// </summary>
			public const string MessageIDPropertyName = "MessageID" ;

			private readonly int messageID ;

			[Preserve]
			public int MessageID
			{
				get{ return messageID ; }
			}

			public CentralOptimizedMessageAttribute(string channelName, int messageID)
			: base(channelName)
			{
				this.messageID = messageID ;
			}
		}

		[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
		public sealed class CentralNamedMessageAttribute : CentralMessageAttribute
		{
			/// <summary>
			/// Read by ChannelListener as a dictionary key, so names are compared case-sensitively
			/// and must be unique per channel.
			/// </summary>
			public const string MessageNamePropertyName = "MessageName" ;

			private readonly string messageName ;

			[Preserve]
			public string MessageName
			{
				get{ return messageName ; }
			}

			public CentralNamedMessageAttribute(string channelName, string messageName)
			: base(channelName)
			{
				this.messageName = messageName ;
			}
		}

		/// <summary>
		/// A method with this attribute runs for every int-ID message on its channel, before any
		/// ID-specific receiver. The message still counts as unhandled afterwards.
		/// </summary>
		[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
		public sealed class CentralAnyOptimizedMessageAttribute : CentralMessageAttribute
		{
			public CentralAnyOptimizedMessageAttribute(string channelName)
			: base(channelName)
			{}
		}

		[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
		public sealed class CentralAnyNamedMessageAttribute : CentralMessageAttribute
		{
			public CentralAnyNamedMessageAttribute(string channelName)
			: base(channelName)
			{}
		}

		/// <summary>
		/// Communicator.InitializeCommunicators registers one ComUser under UserName for each class
		/// with this attribute. A name already taken, in any casing, is logged and skipped.
		/// </summary>
		[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
		public sealed class CentralUserAttribute : PreserveAttribute
		{
			public const string UserNamePropertyName = "UserName" ;

			private readonly string	userName;

			[Preserve]
			public string UserName
			{
				get{ return userName ; }
			}

			public CentralUserAttribute(string userName)
			: base()
			{
				this.userName = userName ;
			}
		}
	}
}
