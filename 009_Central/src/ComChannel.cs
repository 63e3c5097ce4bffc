/*
 * A named channel holding its member users, which sends each broadcast to every member except the
 * sender. Membership changes are made through Communicator, which keeps this list and each user's
 * own channel map in step.
 */
using System;
using System.Collections.Generic;

namespace GaldeVio
{
	public sealed class ComChannel
	{
		private readonly string name ;

		private List<ComUser>	users = new List<ComUser>() ;


		public string Name
		{
			get{ return name ; }
		}

		/// <summary>
		/// Returns a copy, so callers cannot change the membership through it.
		/// </summary>
		public ComUser[] Users
		{
			get{ return users.ToArray() ; }
		}

		internal ComChannel(string name)
		{
			this.name = name ;
		}

		/// <summary>
		/// Duplicates are rejected. A false result tells Communicator.ListenToChannel not to add
		/// the channel to the user a second time.
		/// </summary>
		internal bool AddUser(ComUser user)
		{
			if (!users.Contains(user))
			{
				users.Add(user) ;
				return true ;
			}

			return false ;
		}

		internal bool RemoveUser(ComUser user)
		{
			return users.Remove(user) ;
		}

		public void Broadcast(ComUser sender, int messageID, params object[] args)
		{
			if (sender == null)
			{
				throw new ArgumentNullException("sender") ;
			}

			lock (users)
			{
				for (int i = 0; i < users.Count; i++)
				{
					// The sender is matched by reference and does not have to be a member.
					// SendMessageNoCheck is used because this list is itself the membership
					// record.
					if (users[i] != sender)
					{
						users[i].SendMessageNoCheck(this, sender, messageID, args) ;
					}
				}
			}
		}

		public void Broadcast(ComUser sender, string messageName, params object[] args)
		{
			if (sender == null)
			{
				throw new ArgumentNullException("sender") ;
			}

			if (messageName == null)
			{
				throw new ArgumentNullException("messageName") ;
			}

			lock (users)
			{
				for (int i = 0; i < users.Count; i++)
				{
					if (users[i] != sender)
					{
						users[i].SendMessageNoCheck(this, sender, messageName, args) ;
					}
				}
			}
		}

		public override string ToString()
		{
			return name ;
		}
	}
}
