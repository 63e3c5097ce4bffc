/*
 * Holds a pending, unsaved copy of one profile's fields for an edit form and writes it back only
 * on confirm. SetProfileID loads an existing record; when the ID has no record yet, it treats the
 * session as adding a new profile, which AddProfile sets up by creating an ID in the listing
 * first. The Change actions only update bound values. ConfirmChanges parses them and stores them
 * through ProfilesData and ProfilesPersistence, while CancelChanges drops them and removes the
 * listing entry of an unsaved new profile. Both end with SetProfileID(-1), which resets the form
 * and clears IsEditing.
 */
using System.IO;
using MVVM.Actions;
using MVVM.Data;
using MVVM.ViewModel;
using UnityEngine;

namespace Profiles.MVVM
{
    public class ProfileEditViewModel : ViewModel
    {
        /// <summary>
        /// Boolean indicating if confirm is possible.
        /// This will be false if invalid states are in the changes, say there's no profile name set while this
        /// is a required field.
        /// </summary>
        [Data ("Confirm Available", "Boolean indicating if confirm is possible.")]
        public bool ConfirmAvailable { get; internal set; }

        /// <summary>
        /// The edited profile name.
        /// </summary>
        [Data ("Profile Name", "The edited profile name.")]
        public string ProfileName { get; internal set; }

        /// <summary>
        /// The edited profile picture.
        /// </summary>
        [Data ("Profile Picture", "The edited profile picture.")]
        public string ProfilePicture { get; internal set; }

        /// <summary>
        /// The edited profile photo.
        /// </summary>
        [Data ("Profile Photo", "The edited profile photo.")]
        public Texture2D ProfilePhoto { get; internal set; }
        
        /// <summary>
        /// The edited profile age.
        /// </summary>
        [Data ("Profile Age", "The edited profile age.")]
        public string ProfileAge { get; internal set; }
        
        /// <summary>
        /// The edited profile gender.
        /// </summary>
        [Data ("Profile Gender", "The edited profile gender.")]
        public string ProfileGender { get; internal set; }
        
        /// <summary>
        /// The edited profile characterindex.
        /// </summary>
        [Data ("Profile CharacterIndex", "The edited profile characterindex.")]
        public string ProfileCharacterIndex { get; internal set; }

        /// <summary>
        /// Boolean indicating if profile is being edited currently.
        /// </summary>
        [Data ("Is Editing", "Boolean indicating if profile is being edited currently.")]
        public bool IsEditing { get; internal set; }


        /// <summary>
        /// -1 means no profile is open for editing; ConfirmChanges and CancelChanges both return to
        /// this state.
        /// </summary>
        private int selectedProfileID = -1;

        /// <summary>
        /// Set when the open ID has no stored record, as after AddProfile; CancelChanges uses it to
        /// remove that listing entry again.
        /// </summary>
        private bool isAddingNewProfile;

        /// <summary>
        /// Whether the photo changed since the last load, so ConfirmChanges writes or erases the
        /// stored photo only when needed.
        /// </summary>
        private bool profilePhotoChanged;

        /// <summary>
        /// True when ProfilePhoto is a texture this class created from the stored file; ChangePhoto
        /// destroys such a texture before replacing it.
        /// </summary>
        private bool ownProfilePhoto;

        private ProfilesManager profilesManager;


        public ProfileEditViewModel ()
		{
            profilesManager = ProfilesManager.GetProfileManager (Application.persistentDataPath);
		}


