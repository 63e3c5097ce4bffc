/*
 * Script node that requests part of a profile's favourites by forwarding its offset and count
 * inputs to GetContents, then publishes the returned array. A null ProfileFavourites instance logs
 * an error and yields a null array. Either way, the node completes.
 */
using System;

namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallGetContents1:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.InputPort<Int32> offset { get; set; }

        public CalmScript.InputPort<Int32> count { get; set; }

        public CalmScript.OutputPort<LibraryContent.Database.Content[]> result { get; set; }

        #endregion

        public ProfileFavouritesCallGetContents1()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.offset             = new CalmScript.InputPort<Int32>();
            this.count              = new CalmScript.InputPort<Int32>();
            this.result             = new CalmScript.OutputPort<LibraryContent.Database.Content[]>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                // Offset and count get no range checks here. For example, inputs of 10 and 5 reach
                // GetContents as exactly 10 and 5, and any clamping or failure for out-of-range
                // values is left to that method.
                this.result.Value = profileFavourites_value.GetContents( (Int32)this.offset, (Int32)this.count );
            }
            else
            {
                LogError( "Instance 'profileFavourites' is null!" );

                this.result.Value = default(LibraryContent.Database.Content[]);
            }

            SetAsDone();
        }
    }
}
