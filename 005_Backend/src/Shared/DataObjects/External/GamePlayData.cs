/*
 * Groups enums for media categories, content file types and server endpoint kinds.
 */
namespace BackendAPI {
    public enum ContentMediaType
    {
        None = 0,
        Song,
        Storybook,
        Activity,
        Exam
    }
    public enum ContentType
    {
        Video = 0,
        Audio = 1,
        Image = 2,
        Document = 3,
        AssetBundle = 4
    }
    public enum ServerEndpoint
    {
        /// <summary>
        /// Only Accounts is explicit, so Authentication is 1 and Regional is 2.
        /// </summary>
        Accounts = 0,
        Authentication,
        Regional
    }
}
