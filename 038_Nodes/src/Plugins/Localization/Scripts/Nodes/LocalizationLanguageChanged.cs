/*
 * An event node that fires after Localization.LanguageLoaded is raised, but from Update rather
 * than inside the event handler. The handler only sets a flag. On each Update where the node is
 * not busy, a set flag is cleared, the current language code is copied to the output, and the
 * event fires. The subscription spans OnInit to OnDeinit, and OnInit clears any stale flag.
 */
using CalmScript;

namespace Localization.Nodes
{
    [ScriptNode("Events/Localization/Localization Language Changed", "Occurs whenever the localization language is changed.")]
    public sealed class LocalizationLanguageChanged : ScriptEvent
    {
        [ScriptPort("languageCode", "The language code of the new language.")]
        OutputPort<string> languageCode = new OutputPort<string>();
        bool languageHasChanged = false;

        protected override void OnInit(bool stage)
        {
			base.OnInit(stage);
            this.languageHasChanged = false;
            Localization.LanguageLoaded += this.Localization_LanguageLoaded;
        }

        protected override void OnDeinit(bool stage)
        {
			base.OnDeinit(stage);
            Localization.LanguageLoaded -= this.Localization_LanguageLoaded;
        }

        void Localization_LanguageLoaded()
        {
            this.languageHasChanged = true;
        }

        public override void Update(float dt)
        {
            if (this.languageHasChanged && !base.IsBusy)
            {
                this.languageHasChanged = false;
                this.languageCode.Value = LanguageLoader.CurrentLanguage;
                this.OnEventOccured();
            }
			base.Update(dt);
        }
    }
}
