/*
 * Fills a Text on the same object with the build version, release name and current language. It
 * refreshes whenever the object is enabled or a language finishes loading. When onlyDevelopment is
 * set, non-debug builds deactivate the object in Awake, but Awake still makes the language
 * subscription, and OnDestroy removes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Versioning;
using Localization;

public class ReleaseNameText : MonoBehaviour
{
    [SerializeField][Tooltip("Should this text only be visible in development builds?")] bool onlyDevelopment;

    void Awake()
    {
        if (onlyDevelopment && !Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
        }
        Localization.Localization.LanguageLoaded += Localization_LanguageLoaded;
    }
    void OnDestroy()
    {
        Localization.Localization.LanguageLoaded -= Localization_LanguageLoaded;
    }

    void Localization_LanguageLoaded()
    {
        SetReleaseNameText();
    }

    void OnEnable()
    {
        SetReleaseNameText();
    }

    void SetReleaseNameText()
    {
        // Does nothing if this object has no Text component.
        Text cachedRef = GetComponent<Text>();
        if(cachedRef != null)
        {
            // A positive build number adds the build service and "#number" to the text; otherwise
            // only the version, release name and language appear.
            if(VersionInfo.BuildNumber > 0)
            {
                cachedRef.text = string.Format
                (
                    "{0} {1} {2} #{3} {4} ({5})",
                    VersionInfo.FullBuildVersion,
                    VersionInfo.ReleaseName,
                    VersionInfo.BuildService,
                    VersionInfo.BuildNumber,
                    Localization.Localization.CurrentLanguageName,
                    Localization.Localization.CurrentLanguageCode
                );
            }
            else
            {
                cachedRef.text = string.Format
                (
                    "{0} {1} {2} ({3})",
                    VersionInfo.FullBuildVersion,
                    VersionInfo.ReleaseName,
                    Localization.Localization.CurrentLanguageName,
                    Localization.Localization.CurrentLanguageCode
                );
            }

        }
    }
}
