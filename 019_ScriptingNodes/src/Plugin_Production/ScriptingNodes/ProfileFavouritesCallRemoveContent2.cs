/*
 * Script node that removes a sequence of Content objects from a ProfileFavourites instance and
 * outputs the integer RemoveContent returns. Unlike the single-item removal nodes, it does not
 * branch: it always completes and reports the outcome as a number on removeCount.
 */
using System;
using System.Collections.Generic;

namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallRemoveContent2:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.InputPort<System.Collections.Generic.IEnumerable<LibraryContent.Database.Content>> contents { get; set; }

        public CalmScript.OutputPort<Int32> removeCount { get; set; }

        #endregion

        public ProfileFavouritesCallRemoveContent2()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.contents           = new CalmScript.InputPort<System.Collections.Generic.IEnumerable<LibraryContent.Database.Content>>();
            this.removeCount        = new CalmScript.OutputPort<Int32>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value = this.profileFavourites.GetValue();
            // The sequence is read before the instance check and is passed on without a null
            // check.
            System.Collections.Generic.IEnumerable<LibraryContent.Database.Content> contents_value = this.contents.GetValue(); // Input

            if (profileFavourites_value != null)
            {
                // The integer returned by RemoveContent is written to removeCount unchanged.
                this.removeCount.Value = profileFavourites_value.RemoveContent( contents_value );
            }
            else
            {
                // A null instance logs an error and reports 0. On the output, that looks the same
                // as a call that returned 0.
                LogError( "Instance 'profileFavourites' is null!" );

                this.removeCount.Value = default(Int32);
            }

            SetAsDone();
        }
    }
}
