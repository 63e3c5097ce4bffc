/*
 * Groups the enums shared by content and user data: lock state, content category, difficulty and
 * unlock condition. Content's sorting and the type/difficulty filter compare these values.
 */
namespace QuickClips
{
    public class Helper
    {
        public enum ContentState
        {
            LOCKED,
            UNLOCKED
        }
        public enum ContentType
        {
            NONE,
            SONG,
            TVSERIES,
            STORYBOOK
        }
        public enum Difficult
        {
            EASY,
            NORMAL,
            HARD
        }
        public enum UnlockCondition
        {
            NONE,
            ONE,
            VIP
        }
    }
}
