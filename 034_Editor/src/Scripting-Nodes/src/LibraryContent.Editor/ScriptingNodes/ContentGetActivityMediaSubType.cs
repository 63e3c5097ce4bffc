/*
 * Script action that outputs a Content's ActivityMediaSubType, but only after confirming that its
 * MediaType is Activity. There are two error cases, a null content and a non-activity content.
 * Each logs a distinct message and outputs default(ActivityMediaSubType), the enum's zero value.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Database/Content/Get/Get Content ActivityMediaSubType", "Gets the activity media sub type from a Content.")]
    sealed class ContentGetActivityMediaSubType : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("activityMediaSubType", "The resulting activity media sub type from the Content.")]
        private OutputPort<ActivityMediaSubType> result = new OutputPort<ActivityMediaSubType>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                // The guard keeps the property from being read for other media types: a content
                // whose MediaType is anything but Activity goes to the else branch and never
                // touches ActivityMediaSubType.
                if (content.MediaType == MediaType.Activity)
                {
                    ActivityMediaSubType result = content.ActivityMediaSubType;

                    this.result.Value = result;
                }
                else
                {
                    LogError("Instance 'content' is not an activity!");
                    this.result.Value = default(ActivityMediaSubType);
                }
            }
            else
            {
                LogError("Instance 'content' is null!");
                result.Value = default(ActivityMediaSubType);
            }

            SetAsDone();
        }
    }
}
