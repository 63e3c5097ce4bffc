/*
 * Immutable pairing of a script string with the name of the audio clip that goes with it.
 */
namespace CurlysWeather
{
    public struct DataPerScript
    {
        private readonly string script;
        public string Script { get { return script; } }

        private readonly string audioClipName;
        public string AudioClipName { get { return audioClipName; } }

        public DataPerScript(string script, string audioClipName)
        {
            this.script = script;
            this.audioClipName = audioClipName;
        }
    }
}
