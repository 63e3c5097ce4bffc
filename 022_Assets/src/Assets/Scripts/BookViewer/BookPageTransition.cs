namespace Acronym
{
    /// <summary>
    /// How the current page gives way to the previous one: its fade (or turn) time, the wait before the page loads,
    /// and whether the loading panel shows meanwhile.
    /// </summary>
    [System.Serializable]
    public class BookPageTransition
    {
        public float StopCurrentPageDuration;
        public float LoadPageDelay;
        public bool ShowLoadingpanel;
    }
}
