/*
 * Script node that looks up a profile's favourites through the static
 * FavouritesManager.GetProfileFavourites, using the account and profile identifiers read from its
 * two input ports. The returned object goes on the result port, where the ProfileFavourites nodes
 * can take it as their instance input.
 */
using System;

namespace Favourites.ScriptingNodes
{
    internal sealed class FavouritesManagerCallGetProfileFavourites:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Int64> accountID { get; set; }

        public CalmScript.InputPort<Int32> profileID { get; set; }

        public CalmScript.OutputPort<Favourites.ProfileFavourites> result { get; set; }

        #endregion

        public FavouritesManagerCallGetProfileFavourites()
        {
            this.accountID  = new CalmScript.InputPort<Int64>();
            this.profileID  = new CalmScript.InputPort<Int32>();
            this.result     = new CalmScript.OutputPort<Favourites.ProfileFavourites>();
        }

        protected override void OnExecuted()
        {
            // There is no null check here, so whatever the manager returns, including null, is
            // written to the output.
            this.result.Value = Favourites.FavouritesManager.GetProfileFavourites( (Int64)this.accountID /* Input */, (Int32)this.profileID /* Input */ );

            SetAsDone();
        }
    }
}
