/*
 * Exposes one profile's fields as display strings for binding, keyed by a profile ID set from
 * outside. The constructor takes the shared ProfilesData from the manager for the persistent data
 * path and subscribes to its change event. SetProfileID and that event both lead into
 * UpdateProfileData, which reads the record and pushes every field into the DataContext. The event
 * handler refreshes only when the changed record's ID matches the one being shown, so changes to
 * other profiles cause no updates.
 */
using MVVM.Data;
using MVVM.ViewModel;

namespace Profiles.MVVM
{
    public class ProfileDataViewModel : ViewModel
    {
        /// <summary>
        /// Unique identifier of profile.
        /// </summary>
        [Data ("Identifier", "Unique identifier of profile.")]
        public string Identifier { get; internal set; }

        /// <summary>
        /// Name of profile.
        /// </summary>
        [Data ("Name", "Name of profile.")]
        public string Name { get; internal set; }

        /// <summary>
        /// Identifier for profile picture.
        /// </summary>
        [Data ("Picture", "Identifier for profile picture.")]
        public string Picture { get; internal set; }
        
        /// <summary>
        /// Age of profile in years.
        /// </summary>
        [Data ("Age", "Age of profile in years.")]
        public string Age { get; internal set; }
        
        /// <summary>
        /// Gender of profile.
        /// </summary>
        [Data ("Gender", "Gender of profile.")]
        public string Gender { get; internal set; }
        
        /// <summary>
        /// CharacterIndex of profile.
        /// </summary>
        [Data ("CharacterIndex", "CharacterIndex of profile.")]
        public string CharacterIndex { get; internal set; }
        
        /// <summary>
        /// Selected course ID.
        /// </summary>
        [Data ("SelectedCourse", "Selected course ID.")]
        public string SelectedCourse { get; internal set; }
        
        /// <summary>
        /// Selected subject ID.
        /// </summary>
        [Data ("SelectedSubject", "Selected subject ID.")]
        public string SelectedSubject { get; internal set; }


        /// <summary>
        /// -1 means no profile is shown; UpdateProfileData then publishes the defaults without
        /// looking up any record.
        /// </summary>
        private int profileID = -1;

        private ProfilesData profilesData;

        public ProfileDataViewModel ()
        {
            ProfilesManager manager = ProfilesManager.GetProfileManager (UnityEngine.Application.persistentDataPath);
            profilesData = manager.Data;
            // Subscribing here keeps the bound values current when the shown profile's record
            // changes after it was loaded.
            profilesData.OnProfileDataChanged += profilesData_OnProfileDataChanged;
        }


        private void profilesData_OnProfileDataChanged (ProfilesData.ProfileData profileData)
        {
            // Filters the shared change event down to the shown profile; records with any other ID
            // are ignored.
            if (profileID == profileData.ID) {
                UpdateProfileData ();
            }
        }


        public void SetProfileID (int profileID)
        {
            this.profileID = profileID;

            // Refreshes immediately, so passing -1 clears the bound fields back to the defaults.
            UpdateProfileData ();
        }


        private void UpdateProfileData ()
        {
            // set to defaults
            string identifier = "N/A";
            string name = "";
            string picture = "";
            string age = 0.ToString ();
            string gender = 0.ToString ();
            string characterIndex = 0.ToString ();
            string selectedCourse = "";
            string selectedSubject = "";

            // An unset ID and an ID with no stored record both fall through to the defaults, so
            // the view shows "N/A" and zeros instead of stale values.
            if (profileID != -1) {
                ProfilesData.ProfileData profileData = profilesData.GetProfileData (profileID);

                if (profileData != null) {
                    // The identifier gets a leading hash, so ID 7 becomes "#7"; the numeric fields
                    // are turned into strings so every binding is text.
                    identifier = string.Format ("#{0}", profileData.ID);
                    name = profileData.Name;
                    picture = profileData.Picture;
                    age = profileData.AgeYears.ToString ();
                    gender = profileData.Gender.ToString ();
                    characterIndex = profileData.CharacterIndex.ToString ();
                    selectedCourse = profileData.SelectedCourse;
                    selectedSubject = profileData.SelectedSubject;
                }
            }

            // All eight values are set on every call, defaults included, so switching from a
            // loaded profile to none overwrites every field.
            DataContext.SetValue<string> ("Identifier", identifier);
            DataContext.SetValue<string> ("Name", name);
            DataContext.SetValue<string> ("Picture", picture);
            DataContext.SetValue<string> ("Age", age);
            DataContext.SetValue<string> ("Gender", gender);
            DataContext.SetValue<string> ("CharacterIndex", characterIndex);
            DataContext.SetValue<string> ("SelectedCourse", selectedCourse);
            DataContext.SetValue<string> ("SelectedSubject", selectedSubject);
        }
    }
}
