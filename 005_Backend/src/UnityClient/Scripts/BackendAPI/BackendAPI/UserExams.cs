/*
 * Builds authenticated requests against the regional endpoint for listing and submitting a
 * profile's exam results. Each method validates its arguments, creates a typed request and sends a
 * GET query or POST body. It installs a parse callback that stores the typed result or marks the
 * response invalid.
 */
using System;
using BackendAPI.Helpers;
using CalmWeb;
using Utils;

namespace BackendAPI
{
	public static class UserExams
	{
		/// <summary>
		/// Shared value with the progress requests; the weather request uses 90.
		/// </summary>
		private const int UserExamsPriority = 80;

		private static string APIEndpoint
		{
			get
			{
				return Configuration.APIEndpoints.RegionalEndpoint;
			}
		}

		[Request(RequiresAccountAuth = true)]
		public static APIRequest<UserExams.UserExam[]> ListExamResults(Session session, int profileId, DateTime lastUpdated, APIRequest.RequestDoneDelegate<UserExams.UserExam[]> doneAction = null, object userData = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (profileId <= 0)
			{
				throw new ArgumentOutOfRangeException("profileId");
			}
			// Converted to UTC before TimeHelper.DateToUnix, so local and UTC inputs for the same
			// instant send the same query value.
			uint num = TimeHelper.DateToUnix(lastUpdated.ToUniversalTime());
			APIRequest<UserExams.UserExam[]> apiRequest = new APIRequest<UserExams.UserExam[]>(session, doneAction, userData);
			apiRequest.Priority = UserExams.UserExamsPriority;
			QueryData queryData = new QueryData();
			queryData.Add("msg", MsgType.EXAM_LIST_REQ);
			queryData.Add("profileId", profileId);
			queryData.Add("lastUpdated", num);
			apiRequest.MakeGetRequest<JsonObject>(UserExams.APIEndpoint, "userexams/list", queryData, delegate(APIRequest req, IWebRequest InternalReq, JsonObject response)
			{
				UserExams.UserExam[] response2;
				// A reply without an "exams" entry readable as UserExam[] is marked invalid
				// through SetInvalidResponse; the callback returns true in both branches.
				if (response.TryGet<UserExams.UserExam[]>("exams", out response2))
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
		public static APIRequest<UserExams.UserExam> AddExamResult(Session session, int profileId, int courseId, int learningPathIndex, int examId, int score, int[] answers, APIRequest.RequestDoneDelegate<UserExams.UserExam> doneAction = null, object userData = null)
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
			if (examId <= 0)
			{
				throw new ArgumentOutOfRangeException("examId");
			}
			if (score < 0)
			{
				throw new ArgumentOutOfRangeException("score");
			}
			// Answers must hold at least one entry; learningPathIndex and score may be zero, while
			// the ids must be positive.
			if (answers.Length == 0)
			{
				throw new ArgumentException("The answers cannot be empty.", "answers");
			}
			APIRequest<UserExams.UserExam> apiRequest = new APIRequest<UserExams.UserExam>(session, doneAction, userData);
			apiRequest.Priority = UserExams.UserExamsPriority;
			JsonObject body = new JsonObject();
			body.Add("profileId", profileId);
			body.Add("courseId", courseId);
			body.Add("learningPathIndex", learningPathIndex);
			body.Add("examId", examId);
			body.Add("score", score);
			body.Add("answers", answers);
			apiRequest.MakePostRequest<JsonObject>(UserExams.APIEndpoint, "userexams/add", body, null, delegate(APIRequest req, IWebRequest internalReq, JsonObject response)
			{
				DateTime response2;
				// The server contributes only the "created" time; the returned UserExam is rebuilt
				// from the captured arguments, so it echoes what was sent and carries no
				// profileId.
				if (response.TryGet<DateTime>("created", out response2))
				{
					UserExams.UserExam response3 = new UserExams.UserExam(courseId, learningPathIndex, examId, response2, score, answers);
					apiRequest.SetResponse(response3);
				}
				else
				{
					apiRequest.SetInvalidResponse();
				}
				return true;
			});
			return apiRequest;
		}

		/// <summary>
		/// Read-only result record, filled by the internal constructor in this file or converted
		/// from list replies by TryGet.
		/// </summary>
		[Serializable]
		public struct UserExam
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

			public int ExamId
			{
				get
				{
					return this.examId;
				}
			}

			public DateTime Created
			{
				get
				{
					return this.created;
				}
			}

			public int Score
			{
				get
				{
					return this.score;
				}
			}

			public int[] Answers
			{
				get
				{
					return this.answers;
				}
			}

			internal UserExam(int courseId, int learningPathIndex, int examId, DateTime created, int score, int[] answers)
			{
				this.courseId = courseId;
				this.learningPathIndex = learningPathIndex;
				this.examId = examId;
				this.created = created;
				this.score = score;
				this.answers = answers;
			}

			private int courseId;

			private int learningPathIndex;

			private int examId;

			private DateTime created;

			private int score;

			private int[] answers;
		}
	}
}
