using System.Collections;

namespace WelveTro.Pages
{
    /// <summary>
    /// The IPageObject interface defines an object that is part of a page, such as a graphic, audio clip, or an object prefab.
    /// </summary>
    public interface IPageObject
    {
        void Load();
        IEnumerator LoadAsync(bool loadConcurrently);
        void Unload();
        void EnableEditorPreview();
        void DisableEditorPreview();
        void PrepareForBuild();
    }
}
