/*
 * Script node that adds one content item, given by its integer ID, to a ProfileFavourites instance
 * read from an input port. It has no outputs and completes whether or not the instance was
 * present.
 */
using System;

namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallAddContent0:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.InputPort<Int32> contentID { get; set; }

        #endregion

        public ProfileFavouritesCallAddContent0()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.contentID          = new CalmScript.InputPort<Int32>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            // A null instance is skipped silently. Nothing is logged, and the node still
            // completes.
            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                profileFavourites_value.AddContent( (Int32)this.contentID /* Input */ );
            }

            SetAsDone();
        }
    }
}
