/*
 * Pause panel: both actions hide it and resume the book, and Exit also unloads the book and stops
 * and clears its audio.
 */
namespace Acronym
{
    public class Panel_Pause : Panel_Base
    {
        public void Resume()
        {
            SetActive(false);
            Book.Resume();
        }

        public void Exit()
        {
            SetActive(false);
            Book.Resume();
            Book.Loader.Unload();
            Book.Audio.StopAndClear();
        }
    }
}
