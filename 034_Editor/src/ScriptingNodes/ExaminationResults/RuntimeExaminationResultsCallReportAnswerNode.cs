/*
 * Forwards one question ID and one answer value from the input ports to
 * ExaminationResults.ReportAnswer, then calls SetAsDone.
 */
using CalmScript;
using LibraryContent;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/ExaminationResults/ExaminationResults Report Answer", "Report examination answer. The most recently reported answer for each question will be used.")]
    internal sealed class ExaminationResultsCallReportAnswer : ScriptAction
    {
        /// <summary>
        /// The question ID.
        /// </summary>
        [ScriptPort("question", "The question ID.")]
        private InputPort<string> questionPort = new InputPort<string>();

        /// <summary>
        /// The answer ID.
        /// </summary>
        [ScriptPort("answer", "The answer ID.")]
        private InputPort<int> answerPort = new InputPort<int>();

        protected override void OnExecuted()
        {
            string question = questionPort.GetValue();
            // The question ID is a string, while the answer ID is an int.
            int answer = answerPort.GetValue();
            
            // Both values go through as read, with no null or range check in this node, so any
            // validation belongs to ReportAnswer.
            ExaminationResults.ReportAnswer(question, answer);
            
            SetAsDone();
        }
    }
}
