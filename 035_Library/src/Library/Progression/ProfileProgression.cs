/*
 * Keeps one profile's learning progress and exam results in memory, saves them as a JSON file, and
 * pulls and pushes them to the backend. ProfileProgression owns one CourseProgression per course
 * and a list of ExamResults. These nested objects read the owner's ProfileID and call its Save
 * when the server confirms an upload. The public AddProgression and ReportExamResults methods
 * record local changes, mark them unsynchronized, save, then call SynchronizeWithServer. Reload
 * merges the file into memory and starts a sync. The first sync lists server progress and exams,
 * merges them, and only then uploads pending local items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BackendAPI;
using Utils;
using UnityEngine;

namespace LibraryProgression
{
	public sealed class ProfileProgression
	{
		#region Nested Classes
		/// <summary>
		/// Records where one profile stands in one course: a learning path index, a node index
		/// within that path, and the content IDs completed at that node. All of this is stamped
		/// with a version that only grows. Within a version, progress only moves forward; a higher
		/// version replaces everything. The fields marked unsynchronized record what still has to
		/// be sent to the server.
		/// </summary>
		[Serializable]
		public class CourseProgression : ISerializationCallbacks
		{
			#region Constants
			/// <summary>
			/// This is the error string the server returns when the version sent is lower than the
			/// one it holds. The sync callbacks compare req.Error against it.
			/// </summary>
			const string ProgressVersionOutdatedErrorID = "PROGRESS_VERSION_OUTDATED";
			#endregion // Constants


			#region Variables
			/// <summary>
			/// This is the back reference to the owner. SetInfo sets it after construction or
			/// deserialization. ProfileID and the sync callbacks read through it, so SetInfo must
			/// run first.
			/// </summary>
			[NonSerialized]
			private ProfileProgression profileProgression;
			/// <summary>
			/// The course ID is not saved because it is the dictionary key in the save data. Reload
			/// restores it through SetInfo.
			/// </summary>
			[NonSerialized]
			private int courseID;
			private int learningPathIndex;
			private int nodeIndex;
			/// <summary>
			/// This is true while the current path and node position has not been reported to the
			/// server. Forward moves made with addUnsynchronized set it, and a successful node or
			/// content report clears it.
			/// </summary>
			private bool nodeUnsynchronized;
			/// <summary>
			/// This is set when the server rejects a report as an outdated version. While it is
			/// true, Synchronize and SynchronizeCompletedContents return early. A higher incoming
			/// version in AddProgression or Merge resets it, and so does deserialization.
			/// </summary>
			[NonSerialized]
			private bool versionOutdated;
			/// <summary>
			/// The version starts at 1 and Clear bumps it. The server compares it to decide whether
			/// a clear or a report is outdated.
			/// </summary>
			private int version = 1;
			/// <summary>
			/// Holds the content IDs completed at the current node only. Any move to another node,
			/// path or version empties it.
			/// </summary>
			private List<int> contentCompleted = new List<int>();
			private DateTime lastUpdatedDate = DateTime.MinValue;
			/// <summary>
			/// Holds the subset of contentCompleted the server has not confirmed yet. Each entry
			/// becomes one UpdateProgress request.
			/// </summary>
			private List<int> contentUnsynchronized = new List<int>();
			/// <summary>
			/// A value of -1 means no clear is pending. Any other value is the version produced by
			/// Clear that still has to be sent through ClearProgress.
			/// </summary>
			private int unsynchronizedClearVersion = -1;
			/// <summary>
			/// Guards the position and the lists. It is NonSerialized, so OnAfterDeserialize
			/// creates a new one.
			/// </summary>
			[NonSerialized]
			private object syncObj = new object ();
			#endregion // Variables


			#region Properties
			/// <summary>
			/// Reads through the owner, so it fails if SetInfo has not been called.
			/// </summary>
			public int ProfileID
			{
				get { return this.profileProgression.ProfileID; }
			}


			/// <summary>
			/// Gets id of the course this <see cref="CourseProgression"/> data is for.
			/// </summary>
			public int CourseID
			{
				get { return this.courseID; }
			}


			/// <summary>
			/// Gets the index of the <see cref="LearningPath"/> the user has progressed to.
			/// </summary>
			public int LearningPathIndex
			{
				get { return this.learningPathIndex; }
			}


			/// <summary>
			/// Gets the index of <see cref="LearningPathNode"/> in the <see cref="LearningPath"/> the user has progressed to.
			/// </summary>
			public int NodeIndex
			{
				get { return this.nodeIndex; }
			}


			public int Version
			{
				get { return this.version; }
			}


			/// <summary>
			/// Gets an array containing ids of all <see cref="LearningContent"/> the user has completed on the selected
			/// <see cref="LearningPath"/> and <see cref="LearningPathNode"/>.
			/// </summary>
			public int[] ContentCompleted
			{
				// Returns a copy, so callers cannot change the internal list.
				get { return this.contentCompleted.ToArray (); }
			}


			public bool HasSynchronized
			{
				// This is true only when nothing is pending: no unsent node position, no unsent
				// content and no pending clear. SynchronizeCourseProgressWithServer skips courses
				// where it is true.
				get { return !this.nodeUnsynchronized && this.contentUnsynchronized.Count == 0 && this.unsynchronizedClearVersion == -1; }
			}

			public DateTime LastUpdatedDate
			{
				get { return this.lastUpdatedDate; }
			}
			#endregion // Properties


			#region Methods
			void ISerializationCallbacks.OnBeforeSerialize ()
			{
			}


			/// <summary>
			/// The lock object and the outdated flag are not saved, so a freshly loaded course
			/// starts with a new lock and is allowed to sync again.
			/// </summary>
			void ISerializationCallbacks.OnAfterDeserialize ()
			{
				this.versionOutdated = false;
				this.syncObj = new object ();
			}


			/// <summary>
			/// This constructor is internal, and SetInfo must be called before the instance is
			/// used.
			/// </summary>
			internal CourseProgression ()
			{
			}


			internal void SetInfo (ProfileProgression profileProgression, int courseID)
			{
				this.profileProgression = profileProgression;
				this.courseID = courseID;
			}


			/// <summary>
			/// Resets the course to path 0 and node 0 with nothing completed, and starts a new
			/// version. For example, version 1 becomes 2 and unsynchronizedClearVersion becomes 2.
			/// The timestamp set here is the one the clear request later carries.
			/// </summary>
			internal void Clear ()
			{
				lock (this.syncObj)
				{
					// If the course is already at the start with nothing completed, this returns
					// without bumping the version. So clearing an untouched course queues no
					// server request.
					if ((this.learningPathIndex == 0) && (this.nodeIndex == 0) && (this.contentCompleted.Count == 0))
						return;

					this.lastUpdatedDate = DateTime.UtcNow;

					this.learningPathIndex = 0;
					this.nodeIndex = 0;
					++this.version;
					this.contentCompleted.Clear ();
					this.nodeUnsynchronized = false;

					this.contentUnsynchronized.Clear ();
					// Remembers which version to clear on the server. Pending content was dropped
					// above because the clear supersedes it.
					this.unsynchronizedClearVersion = this.version;
				}
			}


			/// <summary>
			/// Moves the course forward and reports whether anything changed. Fields are compared
			/// in the order version, path, node, content. At equal version and path, a later node
			/// resets the content list; a later path resets path and node; a higher version
			/// replaces everything. Anything lower is ignored and returns false, and contentID -1
			/// means no content. Example: at version 3, path 1, node 2, the call (1, 4, 7, 3, true)
			/// moves to node 4 with contents {7}, marks node and content 7 unsynchronized and
			/// returns true. The same call with version 2 returns false.
			/// </summary>
			internal bool AddProgression (int learningPathIndex, int nodeIndex, int contentID, int version, bool addUnsynchronized)
			{
				bool isAdded = false;

				lock (this.syncObj)
				{
					if(version == this.version)
					{
						if (learningPathIndex == this.learningPathIndex)
						{
							if (nodeIndex == this.nodeIndex)
							{
								// With contentID -1 only the position is reported, so nothing
								// changes at the current node.
								if (contentID != -1)
								{
									if (!this.contentCompleted.Contains (contentID))
									{
										isAdded = true;
										this.lastUpdatedDate = DateTime.UtcNow;

										this.contentCompleted.Add (contentID);
										if (addUnsynchronized && !this.contentUnsynchronized.Contains (contentID))
											this.contentUnsynchronized.Add (contentID);
									}
									else
									{
										// A repeat coming from the server (addUnsynchronized
										// false) confirms content that was pending locally, so
										// that content leaves the pending list.
										if (!addUnsynchronized && this.contentUnsynchronized.Contains (contentID))
										{
											this.contentUnsynchronized.Remove (contentID);
										}
									}
								}

							}
							else if (nodeIndex > this.nodeIndex)
							{
								// A later node in the same path empties the completed list,
								// because completion is tracked per node.
								isAdded = true;
								this.lastUpdatedDate = DateTime.UtcNow;

								this.nodeIndex = nodeIndex;
								this.contentCompleted.Clear ();
								if (addUnsynchronized)
									this.nodeUnsynchronized = true;

								this.contentUnsynchronized.Clear ();
								if (contentID != -1)
								{
									this.contentCompleted.Add (contentID);
									if (addUnsynchronized)
										this.contentUnsynchronized.Add (contentID);
								}
							}
						}
						else if (learningPathIndex > this.learningPathIndex)
						{
							// A later path takes the given node index as it is, even when that
							// index is lower than the current node.
							isAdded = true;
							this.lastUpdatedDate = DateTime.UtcNow;

							this.learningPathIndex = learningPathIndex;
							this.nodeIndex = nodeIndex;
							this.contentCompleted.Clear ();
							if (addUnsynchronized)
								this.nodeUnsynchronized = true;

							this.contentUnsynchronized.Clear ();
							if (contentID != -1)
							{
								this.contentCompleted.Add (contentID);
								if (addUnsynchronized)
									this.contentUnsynchronized.Add (contentID);
							}
						}
					}
					else if (version > this.version)
					{
						// A higher version replaces the position even when the new path or node is
						// lower. It also lifts the outdated flag so this course can sync again.
						isAdded = true;
						this.lastUpdatedDate = DateTime.UtcNow;
						this.versionOutdated = false;

						this.learningPathIndex = learningPathIndex;
						this.nodeIndex = nodeIndex;
						this.version = version;
						this.contentCompleted.Clear ();
						if (addUnsynchronized)
							this.nodeUnsynchronized = true;

						this.contentUnsynchronized.Clear ();
						if (contentID != -1)
						{
							this.contentCompleted.Add (contentID);
							if (addUnsynchronized)
								this.contentUnsynchronized.Add (contentID);
						}
					}
				}

				return isAdded;
			}


			/// <summary>
			/// Combines a copy loaded from disk into this one, using the same precedence as
			/// AddProgression. A higher version wins first, then a later path, then a later node;
			/// at the same node the two content lists are unioned. If other is less advanced,
			/// nothing changes and the method returns false.
			/// </summary>
			internal bool Merge (CourseProgression other)
			{
				bool isMerged = false;

				lock (this.syncObj)
				{
					// Same version
					if (other.version == this.version)
					{
						// Same learning path
						if (other.learningPathIndex == this.learningPathIndex)
						{
							// Same node
							if (other.nodeIndex == this.nodeIndex)
							{
								// Merge new contents
								this.nodeUnsynchronized |= other.nodeUnsynchronized;
								// Keeps the later of the two timestamps. Any content actually
								// added below overwrites it with the current time.
								if (other.lastUpdatedDate > this.lastUpdatedDate)
									this.lastUpdatedDate = other.lastUpdatedDate;

								for (int i = 0; i < other.contentCompleted.Count; ++i)
								{
									int contentID = other.contentCompleted[i];
									if (!this.contentCompleted.Contains (contentID))
									{
										isMerged = true;
										this.lastUpdatedDate = DateTime.UtcNow;
										this.contentCompleted.Add (contentID);
										// Merged-in content is marked pending so it gets reported,
										// whether or not other had it pending.
										if (!this.contentUnsynchronized.Contains (contentID))
											this.contentUnsynchronized.Add (contentID);
									}
								}
							}
							// Is the other one advanced ?
							else if (other.nodeIndex > this.nodeIndex)
							{
								// The more advanced side wins outright. Its lists are assigned by
								// reference, so afterwards both instances hold the same list
								// objects.
								isMerged = true;
								this.lastUpdatedDate = other.lastUpdatedDate;

								this.nodeIndex = other.nodeIndex;
								this.contentCompleted = other.contentCompleted;
								this.nodeUnsynchronized = other.nodeUnsynchronized;
								this.contentUnsynchronized = other.contentUnsynchronized;
							}
						}
						// Is the other one advanced
						else if (other.learningPathIndex > this.learningPathIndex)
						{
							isMerged = true;
							this.lastUpdatedDate = other.lastUpdatedDate;

							this.learningPathIndex = other.learningPathIndex;
							this.nodeIndex = other.nodeIndex;
							this.contentCompleted = other.contentCompleted;
							this.nodeUnsynchronized = other.nodeUnsynchronized;
							this.contentUnsynchronized = other.contentUnsynchronized;
						}
					}
					else if (other.version > this.version)
					{
						isMerged = true;
						this.lastUpdatedDate = other.lastUpdatedDate;
						this.versionOutdated = false;

						this.learningPathIndex = other.learningPathIndex;
						this.nodeIndex = other.nodeIndex;
						this.version = other.version;
						this.contentCompleted = other.contentCompleted;
						this.nodeUnsynchronized = other.nodeUnsynchronized;
						this.contentUnsynchronized = other.contentUnsynchronized;
					}
				}

				return isMerged;
			}


			/// <summary>
			/// Uploads this course's pending state. A pending clear goes first, and the content
			/// reports are sent only from its callback, so the server receives the clear before
			/// progress at the new version. Without a pending clear, the content reports go out at
			/// once. Nothing is sent while versionOutdated is set.
			/// </summary>
			internal void Synchronize (Session session)
			{
				if (this.versionOutdated)
					return;

				int profileID = this.profileProgression.ProfileID;

				lock (this.syncObj)
				{
					// Clear
					if (this.unsynchronizedClearVersion != -1)
					{
						UserProgresses.ClearProgress (session, profileID, this.lastUpdatedDate, this.courseID, this.unsynchronizedClearVersion, (APIRequest req, object userData) =>
						{
							if (req.IsSuccessful)
							{
								Debug.LogFormat ("Successfully cleared the user progress for course {0} and profile {1}.", this.courseID, profileID);
								// The clear marker is reset and the content at the new version is
								// sent only after the server accepts the clear.
								this.unsynchronizedClearVersion = -1;
								this.SynchronizeCompletedContents (session);
							}
							else
							{
								// An outdated-version answer means the server already holds a
								// newer version, so the clear is dropped and content sync
								// continues. Any other failure leaves unsynchronizedClearVersion
								// set, so the next Synchronize call sends the clear again.
								if (string.Equals (req.Error, ProgressVersionOutdatedErrorID))
								{
									Debug.LogWarningFormat ("Unable to clear user progress for course {0} and profile {1}, because the progress version was simply outdated.", this.courseID, profileID);
									this.unsynchronizedClearVersion = -1;
									this.SynchronizeCompletedContents (session);
								}
								else if (req.Error != null)
									Debug.LogErrorFormat ("Unable to clear user progress for course {0} and profile {1}. Error received from server: {2}", this.courseID, profileID, req.Error);
								else if (req.Exception != null)
									Debug.LogException (req.Exception);
							}
						}, null);
					}
					else
					{
						this.SynchronizeCompletedContents (session);
					}
				}
			}


			/// <summary>
			/// Sends one UpdateProgress request per pending content ID, each with the current path,
			/// node and version. If no content is pending but the node is, it sends a single
			/// position-only report instead. Each confirmed or outdated content answer removes its
			/// ID from the pending list and saves the profile. Other errors leave the ID pending
			/// for the next sync.
			/// </summary>
			private void SynchronizeCompletedContents (Session session)
			{
				if (this.versionOutdated)
					return;

				int profileID = this.profileProgression.ProfileID;

				lock (this.syncObj)
				{
					int contentCount = this.contentUnsynchronized.Count;
					if (contentCount > 0)
					{
						for (int i = 0; i < contentCount; i++)
						{
							// contentID is declared inside the loop body, so each callback
							// captures its own ID rather than the last one.
							int contentID = this.contentUnsynchronized[i];
							UserProgresses.UpdateProgress (session, profileID, this.lastUpdatedDate, this.courseID, this.learningPathIndex, this.nodeIndex, contentID, this.version, (APIRequest req, object userData) =>
							{
								bool complete = false;

								if (req.IsSuccessful)
								{
									Debug.LogFormat ("Successfully reported user progress for course {0} (content {2}) and profile {1}.", this.courseID, profileID, contentID);
									complete = true;
								}
								else
								{
									if (string.Equals (req.Error, ProgressVersionOutdatedErrorID))
									{
										Debug.LogWarningFormat ("Unable to report user progress for course {0} and profile {1}, because the progress version was simply outdated.", this.courseID, profileID);
										// An outdated answer is treated as complete, so the ID
										// leaves the pending list. versionOutdated then blocks
										// further syncing of this course until a higher version
										// arrives.
										this.versionOutdated = true;
										complete = true;
									}
									else if (req.Error != null)
										Debug.LogErrorFormat ("Unable to report user progress for course {0} and profile {1}. Error received from server: {2}", this.courseID, profileID, req.Error);
									else if (req.Exception != null)
										Debug.LogException (req.Exception);
								}

								if (complete)
								{
									bool changes = false;
									lock (this.syncObj)
									{
										// A confirmed content report also confirms the node
										// position it carried.
										this.nodeUnsynchronized = false;
										changes = this.contentUnsynchronized.Remove (contentID);
									}

									// The profile is saved only when an ID was actually removed,
									// so a repeated callback for the same ID writes nothing.
									if (changes)
									{
										this.profileProgression.isDirty = true;
										this.profileProgression.Save ();
									}
								}
							}, null);
						}
					}
					else if (this.nodeUnsynchronized)
					{
						// This is a position-only report, sent with content ID 0 when no content
						// is pending. Unlike the content reports, success here neither marks the
						// owner dirty nor saves.
						UserProgresses.UpdateProgress (session, profileID, this.lastUpdatedDate, this.courseID, this.learningPathIndex, this.nodeIndex, 0, this.version, (APIRequest req, object userData) =>
						{
							if (req.IsSuccessful)
							{
								Debug.LogFormat ("Successfully reported user progress for course {0} and profile {1}.", this.courseID, profileID);
								this.nodeUnsynchronized = false;
							}
							else
							{
								if (string.Equals (req.Error, ProgressVersionOutdatedErrorID))
								{
									Debug.LogWarningFormat ("Unable to report user progress for course {0} and profile {1}, because the progress version was simply outdated.", this.courseID, profileID);
									this.versionOutdated = true;
								}
								else if (req.Error != null)
									Debug.LogErrorFormat ("Unable to report user progress for course {0} and profile {1}. Error received from server: {2}", this.courseID, profileID, req.Error);
								else if (req.Exception != null)
									Debug.LogException (req.Exception);
							}
						}, null);
					}
				}
			}


			/// <summary>
			/// A node counts as completed only once the user has moved past it, so this overload
			/// never reports the current node as completed. With the position at path 1, node 3:
			/// (1, 2) gives true, (1, 3) false, (0, 9) true and (2, 0) false.
			/// </summary>
			public bool HasCompletedNode (int learningPathIndex, int nodeIndex)
			{
				if (learningPathIndex == this.learningPathIndex)
				{
					if (nodeIndex == this.nodeIndex)
						return false;

					return nodeIndex < this.nodeIndex;
				}

				return learningPathIndex < this.learningPathIndex;
			}


			/// <summary>
			/// Works like the two-argument overload, but the current node counts as completed when
			/// every ID in contentIDs is in contentCompleted. An empty array gives true. Nodes
			/// before the position count as completed whatever contentIDs holds.
			/// </summary>
			public bool HasCompletedNode (int learningPathIndex, int nodeIndex, int[] contentIDs)
			{
				if (learningPathIndex == this.learningPathIndex)
				{
					if (nodeIndex == this.nodeIndex)
					{
						bool hasCompleted = true;

						lock (this.syncObj)
						{
							for (int i = 0; i < contentIDs.Length; i++)
							{
								if (!this.contentCompleted.Contains (contentIDs[i]))
								{
									hasCompleted = false;
									break;
								}
							}
						}

						return hasCompleted;
					}

					return nodeIndex < this.nodeIndex;
				}

				return learningPathIndex < this.learningPathIndex;
			}


			/// <summary>
			/// Content at an earlier node or path counts as completed without checking its ID. The
			/// ID is looked up only at the current node, since contentCompleted holds nothing for
			/// other nodes.
			/// </summary>
			public bool HasCompletedContent (int learningPathIndex, int nodeIndex, int contentID)
			{
				if (learningPathIndex == this.learningPathIndex)
				{
					if (nodeIndex == this.nodeIndex)
					{
						lock (this.syncObj)
						{
							return this.contentCompleted.Contains (contentID);
						}
					}

					return nodeIndex < this.nodeIndex;
				}

				return learningPathIndex < this.learningPathIndex;
			}
			#endregion // Methods
		}


		/// <summary>
		/// Represents one exam attempt: the chosen answers, how many were correct and when it
		/// happened, plus whether the server has stored it. Two results are equal when course,
		/// path, exam content ID and date to the second match, and results are ordered by date.
		/// </summary>
		[Serializable]
		public class ExamResults : IEquatable<ExamResults>, IComparable, IComparable<ExamResults>
		{
			#region Variables
			/// <summary>
			/// Set by SetInfo. Synchronize reads ProfileID through it and calls Save on it.
			/// </summary>
			[NonSerialized]
			private ProfileProgression profileProgression;
			private int courseID;
			private int learningPathIndex;
			private int contentID;
			private int[] answers;
			private int correctCount;
			private DateTime date = DateTime.MinValue;
			/// <summary>
			/// This flag is saved with the result, so a confirmed result is not sent again after a
			/// reload.
			/// </summary>
			private bool synchronized;
			/// <summary>
			/// This flag is not saved, so a result whose request was still in flight at save time
			/// is eligible to be sent again after loading.
			/// </summary>
			[NonSerialized]
			private bool isSynchronizing;
			#endregion // Variables


			#region Properties
			public int CourseID
			{
				get { return this.courseID; }
			}


			public int LearningPathIndex
			{
				get { return this.learningPathIndex; }
			}


			public int ContentID
			{
				get { return this.contentID; }
			}


			public int[] Answers
			{
				get { return this.answers; }
			}


			public int AnswerCount
			{
				get { return this.answers == null ? 0 : this.answers.Length; }
			}


			public int CorrectCount
			{
				get { return this.correctCount; }
			}


			public float CorrectPercentage
			{
				// This is a fraction, not a percentage: 3 correct out of 4 answers gives 0.75.
				get { return (float)this.correctCount / this.AnswerCount; }
			}


			public DateTime Date
			{
				get { return this.date; }
			}


			public bool HasSynchronized
			{
				get { return this.synchronized; }
			}


			public bool IsSynchronizing
			{
				get { return this.isSynchronizing; }
			}


			public bool NeedsSynchronize
			{
				get { return !this.synchronized && !this.isSynchronizing; }
			}
			#endregion // Properties


			#region Methods
			/// <summary>
			/// answers is stored as given. ReportExamResults copies the array before calling this
			/// constructor.
			/// </summary>
			internal ExamResults (int courseID, int learningPathIndex, int contentID, int[] answers, int correctCount, DateTime date, bool synchronized)
			{
				this.courseID = courseID;
				this.learningPathIndex = learningPathIndex;
				this.contentID = contentID;
				this.answers = answers;
				this.correctCount = correctCount;
				this.date = date;
				this.synchronized = synchronized;
			}


			internal void SetInfo (ProfileProgression profileProgression)
			{
				this.profileProgression = profileProgression;
			}


			/// <summary>
			/// Sends this result once. Results already confirmed, or with a request in flight, are
			/// skipped. isSynchronizing is set before the request, so a second call made while the
			/// first is pending does nothing.
			/// </summary>
			internal void Synchronize (Session session)
			{
				if (this.synchronized || this.isSynchronizing)
					return;

				int profileID = this.profileProgression.ProfileID;

				this.isSynchronizing = true;
				UserExams.AddExamResult (session, profileID, this.courseID, this.learningPathIndex, this.contentID, this.correctCount, this.answers, (APIRequest<UserExams.UserExam> req, object userData) =>
				{
					if (req.IsSuccessful)
					{
						UserExams.UserExam result = req.Response;
						this.synchronized = true;
						this.isSynchronizing = false;

						// Make sure date has the same precision as server (second level)
						this.date = result.Created;
						this.profileProgression.isDirty = true;
						this.profileProgression.Save ();

						Debug.LogFormat ("Successfully synchronized exam result for profile {0} (course {1}, learningPath {2}, exam {3}) with score {4}.", profileID, this.courseID, this.learningPathIndex, this.contentID, this.correctCount);
					}
					else
					{
						// Clearing the flag on failure lets the next SynchronizeWithServer pass
						// send the result again.
						this.isSynchronizing = false;
						if (req.Error != null)
							Debug.LogErrorFormat ("Unable to synchronize exam result for profile {0} (exam {1}). Error received from server: {2}", profileID, this.contentID, req.Error);
						else if (req.Exception != null)
							Debug.LogException (req.Exception);
					}
				}, null);
			}


			public int GetAnswer (int index)
			{
				return this.answers[index];
			}


			/// <summary>
			/// Anything that is not an ExamResults, including null, compares as equal (0).
			/// </summary>
			public int CompareTo (object obj)
			{
				if (obj is ExamResults)
					return this.CompareTo (obj as ExamResults);

				return 0;
			}


			public int CompareTo (ExamResults other)
			{
				return this.date.CompareTo (other.date);
			}


			public override bool Equals (object obj)
			{
				return ((obj is ExamResults) && this.Equals (obj as ExamResults));
			}


			/// <summary>
			/// The date is compared only down to the second, which matches the server's precision.
			/// So a local result whose date came back from the server equals the copy the server
			/// lists later. MergeExamResultsFromServer and Reload rely on this through
			/// List.Contains.
			/// </summary>
			public bool Equals (ExamResults other)
			{
				if (other == null)
					return false;

				return this.courseID == other.courseID &&
					this.learningPathIndex == other.learningPathIndex &&
					this.contentID == other.contentID &&
					this.date.Year == other.date.Year &&
					this.date.Month == other.date.Month &&
					this.date.Day == other.date.Day &&
					this.date.Hour == other.date.Hour &&
					this.date.Minute == other.date.Minute &&
					this.date.Second == other.date.Second;
			}


			/// <summary>
			/// Folds the four fields into one value using a fixed seed and multiplier. unchecked
			/// lets the products wrap instead of throwing on overflow.
			/// </summary>
			public override int GetHashCode ()
			{
				const int prime = 32;
				int hash = 24;

				unchecked
				{
					hash = hash * prime + this.courseID.GetHashCode ();
					hash = hash * prime + this.learningPathIndex.GetHashCode ();
					hash = hash * prime + this.contentID.GetHashCode ();
					hash = hash * prime + this.date.GetHashCode ();
				}

				return hash;
			}


			/// <summary>
			/// Returns the result with the highest CorrectPercentage, or null for an empty array.
			/// Because the test is &gt;=, ties go to the later element: for percentages 0.5, 0.8
			/// and 0.8, the third result is returned. A null element throws.
			/// </summary>
			public static ExamResults GetBestResult (ExamResults[] examResults)
			{
				if (examResults == null)
					throw new ArgumentNullException ("examResults");

				float bestCorrectPercentage = float.MinValue;
				ExamResults bestResult = null;
				for (int i = 0; i < examResults.Length; ++i)
				{
					if (examResults[i].CorrectPercentage >= bestCorrectPercentage)
					{
						bestCorrectPercentage = examResults[i].CorrectPercentage;
						bestResult = examResults[i];
					}
				}

				return bestResult;
			}


			/// <summary>
			/// Returns a new array ordered from highest to lowest CorrectPercentage; negating
			/// CompareTo reverses the usual ascending order. List.Sort is not stable, so equal
			/// scores may come out in any order. The input array is left unchanged.
			/// </summary>
			public static ExamResults[] SortResultsByBest (ExamResults[] examResults)
			{
				if (examResults == null)
					throw new ArgumentNullException ("examResults");

				var sorted = new List<ExamResults> (examResults);
				sorted.Sort ((ExamResults x, ExamResults y) => -x.CorrectPercentage.CompareTo (y.CorrectPercentage));

				return sorted.ToArray ();
			}


			/// <summary>
			/// Returns a new array in ascending date order, using CompareTo(ExamResults). The input
			/// array is left unchanged.
			/// </summary>
			public static ExamResults[] SortResultsByDate (ExamResults[] examResults)
			{
				if (examResults == null)
					throw new ArgumentNullException ("examResults");

				var sorted = new List<ExamResults> (examResults);
				sorted.Sort ();

				return sorted.ToArray ();
			}
			#endregion // Methods
		}

		/// <summary>
		/// Defines the shape of the save file. Save fills it with references to the live map and
		/// list, and Reload reads it back.
		/// </summary>
		[Serializable]
		struct ProgressionData
		{
			public Dictionary<int, CourseProgression> courses;
			public List<ExamResults> examResults;
			public DateTime lastFullSynchronize;
		}
		#endregion // Nested Classes


		#region Variable
		private readonly long accountID;
		private readonly int profileID;
		private DateTime lastFullSynchronize = DateTime.MinValue;
		private bool isSynchronizationEnabled;
		private bool hasPerformedFullSynchronize;
		/// <summary>
		/// Holds course IDs in the order they were first added. It backs GetCourseID and
		/// CourseCount, and it must stay in step with courseMap.
		/// </summary>
		private List<int> courseList = new List<int> ();
		private Dictionary<int, CourseProgression> courseMap = new Dictionary<int, CourseProgression> ();
		private List<ExamResults> examResults = new List<ExamResults> ();
		/// <summary>
		/// Guards courseMap, courseList, examResults and isDirty. Each CourseProgression has its
		/// own lock for its lists.
		/// </summary>
		private object syncObj = new object ();
		/// <summary>
		/// Set whenever in-memory data differs from the file. Save writes only when it is true,
		/// then clears it.
		/// </summary>
		private bool isDirty;
		/// <summary>
		/// Marked volatile because request callbacks clear it. While it is true,
		/// SynchronizeWithServer returns at once.
		/// </summary>
		private volatile bool isSynchronizing;
		#endregion // Variables


		#region Properties
		public long AccountID
		{
			get { return this.accountID; }
		}


		public int ProfileID
		{
			get { return this.profileID; }
		}


		/// <summary>
		/// Gets or sets whether the <see cref="ProfileProgression"/> should synchronize its data with the backend or not.
		/// </summary>
		public bool IsSynchronizationEnabled
		{
			get { return this.isSynchronizationEnabled; }
			// Enabling starts a sync immediately. Disabling only makes later SynchronizeWithServer
			// calls return early; nothing already sent is cancelled.
			set
			{
				if (this.isSynchronizationEnabled != value)
				{
					this.isSynchronizationEnabled = value;

					if (this.isSynchronizationEnabled)
						this.SynchronizeWithServer ();
				}
			}
		}


		/// <summary>
		/// Gets the total amount of individual courses the user has progression for. Each individual course may have
		/// multiple <see cref="LearningPath"/>'s and items completed for each.
		/// </summary>
		public int CourseCount
		{
			get { return this.courseList.Count; }
		}

		/// <summary>
		/// Gets the date on which the last full synchronization has taken place.
		/// </summary>
		public DateTime LastFullSynchronizeDate
		{
			get { return this.lastFullSynchronize; }
		}
		#endregion // Properties


		#region Methods
		internal ProfileProgression (long accountID, int profileID)
		{
			this.accountID = accountID;
			this.profileID = profileID;
		}


		/// <summary>
		/// On the first use of a course ID, this creates the course, registers it in both
		/// courseList and courseMap, and marks the profile dirty. The shown callers hold syncObj
		/// around it.
		/// </summary>
		private CourseProgression GetOrCreateCourseProgression (int courseID)
		{
			CourseProgression courseProgression;
			if (!this.courseMap.TryGetValue (courseID, out courseProgression))
			{
				courseProgression = new CourseProgression ();
				courseProgression.SetInfo (this, courseID);
				this.courseList.Add (courseID);
				this.courseMap.Add (courseID, courseProgression);
				this.isDirty = true;
			}

			return courseProgression;
		}


		/// <summary>
		/// Writes the whole course map, the exam list and the last full sync date as JSON,
		/// replacing the file at the path from ProgressionManager. It does nothing when the data is
		/// not dirty, so repeated calls only write after a change.
		/// </summary>
		private void Save ()
		{
			lock (this.syncObj)
			{
				if (!this.isDirty)
					return;

				string path = ProgressionManager.GetProfileProgressionSavePath (this.accountID, this.profileID);
				ProgressionData saveData = new ProgressionData () 
				{
					courses = this.courseMap,
					examResults = this.examResults,
					lastFullSynchronize = this.lastFullSynchronize
				};
				string saveJson = Json.Serialize (saveData, true);

				File.WriteAllText (path, saveJson, Encoding.UTF8);
				this.isDirty = false;
			}
		}


		/// <summary>
		/// Starts a sync only when syncing is enabled, none is running, and the default session is
		/// an account session for this profile's account; otherwise it returns silently. The first
		/// sync lists server progress since lastFullSynchronize and merges it, then lists and
		/// merges exam results, and only then uploads local pending courses and exams. Later syncs
		/// skip the listing and upload straight away.
		/// </summary>
		private void SynchronizeWithServer ()
		{
			if (!this.isSynchronizationEnabled)
				return;

			// Already synchronizing.
			if (this.isSynchronizing)
				return;

			Session session = Session.DefaultSession;
			if (session == null || !session.IsAccountSession)
				return;

			if (session.AccountId != this.accountID)
				return;

			lock (this.syncObj)
			{
				this.isSynchronizing = true;
				if (!this.hasPerformedFullSynchronize)
				{
					// This time is taken before the list request is sent. It becomes
					// lastFullSynchronize only once both lists succeed.
					DateTime requestDate = DateTime.Now;
					UserProgresses.ListProgress (session, this.profileID, this.lastFullSynchronize, (APIRequest<UserProgresses.UserProgress[]> progressReq, object progressUserData) =>
					{
						if (progressReq.IsSuccessful)
						{
							// Server progress is merged before local pending items are uploaded,
							// so the uploads carry whatever version the server reported.
							this.MergeProgressFromServer (progressReq.Response);

							// Synchronize exam results, but only when the course progress was successful
							UserExams.ListExamResults (session, this.profileID, this.lastFullSynchronize, (APIRequest<UserExams.UserExam[]> examsReq, object examsUserData) =>
							{
								if (examsReq.IsSuccessful)
								{
									// The full sync counts as done only after both lists succeed.
									// On any failure, hasPerformedFullSynchronize stays false and
									// the next call lists again.
									this.hasPerformedFullSynchronize = true;
									this.lastFullSynchronize = requestDate;
									this.isDirty = true;
									this.MergeExamResultsFromServer (examsReq.Response);
									this.SynchronizeCourseProgressWithServer (session);
									this.SynchronizeExamResultsWithServer (session);
								}
								else
								{
									if (examsReq.Error != null)
										Debug.LogErrorFormat ("Unable to list exam results for profile {0}. Error received from server: {1}", this.profileID, examsReq.Error);
									else if (examsReq.Exception != null)
										Debug.LogException (examsReq.Exception);
								}

								// The flag is cleared on every path through both callbacks, so a
								// later call can start again.
								this.isSynchronizing = false;
							}, null);
						}
						else
						{
							if (progressReq.Error != null)
								Debug.LogErrorFormat ("Unable to list progress for profile {0}. Error received from server: {1}", this.profileID, progressReq.Error);
							else if (progressReq.Exception != null)
								Debug.LogException (progressReq.Exception);

							this.isSynchronizing = false;
						}
					}, null);
				}
				else
				{
					// After the first full sync, only local pending items are pushed. The flag is
					// cleared right away because nothing here waits for the requests to finish.
					this.SynchronizeCourseProgressWithServer (session);
					this.SynchronizeExamResultsWithServer (session);

					this.isSynchronizing = false;
				}
			}
		}


		private void SynchronizeCourseProgressWithServer (Session session)
		{
			lock (this.syncObj)
			{
				foreach (var entry in this.courseMap)
				{
					// Courses with nothing pending are skipped, so a sync with no local changes
					// sends no course requests.
					if (!entry.Value.HasSynchronized)
						entry.Value.Synchronize (session);
				}
			}
		}


		private void SynchronizeExamResultsWithServer (Session session)
		{
			lock (this.syncObj)
			{
				foreach (var result in this.examResults)
				{
					// Skips results that are confirmed or already being sent.
					if (result.NeedsSynchronize)
						result.Synchronize (session);
				}
			}
		}


		/// <summary>
		/// Feeds each server record through CourseProgression.AddProgression, creating any course
		/// seen for the first time, then saves once afterwards if anything changed. Example: a
		/// record for path 2, node 1, version 3 with contents {5, 6}, against local path 2, node 0,
		/// version 3, first moves to node 1 and then adds 5 and 6. None of them is queued for
		/// upload.
		/// </summary>
		private void MergeProgressFromServer (UserProgresses.UserProgress[] serverUserProgresses)
		{
			lock (this.syncObj)
			{
				for (int i = 0; i < serverUserProgresses.Length; ++i)
				{
					UserProgresses.UserProgress serverUserProgress = serverUserProgresses[i];
					CourseProgression courseProgress = this.GetOrCreateCourseProgression (serverUserProgress.CourseId);

					int[] contents = serverUserProgress.ContentsFinished;
					// The -1 call moves the position on its own. Each content ID then goes in with
					// addUnsynchronized false, so server data is not queued to be sent back, and
					// matching pending IDs are dropped.
					if (courseProgress.AddProgression (serverUserProgress.LearningPathIndex, serverUserProgress.NodeIndex, -1, serverUserProgress.Version, false))
						this.isDirty = true;

					if (contents != null)
					{
						for (int j = 0; j < contents.Length; ++j)
						{
							int contentID = contents[j];
							if (courseProgress.AddProgression (serverUserProgress.LearningPathIndex, serverUserProgress.NodeIndex, contentID, serverUserProgress.Version, false))
								this.isDirty = true;
						}
					}
				}
			}

			// Save on disk
			this.Save ();
		}


		/// <summary>
		/// Each server exam becomes an ExamResults already marked synchronized. It is added only
		/// when no equal result (same course, path, exam and second) is present, so repeated
		/// listings add no duplicates.
		/// </summary>
		private void MergeExamResultsFromServer (UserExams.UserExam[] serverExamResults)
		{
			lock (this.syncObj)
			{
				for (int i = 0; i < serverExamResults.Length; ++i)
				{
					UserExams.UserExam serverUserExam = serverExamResults[i];
					ExamResults examResults = new ExamResults (serverUserExam.CourseId, serverUserExam.LearningPathIndex, serverUserExam.ExamId, serverUserExam.Answers, serverUserExam.Score, serverUserExam.Created, true);
					if (!this.examResults.Contains (examResults))
					{
						examResults.SetInfo (this);
						this.examResults.Add (examResults);
						this.isDirty = true;
					}
				}
			}

			// Save on disk
			this.Save ();
		}


		/// <summary>
		/// Clears all progression.
		/// </summary>
		/// <param name="saveAndSync">If set to <c>true</c> changes should be saved and synchronized, otherwise calling <see cref="SaveAndSynchronize"/> is required.</param>
		public void ClearProgression (bool saveAndSync = true)
		{
			// Each course is reset through Clear, which bumps its version and queues a clear on
			// the server. Courses stay in courseMap and courseList, and exam results are left
			// untouched. isDirty is set for every course, even those Clear left unchanged.
			lock (this.syncObj)
			{
				foreach (var entry in this.courseMap)
				{
					entry.Value.Clear ();
					this.isDirty = true;
				}
			}

			if (saveAndSync)
				this.SaveAndSynchronize ();
		}



		/// <summary>
		/// Removes progression for specific course id.
		/// </summary>
		/// <param name="courseID">Course id.</param>
		/// <param name="saveAndSync">If set to <c>true</c> changes should be saved and synchronized, otherwise calling <see cref="SaveAndSynchronize"/> is required.</param>
		public bool RemoveProgression (int courseID, bool saveAndSync = true)
		{
			bool removed = false;
			// The course entry is not removed. It is cleared as in ClearProgression and stays
			// listed, so a return of true means a known course was cleared. A courseID of 0 or
			// below throws from GetCourseProgression.
			CourseProgression courseProgression = this.GetCourseProgression (courseID);
			if (courseProgression != null)
			{
				courseProgression.Clear ();
				this.isDirty = true;
				removed = true;
			}

			if (saveAndSync)
				this.SaveAndSynchronize ();

			return removed;
		}


		public bool ContainsCourse (int courseID)
		{
			return this.courseMap.ContainsKey (courseID);
		}


		/// <summary>
		/// Gets course id from index. This index corresponds to the index of courses that <see cref="CourseProgression"/>.
		/// </summary>
		/// <returns>The course identifier.</returns>
		/// <param name="index">Index.</param>
		public int GetCourseID (int index)
		{
			// Indexes courseList, which keeps first-seen order. Valid indices run from 0 to
			// CourseCount - 1.
			return this.courseList[index];
		}


		public CourseProgression GetCourseProgression (int courseID)
		{
			// IDs of 0 or below are rejected here, so every public lookup that goes through this
			// method throws for them instead of returning null.
			if (courseID <= 0)
				throw new ArgumentOutOfRangeException ("courseID");

			lock (this.syncObj)
			{
				CourseProgression courseProgression;
				if (this.courseMap.TryGetValue (courseID, out courseProgression))
					return courseProgression;

				return null;
			}
		}


		public void AddProgression (int courseID, int learningPathIndex, int nodeIndex, bool saveAndSync = true)
		{
			if (courseID <= 0)
				throw new ArgumentOutOfRangeException ("courseID");
			if (learningPathIndex < 0)
				throw new ArgumentOutOfRangeException ("learningPathIndex");
			if (nodeIndex < 0)
				throw new ArgumentOutOfRangeException ("nodeIndex");

			lock (this.syncObj)
			{
				CourseProgression courseProgress = this.GetOrCreateCourseProgression (courseID);
				// This records the position alone (content -1) at the course's current version, so
				// it can move forward but never start a new version. The change is marked
				// unsynchronized for upload.
				if (courseProgress.AddProgression (learningPathIndex, nodeIndex, -1, courseProgress.Version, true))
					this.isDirty = true;
			}

			if (saveAndSync)
			{
				this.Save ();
				this.SynchronizeWithServer ();
			}
		}


		public void AddProgression (int courseID, int learningPathIndex, int nodeIndex, int contentID, bool saveAndSync = true)
		{
			if (courseID <= 0)
				throw new ArgumentOutOfRangeException ("courseID");
			if (learningPathIndex < 0)
				throw new ArgumentOutOfRangeException ("learningPathIndex");
			if (nodeIndex < 0)
				throw new ArgumentOutOfRangeException ("nodeIndex");
			// Content IDs must be positive. Reporting content at a node behind the current
			// position changes nothing.
			if (contentID <= 0)
				throw new ArgumentOutOfRangeException ("contentID");

			lock (this.syncObj)
			{
				CourseProgression courseProgress = this.GetOrCreateCourseProgression (courseID);
				if (courseProgress.AddProgression (learningPathIndex, nodeIndex, contentID, courseProgress.Version, true))
					this.isDirty = true;
			}

			if (saveAndSync)
			{
				this.Save ();
				this.SynchronizeWithServer ();
			}
		}


		/// <summary>
		/// Makes this profile's course progress a copy of another profile's. Every own course is
		/// cleared, then each of the other's courses is replayed through AddProgression: once per
		/// completed content, or once for the position alone. Exam results are not copied. Passing
		/// this same instance returns without any change.
		/// </summary>
		public void ReplaceProgression (ProfileProgression progression, bool saveAndSync)
		{
			if (progression == null)
				throw new ArgumentNullException ("progression");

			// Same ?
			if (progression == this)
				return;

			// Clearing first bumps each existing course's version, so the replayed progress is
			// added at that new version and marked for upload.
			this.ClearProgression (false);

			int courseCount = progression.CourseCount;
			for (int i = 0; i < courseCount; ++i)
			{
				int courseID = progression.GetCourseID (i);
				CourseProgression courseProgress = progression.GetCourseProgression (courseID);

				if (courseProgress != null)
				{
					int[] contents = courseProgress.ContentCompleted;
					if (contents != null && contents.Length > 0)
					{
						for (int j = 0; j < contents.Length; j++)
						{
							int contentID = contents[j];
							this.AddProgression (courseID, courseProgress.LearningPathIndex, courseProgress.NodeIndex, contentID, false);
						}
					}
					else
					{
						this.AddProgression (courseID, courseProgress.LearningPathIndex, courseProgress.NodeIndex, false);
					}
				}
			}

			if (saveAndSync)
				this.SaveAndSynchronize ();
		}


		/// <summary>
		/// Records a new local exam attempt after validating the arguments, then saves and starts a
		/// sync so the attempt can be uploaded. A null or empty answers array, or a non-positive
		/// course or content ID, throws.
		/// </summary>
		public void ReportExamResults (int courseID, int learningPathIndex, int contentID, int[] answers)
		{
			if (courseID <= 0)
				throw new ArgumentOutOfRangeException ("courseID");
			if (learningPathIndex < 0)
				throw new ArgumentOutOfRangeException ("learningPathIndex");
			if (contentID <= 0)
				throw new ArgumentOutOfRangeException ("contentID");
			if (answers == null)
				throw new ArgumentNullException ("answers");
			if (answers.Length == 0)
				throw new ArgumentException ("There cannot be zero answers.", "answers");

			// Make a copy of the answers
			int[] answersCopy = new int[answers.Length];
			// The copy keeps later changes to the caller's array out of the stored result.
			Array.Copy (answers, answersCopy, answers.Length);

			// Calculate the correct answer count
			int correctCount = 0;
			for (int i = 0; i < answers.Length; ++i)
			{
				// An answer value of 0 counts as correct, so the answers {0, 3, 0, 1} give a
				// correctCount of 2.
				if (answers[i] == 0)
					++correctCount;
			}

			// Create the exam results instance
			var examResults = new ExamResults (courseID, learningPathIndex, contentID, answersCopy, correctCount, DateTime.Now, false);
			// The local clock date is kept until the server confirms the result; Synchronize then
			// replaces it with the server's creation time.
			examResults.SetInfo (this);

			lock (this.syncObj)
			{
				this.examResults.Add (examResults);
				this.isDirty = true;
			}

			this.Save ();
			this.SynchronizeWithServer ();
		}


		/// <summary>
		/// Gets all the exam results.
		/// </summary>
		public ExamResults[] GetExamResults ()
		{
			lock (this.syncObj)
			{
				// Returns a new array, but the ExamResults objects in it are the stored ones.
				return this.examResults.ToArray ();
			}
		}


		/// <summary>
		/// Gets all the exam results for the specified content id of an exam.
		/// </summary>
		public ExamResults[] GetExamResultsForContent (int contentID)
		{
			List<ExamResults> results = new List<ExamResults> ();

			lock (this.syncObj)
			{
				// This is a linear scan over every stored result under the lock. An ID with no
				// results yields an empty array.
				foreach (var examResult in this.examResults)
				{
					if (examResult.ContentID == contentID)
						results.Add (examResult);
				}
			}

			return results.ToArray ();
		}


		/// <summary>
		/// Gets all the exam results for the specified course id.
		/// </summary>
		public ExamResults[] GetExamResultsForCourse (int courseID)
		{
			List<ExamResults> results = new List<ExamResults> ();

			lock (this.syncObj)
			{
				foreach (var examResult in this.examResults)
				{
					if (examResult.CourseID == courseID)
						results.Add (examResult);
				}
			}

			return results.ToArray ();
		}


		/// <summary>
		/// Gets all the exam results for the specified course id and learning path index of that course.
		/// </summary>
		public ExamResults[] GetExamResultsForLearningPath (int courseID, int learningPathIndex)
		{
			List<ExamResults> results = new List<ExamResults> ();

			lock (this.syncObj)
			{
				foreach (var examResult in this.examResults)
				{
					if (examResult.CourseID == courseID && examResult.LearningPathIndex == learningPathIndex)
						results.Add (examResult);
				}
			}

			return results.ToArray ();
		}


		/// <summary>
		/// Determines whether the specified course node has been completed by the profile
		/// </summary>
		/// <returns>Whether the specified course node has been completed.</returns>
		public bool HasCompletedNode (int courseID, int learningPathIndex, int nodeIndex)
		{
			// Unknown courses report false, and a courseID of 0 or below throws from
			// GetCourseProgression.
			CourseProgression courseProgression = this.GetCourseProgression (courseID);
			if (courseProgression == null)
				return false;

			return courseProgression.HasCompletedNode (learningPathIndex, nodeIndex);
		}


		/// <summary>
		/// Determines whether the specified course content has been completed by the profile
		/// </summary>
		/// <returns>Whether the specified content has been completed.</returns>
		public bool HasCompletedContent (int courseID, int learningPathIndex, int nodeIndex, int contentID)
		{
			CourseProgression courseProgression = this.GetCourseProgression (courseID);
			if (courseProgression == null)
				return false;

			return courseProgression.HasCompletedContent (learningPathIndex, nodeIndex, contentID);
		}


		/// <summary>
		/// Saves the progression and synchronizes it with the server.
		/// </summary>
		public void SaveAndSynchronize ()
		{
			this.Save ();
			this.SynchronizeWithServer ();
		}


		/// <summary>
		/// Forces a total refresh of the progression for the profile including a rebuild of the
		/// cached completed contents.
		/// </summary>
		public void ForceFullRefresh ()
		{
			// Resetting the flag makes the next SynchronizeWithServer list progress and exams from
			// the server again, still starting from lastFullSynchronize.
			this.hasPerformedFullSynchronize = false;
			this.Reload ();
		}


		/// <summary>
		/// Loads the save file and merges it into memory rather than replacing it, so progress made
		/// before the load is kept. The later full-sync date, the more advanced course progress and
		/// any unseen exam results win. Afterwards it saves if anything changed and starts a sync.
		/// </summary>
		public void Reload ()
		{
			lock (this.syncObj)
			{
				string path = ProgressionManager.GetProfileProgressionSavePath (this.accountID, this.profileID);
				if (File.Exists (path))
				{
					string loadJson = File.ReadAllText (path, Encoding.UTF8);
					ProgressionData data;
					// A file that fails to parse, or has no course map, is ignored, but Save and
					// SynchronizeWithServer still run below.
					if (Json.TryDeserialize (loadJson, false, out data) && data.courses != null)
					{
						// Get latest full synchronization date
						if (data.lastFullSynchronize > this.lastFullSynchronize)
							this.lastFullSynchronize = data.lastFullSynchronize;

						// Merge the course progression from the save data
						var courseMap = data.courses;
						if (courseMap != null)
						{
							// With data already in memory, each saved course is merged so the more
							// advanced side wins. With no data, the loaded map is adopted whole
							// and courseList is rebuilt from it, without marking the profile
							// dirty.
							if (this.courseMap != null && this.courseMap.Count > 0)
							{
								foreach (var entry in courseMap)
								{
									int courseID = entry.Key;

									CourseProgression courseProgression;
									if (this.courseMap.TryGetValue (courseID, out courseProgression))
									{
										if (courseProgression.Merge (entry.Value))
											this.isDirty = true;
									}
									else
									{
										courseProgression = entry.Value;
										courseProgression.SetInfo (this, courseID);
										this.courseList.Add (courseID);
										this.courseMap.Add (courseID, courseProgression);
										this.isDirty = true;
									}
								}
							}
							else
							{
								this.courseList.Clear ();
								this.courseMap = courseMap;
								foreach (var entry in this.courseMap)
								{
									this.courseList.Add (entry.Key);
									entry.Value.SetInfo (this, entry.Key);
								}
							}
						}

						// Merge the exam results from the save data.
						var loadedExamResults = data.examResults;
						if (loadedExamResults != null)
						{
							if (this.examResults != null && this.examResults.Count > 0)
							{
								foreach (var examResult in loadedExamResults)
								{
									// Date equality to the second keeps the same attempt from
									// being added twice.
									if (!this.examResults.Contains (examResult))
									{
										examResult.SetInfo (this);
										this.examResults.Add (examResult);
										this.isDirty = true;
									}
								}
							}
							else
							{
								this.examResults = loadedExamResults;
								foreach (var examResult in this.examResults)
								{
									examResult.SetInfo (this);
								}
							}
						}
					}
				}
				else
				{
					// There is no file yet, so marking the data dirty makes the Save below create
					// one.
					this.isDirty = true;
				}
			}

			// Save the merged results locally
			this.Save ();

			// Begin synchronizing the data
			this.SynchronizeWithServer ();
		}
		#endregion // Methods
	}
}
