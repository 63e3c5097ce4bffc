/*
 * Script node that asks a ProfileFavourites instance for its favourites of one MediaType and
 * publishes the resulting array. The media type arrives on its own input port. A null instance
 * logs an error, sets the result to null, and the node still completes.
 */
namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallGetContents2:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.InputPort<LibraryContent.Database.MediaType> mediaType { get; set; }

        public CalmScript.OutputPort<LibraryContent.Database.Content[]> result { get; set; }

        #endregion

        public ProfileFavouritesCallGetContents2()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.mediaType          = new CalmScript.InputPort<LibraryContent.Database.MediaType>();
            this.result             = new CalmScript.OutputPort<LibraryContent.Database.Content[]>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                // The cast turns the mediaType port into a MediaType value before the call. Any
                // selection by type happens inside GetContents.
                this.result.Value = profileFavourites_value.GetContents( (LibraryContent.Database.MediaType)this.mediaType );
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
