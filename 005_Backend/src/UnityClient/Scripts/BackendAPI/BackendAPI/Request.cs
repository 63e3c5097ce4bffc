/*
 * Typed request that holds a response of type T, seeded with an optional default and replaced by
 * parse code through SetResponse. On completion, the stored callback is dispatched through
 * Callbacks.ProcessCallback before the base completion runs.
 */
namespace BackendAPI
{
	public class APIRequest<T> : APIRequest
	{
		public override bool HasResponse
		{
			get
			{
				return true;
			}
		}

		public T Response
		{
			get
			{
				return this.response;
			}
		}

		internal APIRequest(Session session, APIRequest.RequestDoneDelegate<T> doneAction, object userData) : base(session)
		{
			this.doneAction = doneAction;
			this.userData = userData;
		}

		internal APIRequest(Session session, APIRequest.RequestDoneDelegate<T> doneAction, object userData, T defaultResponse) : this(session, doneAction, userData)
		{
			this.response = defaultResponse;
		}

		protected override void OnRequestDone()
		{
			try
			{
				if (this.doneAction != null)
				{
					Callbacks.ProcessCallback<T>(this, this.doneAction, this.userData);
				}
			}
			finally
			{
				// Cleared in finally so both references are released even if dispatch throws, and
				// a repeat completion skips the callback.
				this.doneAction = null;
				this.userData = null;
			}
			base.OnRequestDone();
		}

		internal void SetResponse(T response)
		{
			this.response = response;
		}

		public override object GetResponse()
		{
			return this.response;
		}

		private T response;

		private APIRequest.RequestDoneDelegate<T> doneAction;

		private object userData;
	}
}