        public void SetProfileID (int id)
        {
            selectedProfileID = id;

            // set defaults
            string name = "";
            string picture = "";
            Texture2D photo = null;
            int ageYears = 0;
            int gender = 0;
            int characterIndex = 0;

            if (selectedProfileID != -1) {
                ProfilesData.ProfileData profileData = profilesManager.Data.GetProfileData (selectedProfileID);

                // A non -1 ID without data counts as a new profile, so the form keeps the empty
                // defaults.
                isAddingNewProfile = (profileData == null);

                if (!isAddingNewProfile) {
                    name = profileData.Name;
                    picture = profileData.Picture;
                    ageYears = profileData.AgeYears;
                    gender = profileData.Gender;
                    characterIndex = profileData.CharacterIndex;

                    ProfilesPersistence persistence = profilesManager.Persistence;
                    
                    string photoPath = "";
                    // The photo is optional; without a stored path it stays null.
                    if (persistence.TryGetProfilePhotoPath (selectedProfileID, out photoPath)) {
                        // 2x2 is only a starting size; Texture2D.LoadImage resizes the texture to
                        // the decoded image.
                        photo = new Texture2D (2, 2);
                        ownProfilePhoto = true;

                        try {
                            byte[] photoData = File.ReadAllBytes (photoPath);
                            photo.LoadImage (photoData);

                        } catch (System.Exception) {
                            // A read or decode failure is logged and the texture destroyed, so the
                            // form shows no photo instead of a blank texture.
                            Debug.LogFormat ("failed loading texture: {0}", photoPath);

                            Object.Destroy (photo);
                            ownProfilePhoto = false;

                            photo = null;
                        }
                    }
                }
            }

            DataContext.SetValue<string> ("ProfileName", name);
            DataContext.SetValue<string> ("ProfilePicture", picture);
            DataContext.SetValue<Texture2D> ("ProfilePhoto", photo);
            string ageYearsStr = ageYears.ToString ();
            DataContext.SetValue<string> ("ProfileAge", ageYearsStr);
            string genderStr = gender.ToString ();
            DataContext.SetValue<string> ("ProfileGender", genderStr);
            string characterIndexStr = characterIndex.ToString ();
            DataContext.SetValue<string> ("ProfileCharacterIndex", characterIndexStr);
            
            // A freshly loaded photo counts as unchanged, so confirming without touching the photo
            // leaves the stored file alone.
            profilePhotoChanged = false;

            // IsEditing depends on the ID alone, so it is true for both existing and newly added
            // profiles.
            bool isEditing = (id != -1);
            DataContext.SetValue<bool> ("IsEditing", isEditing);

            // Reads the ProfileName property after setting it; an empty name, as for a new
            // profile, disables confirming.
            bool confirmAvailable = !string.IsNullOrEmpty (ProfileName);
            DataContext.SetValue<bool> ("ConfirmAvailable", confirmAvailable);
        }


        [Action ("Change Name", "Change name of the selected profile. Changes isn't applied until 'Confirm Changes' action is executed.")]
        public void ChangeName (string name)
        {
            DataContext.SetValue<string> ("ProfileName", name);
            
            // Each name change re-evaluates ConfirmAvailable; clearing the field to "" disables
            // confirm.
            bool confirmAvailable = !string.IsNullOrEmpty (name);
            DataContext.SetValue<bool> ("ConfirmAvailable", confirmAvailable);
        }


        [Action ("Change Picture", "Change the picture of the selected profile. This picture will be used if there's no profile photo.")]
        public void ChangePicture (string picture)
        {
            DataContext.SetValue<string> ("ProfilePicture", picture);
        }


        [Action ("Change Photo", "Change the photo of the selected or edited profile. The photo will be saved persistently once changes is confirmed.")]
        public void ChangePhoto (Texture2D photo)
        {
            // Compares by reference, so passing the texture already shown counts as no change.
            profilePhotoChanged = (photo != ProfilePhoto);

            if (profilePhotoChanged) {
                // destroy existing owned profile photo
                if (ownProfilePhoto) {
                    // Only textures this class loaded are destroyed; a texture passed in by the
                    // caller is left to its owner.
                    Object.Destroy (ProfilePhoto);
                    ownProfilePhoto = false;
                }

                DataContext.SetValue<Texture2D> ("ProfilePhoto", photo);
            }
        }


