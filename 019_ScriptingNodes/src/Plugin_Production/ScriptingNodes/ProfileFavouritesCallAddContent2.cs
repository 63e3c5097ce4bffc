/*
 * Script node that adds a whole sequence of Content objects to a ProfileFavourites instance in one
 * call. Both input values are read first, and the sequence is forwarded unchanged only when the
 * instance exists. A null instance is skipped without logging, and the node completes either way.
 */
using System.Collections.Generic;

namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallAddContent2:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.InputPort<System.Collections.Generic.IEnumerable<LibraryContent.Database.Content>> contents { get; set; }

        #endregion

        public ProfileFavouritesCallAddContent2()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.contents           = new CalmScript.InputPort<System.Collections.Generic.IEnumerable<LibraryContent.Database.Content>>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value = this.profileFavourites.GetValue();
            // The sequence is read even if the instance turns out to be null. It is not checked
            // here, so a null sequence reaches AddContent as given.
            System.Collections.Generic.IEnumerable<LibraryContent.Database.Content> contents_value = this.contents.GetValue(); // Input

            if (profileFavourites_value != null)
            {
                profileFavourites_value.AddContent( contents_value );
            }

            SetAsDone();
        }
    }
}
