using System;
using UnityEngine;

namespace LibraryContent {
	/// <summary>
	/// Enum representing the different kind of page types that can exist in a Storybook.
	/// </summary>
	public enum BookPageLoadTypes {
		TwoPages,
		ThreePages,
		TwoPagesWithLoad,
	}
	
	public interface IContentAnalytics {
		
		/// <summary>
		/// Reports a correct interaction with game elements.
		/// </summary>
		void ReportCorrectInteraction(string id, object context);
		
		/// <summary>
		/// Reports an incorrect interaction with game elements.
		/// </summary>
		void ReportIncorrectInteraction(string id, object context);
	}

	public interface IContentApplication {
		bool IsOverlayShown { get; }
		bool IsContentFinishedLoading { get; set; }
		BookPageLoadTypes BookPageLoadType { get; }
		
		IContentUserDataStore ContentUserDataStore { get; }

		/// <returns>Success/Failure</returns>
		bool ShowOverlay();
		
		/// <returns>Success/Failure</returns>
		bool HideOverlay();
		
		string GetPersistentDataPath(string filePath);	
			
		void ReportRestart();
		void ReportFinished();
		
		void ReportProgress(int progress, int maxProgress);
		void ReportPerformance(float performance);
		
		void ReportSuccessful();
		void ReportFailure();
		
		string GetLocalizatedText(string key);
	}
		
	public interface IContentControl {
		string GetContentType(string contentKey);
		void GetContentDownloadStatus(string contentKey, out bool downloaded, out bool downloading, out float progress);
		
		bool StartContentWithKey(string contentKey);
		
	}
	
    public interface IContentEventHandler {
        
        void OnScannedOID(uint oid);

        void OnScannedCoordinate(Vector2 coord);
    }

	public interface IContentUserDataStore
	{
		int Count {get;}
		
		void Clear();
		
		bool ContainsKey(string key);
		
		bool RemoveKey(string key);
		
		int GetInt(string key, int defaultValue);

		float GetFloat(string key, float defaultValue);

		string GetString(string key);
		
		bool TryGetInt(string key, out int value);

		bool TryGetFloat(string key, out float value);
		
		bool TryGetString(string key, out string text);
		
		bool TryGet<T>(string key, out T value);
		
		void SetInt(string key, int value);
		void SetFloat(string key, float value);
		void SetString(string key, string text);
		void Set<T>(string key, T value);
		
		bool Save();
	}

	/// <summary>
	/// Interface with the methods for reporting examination results.
	/// </summary>
    public interface IExaminationResults {

        /// <summary>
        /// Reports an answer to a given question.
        /// </summary>
        /// <param name="questionID">Unique id for the question answered.</param>
        /// <param name="answerID">Id of the answer to the question</param>
        void ReportAnswer(string questionID, int answerID);

        /// <summary>
        /// Reports an array of questions, and answers to each of these questions.
        /// The answerID is an int array indexed by each index into the string array.
        /// </summary>
        /// <param name="questions">Array of unique ids of the questions answered.</param>
        /// <param name="answers">
        /// Array of ID's for the answers.
        /// This is an int array indexed by each index into the string array.
        /// </param>
        void ReportAnswers(string[] questions, int[] answers);
    }
	
	public interface IProgressionPersistence {

		int AccountID { get; set; }
		int ProfileID { get; set; }

		void LoadProgressionData();
		void SaveProgressionData();

		void ReportCourseContentStatistics(string courseID, int contentIndex,
            string contentID, float performance, int progression, int maxProgression, float time, float length);

        void ReportContentStatistics(string contentID, float performance, int progression, int maxProgression,
            float time, float length);

        int GetContentPlayCount(string courseID, int contentIndex, string contentID);

		float GetContentPerformance(string courseID, int contentIndex, string contentID);

		int GetContentProgression(string courseID, int contentIndex, string contentID);
		int GetContentMaxProgression(string courseID, int contentIndex, string contentID);

		float GetContentPlayTime(string courseID, int contentIndex, string contentID);

		float GetContentLength(string courseID, int contentIndex, string contentID);
	}
}
