/*
 * Runs the node's true branch when the profile manager for the persistent data path lists at least
 * one profile, and the false branch otherwise.
 */
using UnityEngine;

namespace Profiles.ScriptingNodes
{
    class HasProfilesAction : CalmScript.BranchScriptAction
    {
        protected override void OnExecuted()
        {
            bool hasProfiles = false;

            var manager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
            // A null manager leaves hasProfiles false, so the false branch runs.
            if (manager != null)
            {
                var enumerator = manager.Listing.Profiles.GetEnumerator();
                // A single successful MoveNext proves the listing is non-empty; no further
                // profiles are read.
                if (enumerator.MoveNext())
                {
                    hasProfiles = true;
                }
            }

            if (hasProfiles)
            {
                base.ExecuteOnTrue();
            }
            else
            {
                base.ExecuteOnFalse();
            }
        }
    }
}
