/*
 * Keeps one instantiated prefab per listed profile under a given parent Transform, following the
 * shared ProfilesListing. The constructor walks the listing and subscribes to its add and remove
 * events, which create or destroy single entries. Each entry carries its profile ID in a
 * ViewModelPayload under "ProfileID", and DestroyProfileEntry finds the entry again by that value.
 * Entries are built only once a prefab is set, and changing the prefab rebuilds all of them;
 * changing the parent moves the existing ones.
 */
using System.Collections.Generic;
using MVVM.ViewModel;
using UnityEngine;

namespace Profiles.MVVM
{
    public class ProfileListViewModel : ViewModel
    {
        private ProfilesManager profilesManager;

        /// <summary>
        /// May be null, in which case entries are placed at the scene root until
        /// SetProfileEntryParent moves them.
        /// </summary>
        private Transform profileEntryParent;

        private GameObject profileEntryPrefab;

        /// <summary>
        /// Entries owned by this view model, in creation order; used to reparent, rebuild and look
        /// up entries by ID.
        /// </summary>
        private List<GameObject> instantiatedProfileEntries = new List<GameObject> ();
        
		public ProfileListViewModel ()
		{
            profilesManager = ProfilesManager.GetProfileManager (UnityEngine.Application.persistentDataPath);

            ProfilesListing profileListing = profilesManager.Listing;
            foreach (int profileID in profileListing.Profiles) {
                CreateProfileEntry (profileID);
            }

            profileListing.OnProfileAdded += profileListing_OnProfileAdded;
            profileListing.OnProfileRemoved += profileListing_OnProfileRemoved;
        }


        private void profileListing_OnProfileAdded (int profileID)
        {
            CreateProfileEntry (profileID);
        }


        private void profileListing_OnProfileRemoved (int profileID)
        {
            DestroyProfileEntry (profileID);
        }


        public void SetProfileEntryParent (Transform parent)
        {
            if (profileEntryParent != parent) {
                profileEntryParent = parent;

                for (int i = 0, count = instantiatedProfileEntries.Count; i < count; ++i) {
                    GameObject profileEntry = instantiatedProfileEntries[i];

                    Transform transform = profileEntry.GetComponent<Transform> ();
                    // Passing false keeps each entry's local position, rotation and scale, so its
                    // layout is relative to the new parent.
                    transform.SetParent (profileEntryParent, false);
                }
            }
        }


        public void SetProfileEntryPrefab (GameObject prefab)
        {
            // The old entries were built from the previous prefab, so all of them are destroyed
            // and rebuilt from the current listing.
            if (profileEntryPrefab != prefab) {
                profileEntryPrefab = prefab;

                // reset instantiated profile entries
                for (int i = 0, count = instantiatedProfileEntries.Count; i < count; ++i) {
                    GameObject.Destroy (instantiatedProfileEntries[i]);
                }
                instantiatedProfileEntries.Clear ();

                // create profile entries
                ProfilesListing profileListing = profilesManager.Listing;
                foreach (int profileID in profileListing.Profiles) {
                    CreateProfileEntry (profileID);
                }
            }
        }


        private void CreateProfileEntry (int profileID)
        {
            // Without a prefab nothing is created; SetProfileEntryPrefab later builds entries for
            // the whole listing, so no profile is skipped.
            if (profileEntryPrefab == null) {
                return;
            }

            GameObject profileEntry = GameObject.Instantiate<GameObject> (profileEntryPrefab);
            // Profile ID 4 gets the name "profile_4".
            profileEntry.name = string.Format ("profile_{0}", profileID);
            
            Transform transform = profileEntry.GetComponent<Transform> ();
            transform.SetParent (profileEntryParent, false);

            // Reuses a payload component already on the prefab if there is one, otherwise adds
            // one, so every entry can carry its ID.
            ViewModelPayload payload = profileEntry.GetComponent<ViewModelPayload> ();
            if (payload == null) {
                payload = profileEntry.AddComponent<ViewModelPayload> ();
            }

            payload.SetPayload ("ProfileID", profileID);

            instantiatedProfileEntries.Add (profileEntry);
        }


        private void DestroyProfileEntry (int profileID)
        {
            for (int i = 0, count = instantiatedProfileEntries.Count; i < count; ++i) {
                GameObject profileEntry = instantiatedProfileEntries[i];

                ViewModelPayload payload = profileEntry.GetComponent<ViewModelPayload> ();
                if (payload != null) {

                    // Casts the payload back to int, matching the int stored by
                    // CreateProfileEntry.
                    int candidateProfileID = (int)payload.GetPayload ("ProfileID");
                    if (candidateProfileID == profileID) {
                        GameObject.Destroy (profileEntry);
                        // Returns after the first match, which also keeps the index loop from
                        // running past the list after RemoveAt shrinks it.
                        instantiatedProfileEntries.RemoveAt (i);

                        return;
                    }

                }
            }
        }
	}
}
