/*
 * Builds authenticated requests against the regional endpoint to list, update and clear a
 * profile's course progress. Listing sends a GET query with a parse callback that stores
 * UserProgress[] or marks the response invalid. Update and clear send a POST body with no parse
 * callback and return an untyped request whose doneAction is the only hook for the caller. Each
 * method converts lastUpdated to UTC before TimeHelper.DateToUnix and sets priority 80.
 */
using System;
using BackendAPI.Helpers;
using CalmWeb;
using Utils;

namespace BackendAPI
{
	public static class UserProgresses
	{
		private const int UserProgressesPriority = 80;

		private static string APIEndpoint
		{
			get
			{
				return Configuration.APIEndpoints.RegionalEndpoint;
			}
		}

		[Request(RequiresAccountAuth = true)]
		public static APIRequest<UserProgresses.UserProgress[]> ListProgress(Session session, int profileId, DateTime lastUpdated, APIRequest.RequestDoneDelegate<UserProgresses.UserProgress[]> doneAction = null, object userData = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (profileId <= 0)
			{
				throw new ArgumentOutOfRangeException("profileId");
			}
			// Converted to UTC so local and UTC values for the same instant produce one query
			// value.
			uint num = TimeHelper.DateToUnix(lastUpdated.ToUniversalTime());
			APIRequest<UserProgresses.UserProgress[]> apiRequest = new APIRequest<UserProgresses.UserProgress[]>(session, doneAction, userData);
			apiRequest.Priority = UserProgresses.UserProgressesPriority;
			QueryData queryData = new QueryData();
			queryData.Add("msg", MsgType.PROGRESS_LIST_REQ);
			queryData.Add("profileId", profileId);
			queryData.Add("lastUpdated", num);
			apiRequest.MakeGetRequest<JsonObject>(UserProgresses.APIEndpoint, "userprogresses/list", queryData, delegate(APIRequest req, IWebRequest InternalReq, JsonObject response)
			{
				UserProgresses.UserProgress[] response2;
				// A missing or unreadable "progresses" entry marks the request invalid; the
				// callback returns true in both branches.
				if (response.TryGet<UserProgresses.UserProgress[]>("progresses", out response2))
				{
					apiRequest.SetResponse(response2);
				}
				else
				{
					apiRequest.SetInvalidResponse();
				}
				return true;
			});
			return apiRequest;
		}

		[Request(RequiresAccountAuth = true)]
		public static APIRequest UpdateProgress(Session session, int profileId, DateTime lastUpdated, int courseId, int learningPathIndex, int nodeIndex, int contentId, int version, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (profileId <= 0)
			{
				throw new ArgumentOutOfRangeException("profileId");
			}
			if (courseId <= 0)
			{
				throw new ArgumentOutOfRangeException("courseId");
			}
			if (learningPathIndex < 0)
			{
				throw new ArgumentOutOfRangeException("learningPathIndex");
			}
			if (nodeIndex < 0)
			{
				throw new ArgumentOutOfRangeException("nodeIndex");
			}
			// contentId and the two indices may be zero, but profileId, courseId and version must
			// be positive.
			if (contentId < 0)
			{
				throw new ArgumentOutOfRangeException("contentId");
			}
			if (version <= 0)
			{
				throw new ArgumentOutOfRangeException("version");
			}
			APIRequest apiRequest = new APIRequest(session, doneAction, userData)
			{
				Priority = UserProgresses.UserProgressesPriority
			};
			uint num = TimeHelper.DateToUnix(lastUpdated.ToUniversalTime());
			JsonObject body = new JsonObject();
			body.Add("profileId", profileId);
			body.Add("lastUpdated", num);
			body.Add("courseId", courseId);
			body.Add("learningPathIndex", learningPathIndex);
			// The wire key is "nodeId" although the argument is nodeIndex; UserProgress stores
			// this as its nodeId field and exposes it as NodeIndex.
			body.Add("nodeId", nodeIndex);
			body.Add("contentId", contentId);
			body.Add("version", version);
			// No parse callback is passed, so this method adds no handling of the reply body.
			apiRequest.MakePostRequest<JsonObject>(UserProgresses.APIEndpoint, "userprogresses/update", body, null, null);
			return apiRequest;
		}

		[Request(RequiresAccountAuth = true)]
		public static APIRequest ClearProgress(Session session, int profileId, DateTime lastUpdated, int courseId, int version, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (profileId <= 0)
			{
				throw new ArgumentOutOfRangeException("profileId");
			}
			if (courseId <= 0)
			{
				throw new ArgumentOutOfRangeException("courseId");
			}
			if (version <= 0)
			{
				throw new ArgumentOutOfRangeException("version");
			}
			uint num = TimeHelper.DateToUnix(lastUpdated.ToUniversalTime());
			APIRequest apiRequest = new APIRequest(session, doneAction, userData)
			{
				Priority = UserProgresses.UserProgressesPriority
			};
			// The body names only the profile, time, course and version, with no path, node or
			// content fields.
			JsonObject body = new JsonObject();
			body.Add("profileId", profileId);
			body.Add("lastUpdated", num);
			body.Add("courseId", courseId);
			body.Add("version", version);
			apiRequest.MakePostRequest<JsonObject>(UserProgresses.APIEndpoint, "userprogresses/clear", body, null, null);
			return apiRequest;
		}

		/// <summary>
		/// Read-only progress record, filled by the internal constructor or converted from list
		/// replies by TryGet; NodeIndex returns the nodeId field.
		/// </summary>
		[Serializable]
		public struct UserProgress
		{
			public int CourseId
			{
				get
				{
					return this.courseId;
				}
			}

			public int LearningPathIndex
			{
				get
				{
					return this.learningPathIndex;
				}
			}

			public int NodeIndex
			{
				get
				{
					return this.nodeId;
				}
			}

			public int[] ContentsFinished
			{
				get
				{
					return this.contentsFinished;
				}
			}

			public int Version
			{
				get
				{
					return this.version;
				}
			}

			internal UserProgress(int courseId, int learningPathIndex, int nodeId, int[] contentsFinished, int version)
			{
				this.courseId = courseId;
				this.learningPathIndex = learningPathIndex;
				this.nodeId = nodeId;
				this.contentsFinished = contentsFinished;
				this.version = version;
			}

			private int courseId;

			private int learningPathIndex;

			private int nodeId;

			private int[] contentsFinished;

			private int version;
		}
	}
}
