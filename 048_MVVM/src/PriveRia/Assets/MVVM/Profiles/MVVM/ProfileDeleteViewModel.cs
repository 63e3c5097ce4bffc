/*
 * Drives the deletion of a selected profile, with an optional confirmation step. SelectProfileID
 * sets the target and resets the flags. DeleteProfile starts the delete and then either waits for
 * ConfirmDeleteProfile or calls it at once, and isDeletingProfile holds the pending state between
 * those calls. Completing removes the profile from the manager's listing, its data and its
 * persisted storage, then clears the target.
 */
using MVVM.Actions;
using MVVM.Data;
using MVVM.ViewModel;

namespace Profiles.MVVM
{
    public class ProfileDeleteViewModel : ViewModel
    {
        /// <summary>
        /// Boolean indicating if it's possible to delete the configured profile.
        /// </summary>
        [Data ("Can Delete", "Boolean indicating if it's possible to delete the configured profile.")]
        public bool CanDelete { get; internal set; }

        /// <summary>
        /// Boolean indicating if deleting the profile is waiting for confirmation.
        /// </summary>
        [Data ("Waiting For Confirm", "Boolean indicating if deleting the profile is waiting for confirmation.")]
        public bool WaitingForConfirm { get; internal set; }

        /// <summary>
        /// Boolean indicating if the delete was successful.
        /// </summary>
        [Data ("Delete Successful", "Boolean indicating if the delete was successful.")]
        public bool DeleteSuccessful { get; internal set; }


        private int selectedProfileID = -1;

        private bool requireConfirm;

        /// <summary>
        /// True from DeleteProfile until the delete completes; while set, SelectProfileID ignores
        /// new IDs, so the target can't change before confirmation.
        /// </summary>
        private bool isDeletingProfile = false;

        public ProfileDeleteViewModel ()
        {
        }


        public void SetRequireConfirm (bool requireConfirm)
        {
            this.requireConfirm = requireConfirm;

            // Turning confirmation off while a delete is waiting completes that delete right away
            // instead of leaving it pending.
            if (!requireConfirm) {
                if (isDeletingProfile) {
                    ConfirmDeleteProfile ();
                }
            }
        }


        public void SelectProfileID (int profileID)
        {
            if (isDeletingProfile) {
                return;
            }

            selectedProfileID = profileID;

            // -1 means no selection, so selecting 3 enables delete while selecting -1 disables it.
            DataContext.SetValue<bool> ("CanDelete", profileID != -1);
            DataContext.SetValue<bool> ("DeleteSuccessful", false);
            DataContext.SetValue<bool> ("WaitingForConfirm", false);
        }


        [Action ("Delete Profile", "Delete the selected profile.")]
        public void DeleteProfile ()
        {
            // CanDelete is only written through the DataContext in this class; after a completed
            // delete it stays false until SelectProfileID is called again.
            if (!CanDelete) {
                return;
            }

            isDeletingProfile = true;

            if (requireConfirm) {
                DataContext.SetValue<bool> ("WaitingForConfirm", true);
            } else {
                ConfirmDeleteProfile ();
            }
        }


        [Action ("Confirm Delete", "Confirm deletion of the selected profile.")]
        public void ConfirmDeleteProfile ()
        {
            // Returns when no delete has been started by DeleteProfile.
            if (!isDeletingProfile) {
                return;
            }

            ProfilesManager manager = ProfilesManager.GetProfileManager (UnityEngine.Application.persistentDataPath);

            // The listing entry, the in-memory data and the stored data are removed for the same
            // ID, in that order.
            manager.Listing.RemoveProfile (selectedProfileID);
            manager.Data.ClearProfileData (selectedProfileID);
            manager.Persistence.EraseData (selectedProfileID);

            // update visuals
            DataContext.SetValue<bool> ("CanDelete", false);
            DataContext.SetValue<bool> ("WaitingForConfirm", false);
            DataContext.SetValue<bool> ("DeleteSuccessful", true);

            // reset
            isDeletingProfile = false;
            // With isDeletingProfile cleared, SelectProfileID accepts new IDs again, and the
            // target goes back to -1.
            selectedProfileID = -1;
        }
    }
}
