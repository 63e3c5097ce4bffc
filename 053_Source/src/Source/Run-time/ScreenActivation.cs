/*
 * Describes one screen activation request: the screen ID, an optional parameter and the bundle
 * paths it needs, each set once in the constructor and exposed only through getters.
 */
namespace Screens
{
    public class ScreenActivation
    {
        private string id;
        private object parameter;
        private string[] bundles;

        public string ID
        {
            get
            {
                return id;
            }
        }

        public object Parameter
        {
            get
            {
                return parameter;
            }
        }

        public string[] Bundles
        {
            get
            {
                return bundles;
            }
        }

        public ScreenActivation(string id, object parameter, string[] bundles)
        {
            this.id = id;
            this.parameter = parameter;
            this.bundles = bundles;
        }
    }
}
