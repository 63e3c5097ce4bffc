using System;
using CalmScript;

namespace BackendAPI.ScriptingNodes
{
	/// <summary>
	/// Base for actions that execute an API request.
	/// </summary>
	abstract class APIRequestScriptAction : ScriptAction
	{
		[ScriptPort("successful", "If this request was successful.")]
		OutputPort<bool> successful = new OutputPort<bool>();

		[ScriptPort("error", "Any error key returned for the request, only present on failed requests (doesn't have to be).")]
		OutputPort<string> error = new OutputPort<string>();

		[ScriptPort("errorValue", "Any error value returned for the request, only present on failed requests (doesn't have to be).")]
		OutputPort<long> errorValue = new OutputPort<long>();

		[ScriptPort("exception", "Any exception thrown when executing this request, only present on failed requests (doesn't have to be).")]
		OutputPort<Exception> exception = new OutputPort<Exception>();

		[ScriptPort("onSuccess", "Occurs when this request succeedes.")]
		TriggerPort onSuccess = new TriggerPort();

		[ScriptPort("onFailure", "Occurs when this request fails.")]
		TriggerPort onFailure = new TriggerPort();


		APIRequest executingRequest;
		bool isExecutingResult;

		/// <summary>
		/// Called to execute the API request.
		/// </summary>
		/// <returns>The request to execute; a null request is treated as a failure.</returns>
		protected abstract APIRequest ExecuteRequest();

		// Hooks up to the trigger ports.
		protected override void OnInit(bool stage)
		{
			if (stage)
			{
				this.executingRequest = null;
				this.isExecutingResult = false;
				this.onSuccess.Completed += this.OnTriggerCompleted;
				this.onFailure.Completed += this.OnTriggerCompleted;
			}

			base.OnInit(stage);
		}

		// Unhooks from the trigger ports.
		protected override void OnDeinit(bool stage)
		{
			if (stage)
			{
				this.executingRequest = null;
				this.isExecutingResult = false;
				this.onSuccess.Completed -= this.OnTriggerCompleted;
				this.onFailure.Completed -= this.OnTriggerCompleted;
			}

			base.OnDeinit(stage);
		}

		// Executes the request.
		protected override void OnExecuted()
		{
			// Reset ports.
			this.successful.Value = false;
			this.error.Value = null;
			this.errorValue.Value = 0;
			this.exception.Value = null;
			this.executingRequest = null;
			this.isExecutingResult = false;

			try
			{
				// Execute request.
				APIRequest request = this.ExecuteRequest();
				if (request != null)
				{
					// Have to wait for result first.
					this.executingRequest = request;
					return;
				}

				// Complete request.
				this.isExecutingResult = true;
				this.onFailure.Trigger(this.CurrentExecutor);
			}
			catch (Exception ex)
			{
				// Store exception.
				this.exception.Value = ex;

				// Complete request.
				this.isExecutingResult = true;
				this.onFailure.Trigger(this.CurrentExecutor);
			}
		}

		// Updates the executing request.
		public override void Update(float dt)
		{
			// Are we executing a result?
			if (this.isExecutingResult)
			{
				// Wait for result to complete execution.
				return;
			}

			// Is request completed?
			if (this.executingRequest != null)
			{
				if (this.executingRequest.IsDone)
				{
					// Assign variables.
					bool successful = this.executingRequest.IsSuccessful;
					this.successful.Value = successful;
					this.error.Value = this.executingRequest.Error;
					if (this.executingRequest.ErrorValue != null)
					{
						this.errorValue.Value = (long)this.executingRequest.ErrorValue;
					}
					else
					{
						this.errorValue.Value = 0;
					}
					this.exception.Value = this.executingRequest.Exception;

					// Allow subclasses to handle request.
					this.OnRequestDone(this.executingRequest);

					// Reset request.
					this.executingRequest = null;

					// Complete request.
					this.isExecutingResult = true;
					if (successful)
					{
						this.onSuccess.Trigger(this.CurrentExecutor);
					}
					else
					{
						this.onFailure.Trigger(this.CurrentExecutor);
					}
				}
			}
			else
			{
				// Reset ports since the request was dropped.
				this.successful.Value = false;
				this.error.Value = null;
				this.errorValue.Value = 0;
				this.exception.Value = null;

				// Complete request.
				this.isExecutingResult = true;
				this.onFailure.Trigger(this.CurrentExecutor);
			}
		}

		// Occurs when a trigger port completed execution.
		private void OnTriggerCompleted(TriggerPort port)
		{
			// Set as no longer executing and done.
			this.isExecutingResult = false;
			this.SetAsDone();
		}

		// Called when the request has completed execution to allow subclasses to handle it.
		protected virtual void OnRequestDone(APIRequest request)
		{
		}
	}

	/// <summary>
	/// Action that executes an API request.
	/// </summary>
	abstract class APIRequestScriptAction<T> : APIRequestScriptAction
	{
		[ScriptPort("result", "The request result value.")]
		OutputPort<T> result = new OutputPort<T>();

		// Sets the processed result after the request completes.
		protected override void OnRequestDone(APIRequest request)
		{
			// Set port after the request is done.
			APIRequest<T> resultRequest = request as APIRequest<T>;
			if (resultRequest != null)
			{
				this.result.Value = resultRequest.Response;
			}
			else
			{
				this.result.Value = default(T);
			}
		}
	}
}
