/*
 * Script action that copies a Content's MediaSubType to its output port as a plain int. A null
 * content is logged and outputs 0.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content MediaSubType", "Gets the media sub type from a Content.")]
    sealed class ContentGetMediaSubType : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("mediaSubType", "The resulting media sub type from the Content.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                // Unlike ContentGetActivityMediaSubType, this reads MediaSubType without checking
                // MediaType, so it yields a raw int for any content.
                int result = content.MediaSubType;

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'content' is null!");
                result.Value = 0;
            }

            SetAsDone();
        }
    }
}
