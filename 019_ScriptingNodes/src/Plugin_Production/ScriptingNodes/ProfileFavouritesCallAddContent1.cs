/*
 * Script node that adds a single Content object to a ProfileFavourites instance. Like the ID-based
 * variant, it does nothing when the instance is null and always completes.
 */
namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallAddContent1:
        CalmScript.ScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.InputPort<LibraryContent.Database.Content> content { get; set; }

        #endregion

        public ProfileFavouritesCallAddContent1()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.content            = new CalmScript.InputPort<LibraryContent.Database.Content>();
        }

        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                // Unlike the instance port, the content port is passed as written rather than
                // through GetValue().
                profileFavourites_value.AddContent( this.content );
            }

            SetAsDone();
        }
    }
}
