/*
 * Forwards arrays of question IDs and answer values from the input ports to
 * ExaminationResults.ReportAnswers in one call, then calls SetAsDone.
 */
using CalmScript;
using LibraryContent;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/ExaminationResults/ExaminationResults Report Answers", "Report mulitple examination answers. The most recently reported answer for each question will be used.")]
    internal sealed class ExaminationResultsCallReportAnswers : ScriptAction
    {
        /// <summary>
        /// The array of question IDs.
        /// </summary>
        [ScriptPort("questions", "The array of question IDs.")]
        private InputPort<string[]> questionsPort = new InputPort<string[]>();

        /// <summary>
        /// The array of answer IDs.
        /// </summary>
        [ScriptPort("answers", "The array of answer IDs.")]
        private InputPort<int[]> answersPort = new InputPort<int[]>();

        protected override void OnExecuted()
        {
            string[] questions = questionsPort.GetValue();
            int[] answers = answersPort.GetValue();
            
            // The arrays go through as read, with no null or length check here. Whether they must
            // match in length, and how they pair up, is up to ReportAnswers.
            ExaminationResults.ReportAnswers(questions, answers);
            
            SetAsDone();
        }
    }
}
