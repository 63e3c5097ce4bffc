/*
 * Script node that copies the AccountID property of a ProfileFavourites instance onto a 64-bit
 * result port. A null instance logs an error and outputs 0 instead, and the node completes in both
 * cases.
 */
using System;

namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesGetAccountID:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.OutputPort<Int64> result { get; set; }

        #endregion

        public ProfileFavouritesGetAccountID()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.result             = new CalmScript.OutputPort<Int64>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                this.result.Value = profileFavourites_value.AccountID;
            }
            else
            {
                LogError( "Instance 'profileFavourites' is null!" );

                // Because 0 is the fallback, a script cannot tell a missing instance from an
                // AccountID of 0 by the output alone; only the logged error shows the difference.
                this.result.Value = default(Int64);
            }

            SetAsDone();
        }
    }
}
