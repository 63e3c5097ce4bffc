namespace GaldeVio
{

	/// <summary>
	/// IComChannelListener defines an interface for a class that accepts messages
	/// sent across a communication channel, and acts upon the message.
	/// </summary>
	public interface IComChannelListener
	{
		/// <summary>
		/// Called when a message is dispatched to the listener.
		/// </summary>
		/// <param name="channel">The communication channel the message was sent over.</param>
		/// <param name="sender">The sender of the message.</param>
		/// <param name="messageID">The ID of the message.</param>
		/// <param name="args">The arguments</param>
		void OnComMessageReceived( ComChannel channel, ComUser sender, int messageID, object[] args );

		/// <summary>
		/// Called when a message is dispatched to the listener.
		/// </summary>
		/// <param name="channel">The communication channel the message was sent over.</param>
		/// <param name="sender">The sender of the message.</param>
		/// <param name="messageName">Name of the message.</param>
		/// <param name="args">The arguments</param>
		void OnComMessageReceived( ComChannel channel, ComUser sender, string messageName, object[] args );
	}
}
