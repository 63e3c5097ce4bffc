/*
 * Script node that reads the ContentCount property of a ProfileFavourites instance onto an integer
 * result port. A null instance logs an error and outputs 0, and the node completes either way.
 */
using System;

namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesGetContentCount:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.OutputPort<Int32> result { get; set; }

        #endregion

        public ProfileFavouritesGetContentCount()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.result             = new CalmScript.OutputPort<Int32>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                this.result.Value = profileFavourites_value.ContentCount;
            }
            else
            {
                LogError( "Instance 'profileFavourites' is null!" );

                // The fallback 0 is the same value a ContentCount of zero would produce, so only
                // the logged error marks a missing instance.
                this.result.Value = default(Int32);
            }

            SetAsDone();
        }
    }
}
