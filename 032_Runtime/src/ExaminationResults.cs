using UnityEngine;

namespace LibraryContent
{
    /// <summary>
    /// Examination results.
    /// </summary>
    public static class ExaminationResults
    {
        private static IExaminationResults examinationResults;

        /// <summary>
        /// Reports the examination result.
        /// </summary>
        /// <param name="questionID">Question identifier.</param>
        /// <param name="answerID">Answer identifier.</param>
        public static void ReportAnswer(string questionID, int answerID)
        {
            if (examinationResults != null)
            {
                examinationResults.ReportAnswer(questionID, answerID);
            }
            else
            {
                Debug.LogFormat("ExaminationResults.ReportAnswer({0}, {1})", questionID, answerID);
            }
        }

        /// <summary>
        /// Reports the examination result for several questions/answers.
        /// </summary>
        /// <param name="questions">Questions.</param>
        /// <param name="answers">Answers.</param>
        public static void ReportAnswers(string[] questions, int[] answers)
        {
            if (examinationResults != null)
            {
                examinationResults.ReportAnswers(questions, answers);
            }
            else
            {
                Debug.LogFormat("ExaminationResults.ReportAnswers({0}, {1})", questions, answers);
            }
        }

        /// <summary>
        /// Sets the examination results implementation to actually interface with the examination service client.
        /// </summary>
        /// <param name="impl">Impl.</param>
        public static void SetExaminationResults(IExaminationResults impl)
        {
            examinationResults = impl;
        }
    }
}