        [Action ("Change Age", "Change the age of the selected or edited profile. The age will be saved once changes is confirmed.")]
        public void ChangeAge (string ageYears)
        {
            // Age, gender and character index stay strings until ConfirmChanges parses them.
            DataContext.SetValue<string> ("ProfileAge", ageYears);
        }


        [Action ("Change Gender", "Change the gender of the selected or edited profile. The gender will be saved once changes is confirmed.")]
        public void ChangeGender (string gender)
        {
            DataContext.SetValue<string> ("ProfileGender", gender);
        }

        
        [Action ("Change CharacterIndex", "Change the characterindex of the selected or edited profile. The characterindex will be saved once changes is confirmed.")]
        public void ChangeCharacterIndex (string characterIndex)
        {
            DataContext.SetValue<string> ("ProfileCharacterIndex", characterIndex);
        }


        [Action ("Confirm Changes", "Confirm and apply the changes made to the selected profile.")]
        public void ConfirmChanges ()
        {
            // Blocks saving while the name is empty.
            if (!ConfirmAvailable) {
                return;
            }

            ProfilesData profilesData = profilesManager.Data;
            
            profilesData.SetProfileName (selectedProfileID, ProfileName);
            profilesData.SetProfilePicture (selectedProfileID, ProfilePicture);
            
            int ageYears = 0;
            // On a parse failure int.TryParse leaves 0, which is still saved after the error is
            // logged, so "abc" stores age 0.
            if (!int.TryParse (ProfileAge, out ageYears)) {
                Debug.LogErrorFormat ("Couldn't parse integer from age {0}", ProfileAge);
            }
            profilesData.SetAgeYears (selectedProfileID, ageYears);

            int gender = 0;
            if (!int.TryParse (ProfileGender, out gender)) {
                Debug.LogErrorFormat ("Couldn't parse integer from gender {0}", ProfileGender);
            }
            profilesData.SetGender (selectedProfileID, gender);

            int characterIndex = 0;
            if (!int.TryParse (ProfileCharacterIndex, out characterIndex)) {
                Debug.LogErrorFormat ("Couldn't parse integer from characterIndex {0}", ProfileCharacterIndex);
            }
            profilesData.SetCharacterIndex (selectedProfileID, characterIndex);

            // The record is read back after the setters, so the bytes written contain the values
            // just set.
            ProfilesData.ProfileData profileData = profilesData.GetProfileData (selectedProfileID);
            ProfilesPersistence persistence = profilesManager.Persistence;
            persistence.WriteData (selectedProfileID, profileData.ToBytes ());

            // write photo
            if (profilePhotoChanged) {
                // A changed photo is encoded as PNG and written; if it changed to null, the stored
                // photo is erased instead.
                if (ProfilePhoto != null) {
                    // save photo
                    byte[] photoData = ProfilePhoto.EncodeToPNG ();
                    persistence.WritePhoto(selectedProfileID, photoData);

                } else {
                    // erase photo
                    persistence.ErasePhoto (selectedProfileID);
                }
            }

            // Cleared before the reset, since SetProfileID(-1) never changes this flag and
            // CancelChanges would otherwise still act on it.
            isAddingNewProfile = false;
            SetProfileID (-1);
        }


        [Action ("Cancel Changes", "Cancel any pending changes.")]
        public void CancelChanges ()
        {
            // Only an unsaved new profile is removed; cancelling edits to an existing profile
            // leaves its listing entry and data untouched.
            if (isAddingNewProfile) {
                ProfilesListing listing = profilesManager.Listing;
                listing.RemoveProfile (selectedProfileID);

                isAddingNewProfile = false;
            }
            
            SetProfileID (-1);
        }


        [Action ("Add Profile", "Add new profile.")]
        public void AddProfile ()
        {
            ProfilesListing listing = profilesManager.Listing;
            
            // The new ID has no data yet, so SetProfileID marks the session as adding a new
            // profile.
            int profileID = listing.AddProfile ();
            SetProfileID (profileID);
        }
    }
}
