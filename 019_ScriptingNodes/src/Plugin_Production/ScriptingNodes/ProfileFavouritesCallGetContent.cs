/*
 * Script node that fetches the Content at a given index from a ProfileFavourites instance and
 * writes it to its result port. Unlike the add nodes, it reports a missing instance as an error.
 */
using System;

namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallGetContent:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.InputPort<Int32> index { get; set; }

        public CalmScript.OutputPort<LibraryContent.Database.Content> result { get; set; }

        #endregion

        public ProfileFavouritesCallGetContent()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.index              = new CalmScript.InputPort<Int32>();
            this.result             = new CalmScript.OutputPort<LibraryContent.Database.Content>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                // The index reaches GetContent unchanged, so how out-of-range values behave is
                // decided by that method.
                this.result.Value = profileFavourites_value.GetContent( (Int32)this.index );
            }
            else
            {
                // On a null instance the output is still assigned, to the type's default, so it is
                // overwritten rather than left holding an earlier value.
                LogError( "Instance 'profileFavourites' is null!" );

                this.result.Value = default(LibraryContent.Database.Content);
            }

            SetAsDone();
        }
    }
}
