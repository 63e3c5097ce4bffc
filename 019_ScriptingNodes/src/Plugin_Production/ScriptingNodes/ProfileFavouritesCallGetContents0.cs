/*
 * Script node that publishes the array returned by a ProfileFavourites instance's parameterless
 * GetContents on its result port. When the instance is null, it logs an error and sets the result
 * to null, the default for an array, before completing.
 */
namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallGetContents0:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.OutputPort<LibraryContent.Database.Content[]> result { get; set; }

        #endregion

        public ProfileFavouritesCallGetContents0()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.result             = new CalmScript.OutputPort<LibraryContent.Database.Content[]>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                // The array from GetContents is placed on the port as returned.
                this.result.Value = profileFavourites_value.GetContents();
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
