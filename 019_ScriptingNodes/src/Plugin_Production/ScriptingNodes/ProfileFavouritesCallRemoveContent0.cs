/*
 * Branching script node that removes a favourite by content ID and routes execution by the
 * outcome. It takes the true branch when RemoveContent returns true and the false branch
 * otherwise.
 */
using System;

namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallRemoveContent0:
        CalmScript.BranchScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.InputPort<Int32> contentID { get; set; }

        #endregion

        public ProfileFavouritesCallRemoveContent0()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.contentID          = new CalmScript.InputPort<Int32>();
        }

        /// <summary>
        /// The node finishes through ExecuteOnTrue or ExecuteOnFalse instead of SetAsDone, and each
        /// path calls exactly one of them.
        /// </summary>
        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                if (profileFavourites_value.RemoveContent( (Int32)this.contentID ))
                {
                    ExecuteOnTrue();
                }
                else
                {
                    ExecuteOnFalse();
                }
            }
            else
            {
                // A null instance also takes the false branch, with no error logged, so the script
                // sees it the same as a failed removal.
                ExecuteOnFalse();
            }
        }
    }
}
