/*
 * Branching script node that removes a single Content object from a ProfileFavourites instance. It
 * follows the true branch when RemoveContent returns true and the false branch otherwise.
 */
namespace Favourites.ScriptingNodes
{
    internal sealed class ProfileFavouritesCallRemoveContent1:
        CalmScript.BranchScriptAction
    {
        #region Ports

        public CalmScript.InputPort<Favourites.ProfileFavourites> profileFavourites { get; set; }

        public CalmScript.InputPort<LibraryContent.Database.Content> content { get; set; }

        #endregion

        public ProfileFavouritesCallRemoveContent1()
        {
            this.profileFavourites  = new CalmScript.InputPort<Favourites.ProfileFavourites>();
            this.content            = new CalmScript.InputPort<LibraryContent.Database.Content>();
        }

        /// <summary>
        /// Every path ends in exactly one of ExecuteOnTrue or ExecuteOnFalse, which replace the
        /// SetAsDone call used by non-branching nodes.
        /// </summary>
        protected override void OnExecuted()
        {
            Favourites.ProfileFavourites profileFavourites_value;

            if ((profileFavourites_value = this.profileFavourites.GetValue()) != null)
            {
                // The content port is passed as written rather than through GetValue().
                if (profileFavourites_value.RemoveContent( this.content ))
                {
                    ExecuteOnTrue();
                }
                else
                {
                    ExecuteOnFalse();
                }
            }
            else
            {
                // A null instance goes to the false branch silently, just like a removal that
                // returned false.
                ExecuteOnFalse();
            }
        }
    }
}
