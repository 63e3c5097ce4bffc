/*
 * Script action that copies a Content's MediaType enum to its output port. A null content is
 * logged and outputs default(MediaType), the enum's zero value. Downstream nodes see that the same
 * way as a real content whose MediaType is that member.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content MediaType", "Gets the media type from a Content.")]
    sealed class ContentGetMediaType : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("mediaType", "The resulting media type from the Content.")]
        private OutputPort<MediaType> result = new OutputPort<MediaType>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                // This is the value ContentGetActivityMediaSubType compares with
                // MediaType.Activity before it reads the sub type.
                MediaType result = content.MediaType;

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'content' is null!");
                result.Value = default(MediaType);
            }

            SetAsDone();
        }
    }
}
