/*
 * Publishes the manager's current profile selection for binding and compares it with the selection
 * stored in persistence. Every action changes the manager's Selection or Persistence and then
 * relies on RefreshSelected. That method republishes the selected ID, whether a profile is
 * selected, and whether the selection matches the stored one. Deselecting uses the ID -1.
 */
using MVVM.Actions;
using MVVM.Data;
using MVVM.ViewModel;

namespace Profiles.MVVM
{
    public class ProfileSelectionViewModel : ViewModel
    {
        /// <summary>
        /// Unique ID of the selected profile.
        /// </summary>
        [Data ("Selected profile ID", "Unique ID of the selected profile.")]
        public int SelectedProfileID { get; internal set; }

        /// <summary>
        /// Boolean indicating if any profile has been selected.
        /// </summary>
        [Data ("Has selected profile", "Boolean indicating if any profile has been selected.")]
        public bool HasSelectedProfile { get; internal set; }

        /// <summary>
        /// Boolean indicating if the current selection has been saved persistently.
        /// </summary>
        [Data ("Has saved selection", "Boolean indicating if the current selection has been saved persistently.")]
        public bool HasSavedSelection { get; internal set; }


        private ProfilesManager profilesManager;
        
		public ProfileSelectionViewModel ()
		{
            profilesManager = ProfilesManager.GetProfileManager (UnityEngine.Application.persistentDataPath);

            // Refreshing in the constructor gives the bound values valid data before any action
            // runs.
            RefreshSelected ();
        }


        [Action ("Refresh selected", "Refresh the selected profile ID. This should be done if there's any suspicion the selected profile has changed since this view model was created.")]
        public void RefreshSelected ()
        {
            DataContext.SetValue<int> ("SelectedProfileID", profilesManager.Selection.SelectedProfile);
            DataContext.SetValue<bool> ("HasSelectedProfile", profilesManager.Selection.HasSelectedProfile);
            
            // Reads the property just set above, so the comparison uses the manager's current
            // selection: selected 2 with stored 2 gives true, while selected 2 with stored 5 gives
            // false.
            int selectedProfileID = SelectedProfileID;
            int savedProfileID = profilesManager.Persistence.SelectedProfile;
            DataContext.SetValue<bool> ("HasSavedSelection", (selectedProfileID == savedProfileID));
        }


        [Action ("Select profile", "Select profile with ID.")]
        public void SelectProfile (int profileID)
        {
            profilesManager.Selection.SelectProfile (profileID);
            RefreshSelected ();
        }


        [Action ("Deselect profile", "Deselect any selected profile.")]
        public void Deselect ()
        {
            profilesManager.Selection.SelectProfile (-1);
            RefreshSelected ();
        }


        [Action ("Save", "Save the current selected profile persistently.")]
        public void Save ()
        {
            // Refreshes first, so HasSelectedProfile and SelectedProfileID match the manager
            // rather than an older refresh.
            RefreshSelected ();

            if (HasSelectedProfile) {
                profilesManager.Persistence.WriteSelectedProfile (SelectedProfileID);
            } else {
                // With no selection, the stored selection is reset instead of written.
                profilesManager.Persistence.ResetSelectedProfile ();
            }
            
            // Rechecks the selection against persistence after the write or reset, rather than
            // setting the flag to true.
            DataContext.SetValue<bool> ("HasSavedSelection", (SelectedProfileID == profilesManager.Persistence.SelectedProfile));
        }
    }
}
