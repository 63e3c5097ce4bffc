/*
 * Shows build and version details in a popup. Start fills every text field once from VersionInfo,
 * and Show and Hide only toggle popupObject, so the values are not refreshed later. The CI fields
 * and version code field each fall back to placeholder text when the data does not apply.
 */
using UnityEngine;
using Versioning;
using UnityEngine.UI;

namespace ApplicationUI
{
    public class VersionInfoPopup : MonoBehaviour
    {
        [SerializeField] GameObject popupObject;
        [SerializeField] Text unityVersionText;
        [SerializeField] Text revisionText;
        [SerializeField] Text releaseNameText;
        [SerializeField] Text versionText;
        [SerializeField] Text ciUsedText;
        [SerializeField] Text ciBuildNumberText;
        [SerializeField] Text versionCodeText;

        public void Show()
        {
            popupObject.SetActive(true);
        }

        public void Hide()
        {
            popupObject.SetActive(false);
        }

        private void Start()
        {
            UpdateVersionInformation();
        }

        private void UpdateVersionInformation()
        {
            unityVersionText.text = VersionInfo.UnityVersion;

            revisionText.text = VersionInfo.Revision.ToString();
            releaseNameText.text = VersionInfo.ReleaseName;
            versionText.text = VersionInfo.FullBuildVersion;

            // A build number above zero is taken as a CI build, showing the service name and "#N".
            // Otherwise the CI field reads "N/A" and the build number is blank.
            if (VersionInfo.BuildNumber > 0)
            {
                ciUsedText.text = VersionInfo.BuildService;
                ciBuildNumberText.text = string.Format("#{0}", VersionInfo.BuildNumber);
            }
            else
            {
                ciUsedText.text = "N/A";
                ciBuildNumberText.text = string.Empty;
            }

            // The platform check picks the store version code: Android's numeric code or the iOS
            // build string. Other players show "N/A", and the editor always shows "Editor"
            // regardless of target.
            if (Application.isEditor == false)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    versionCodeText.text = VersionInfo.AndroidVersionCode.ToString();
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    versionCodeText.text = VersionInfo.IOSBuildNumber;
                }
                else
                {
                    versionCodeText.text = "N/A";
                }
            }
            else
            {
                versionCodeText.text = "Editor";
            }
        }
    }
}
