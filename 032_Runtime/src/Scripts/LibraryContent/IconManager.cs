using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CalmAndroid;
using LibraryContent.Database;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LibraryContent
{
    /// <summary>Controller that is responsible for loading and caching icon sprites of the learning library.</summary>
    public sealed class IconManager
    {
        // The default PPU to use when loading icon sprites.
        private const float DefaultPixelsPerUnit = 100f;
        
        /// <summary>
        /// Path prefix that marks a file inside an Android archive, which ReadFileFromPath reads
        /// through AndroidAssets instead of File.
        /// </summary>
        private const string AndroidJarPathPrefix = "jar:";
        
        // Pixel-per-unit number for the created icon sprites.
        private float pixelsPerUnit = DefaultPixelsPerUnit;

        // Loaded sprites.
        private Dictionary<int, RefSprite> loadedIcons = new Dictionary<int, RefSprite>();

        // Database this manager is attached to.
        private readonly ContentDatabase database;

        // Cache this manager is attached to.
        private readonly ContentCache cache;

        // Downloader that is used to download icon content files.
        private readonly ContentAssetFileDownloader downloader;

        // Default icon sprite for the complete subjects.
        private Sprite defaultSubjectIcon = null;
        
        // Default icon for the courses.
        private Sprite defaultCourseIcon = null;

        // Default icon for the content.
        private Sprite defaultContentIcon = null;
        
        // Map from content media type to the default icon.
        private readonly Dictionary<LibraryContent.Database.MediaType, ContentMediaDefaultIcon> 
            defaultContentMediaIcons = new Dictionary<LibraryContent.Database.MediaType, ContentMediaDefaultIcon>();


        /// <returns>Pixel per unit value that will be used when creating the new icon sprites.</returns>
        public float PixelsPerUnit
        {
            // Only sprites created after a change use the new value.
            get { return this.pixelsPerUnit; }
            set { this.pixelsPerUnit = value; }
        }

        /// <returns>Number of loaded icon sprites.</returns>
        public int LoadedIconCount { get { return this.loadedIcons.Count; } }

        /// <value>The default icon sprite by default for all subjects.</value>
        public Sprite DefaultSubjectIcon
        {
            // May be null. GetIconAsync then returns false for subjects without an icon file.
            get { return this.defaultSubjectIcon; }
            set { this.defaultSubjectIcon = value; }
        }

        /// <value>The default icon sprite by default for all courses.</value>
        public Sprite DefaultCourseIcon
        {
            get { return this.defaultCourseIcon; }
            set { this.defaultCourseIcon = value; }
        }

        /// <value>The default icon sprite by default for all contents.</value>
        public Sprite DefaultContentIcon
        {
            get { return this.defaultContentIcon; }
            set { this.defaultContentIcon = value; }
        }


        // Construct a new instance.
        internal IconManager(ContentDatabase database, ContentCache cache, ContentAssetFileDownloader downloader)
        {
            // The manager keeps these references but does not own their lifetime.
            this.database = database;
            this.cache = cache;
            this.downloader = downloader;
        }

        /// <summary>
        /// Prepare the given icon file.
        /// <br/>
        /// If the file does not exist in the cache, a download will be started.
        /// </summary>
        /// <param name="assetFile">Icon content file.</param>
        private void PrepareIconAsset(AssetFile assetFile)
        {
            // The result is discarded, but the synchronous load inside still adds a reference.
            // Every prepare therefore keeps the sprite alive until a matching UnloadIcon or
            // UnloadAllIcons.
            this.GetIconAssetAsync(assetFile, null);
        }


        /// <summary>
        /// Retrieve the icon sprite for the specified file.
        /// <br/>
        /// This assumes that the icon file to exist.
        /// </summary>
        /// <param name="assetFile">File of the sprite.</param>
        /// <returns>The sprite for the file or <code>null</code> if unable to load.</returns>
        private Sprite GetIconAssetSync(AssetFile assetFile)
        {
            // Find existing sprite.
            RefSprite sprite;
            // Every successful lookup adds one reference, so each sprite handed out, including by
            // the Prepare methods, must be paired with one UnloadIcon call before its texture is
            // freed. An entry whose sprite was destroyed fails IsValid and is replaced by a fresh
            // load below instead of being returned.
            if (this.loadedIcons.TryGetValue(assetFile.ID, out sprite) && sprite.IsValid)
            {
                sprite.AddRef();
                return sprite.Sprite;
            }

            // Find the file from the cache.
            string iconFilePath = this.cache.GetAssetFile(assetFile, true);
            // A null or empty path means the file is not in the cache. Returning null here is what
            // makes the asynchronous path fall through to a download.
            if (string.IsNullOrEmpty(iconFilePath))
                return null;

            // Try to load a new sprite.
            Sprite loadedSprite = this.LoadIconFromPath(assetFile.ID, iconFilePath);
            if (loadedSprite != null)
            {
                // The count starts at zero, so this AddRef makes it one for the caller that
                // triggered the load. Assigning by index also replaces an invalid entry left under
                // the same ID.
                RefSprite refSprite = new RefSprite(assetFile.ID, loadedSprite);
                refSprite.AddRef();
                this.loadedIcons[assetFile.ID] = refSprite;
            }
            else
            {
                // Failures are not cached, so every later request for this file reads and decodes
                // it from disk again.
                Debug.LogErrorFormat("Unable to load icon (file ID: {0}) from disk.", assetFile.ID);
            }

            return loadedSprite;
        }

        /// <summary>
        /// Retrieve the icon sprite for the specified file.
        /// <br/>
        /// This assumes that the icon file to exist.
        /// </summary>
        /// <remarks>
        /// If the file does not exist in the cache, it is downloaded first.
        /// </remarks>
        /// <param name="assetFile">File to fetch the sprite for.</param>
        /// <param name="callback">Callback to call when the icon sprite is retrieved.</param>
        private void GetIconAssetAsync(AssetFile assetFile, IconResultCallback callback)
        {
            // Try retrieving the icon right away.
            Sprite downloadedSprite = this.GetIconAssetSync(assetFile);
            if (downloadedSprite != null)
            {
                callback?.Invoke(assetFile, downloadedSprite);
                return;
            }
            
            // If the file does not exist in the cache, download it first.
            this.downloader.DownloadAsset(assetFile, (AssetFile downloadFile, bool success, string errorID) =>
            {
                if (success)
                {
                    // Looks the sprite up again through the cache rather than using the downloaded
                    // data directly, so the new sprite gets its reference and cache entry exactly
                    // as in a normal load.
                    downloadedSprite = this.GetIconAssetSync(assetFile);
                    callback?.Invoke(assetFile, downloadedSprite);
                }
                else
                {
                    Debug.LogErrorFormat("Failed the download an icon (file ID: {0}), error: {1}", assetFile.ID, errorID);
                }
            });
        }

        /// <summary>
        /// Load the sprite for the icon at a specific file.
        /// <br/>
        /// This assumes that the file exists.
        /// </summary>
        /// <param name="fileID">ID of the icon file.</param>
        /// <param name="iconFilePath">Path do the sprite file.</param>
        /// <returns>Sprite that was loaded or <code>null</code> if failed to load.</returns>
        private Sprite LoadIconFromPath(int fileID, string iconFilePath)
        {
            // Read errors such as a missing file throw out of here and are not caught by the icon
            // lookup.
            byte[] fileData = this.ReadFileFromPath(iconFilePath);
            string assetName = string.Format("icon_{0}", fileID);
            
            // Create a texture from the sprite file.
            Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            texture.name = assetName;
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;
            // A null return tells GetIconAssetSync to log the failure and skip caching.
            if (!texture.LoadImage(fileData, true))
                return null;
            
            // Create a sprite from the texture.
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            Sprite sprite = Sprite.Create(texture, rect, pivot, this.pixelsPerUnit, 0);
            if (sprite != null)
                sprite.name = assetName;

            return sprite;
        }


        /// <summary>Read file content bytes from the given file.</summary>
        /// <param name="filePath">Path to the file</param>
        /// <returns>Loaded bytes</returns>
        private byte[] ReadFileFromPath(string filePath)
        {
            // On Android, we might be reading files from Jar archives.
            if (Application.platform == RuntimePlatform.Android && filePath.StartsWith(AndroidJarPathPrefix))
            {
                using (Stream fileStream = AndroidAssets.OpenFileRead(filePath, false))
                {
                    // Capacity is the stream length, but at least 64 KiB. For example, a 10
                    // 000-byte file starts with 65 536 bytes and a 200 000-byte file with 200 000.
                    using (MemoryStream memoryStream = new MemoryStream(Mathf.Max((int)fileStream.Length, 65536)))
                    {
                        byte[] buffer = new byte[6144];
                        
                        int count;
                        // Reads in 6144-byte chunks until the stream reports zero bytes.
                        while ((count = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            memoryStream.Write(buffer, 0, count);
                        }
                        
                        // The array is sized to the bytes actually written, not to the larger
                        // capacity. The seek is needed because the write left the position at the
                        // end, and reading from there would copy nothing and leave the array all
                        // zeros.
                        byte[] bytes = new byte[memoryStream.Length];
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        memoryStream.Read(bytes, 0, bytes.Length);

                        return bytes;
                    }
                }
            }

            // Fallback normal file loading.
            return File.ReadAllBytes(filePath);
        }

        /// <summary>
        /// Release the icon for the specific file.
        /// <br/>
        /// This will be called by controller of the file once no one wants the icon anymore.
        /// </summary>
        /// <remarks>
        /// Previously fetched or prepared sprites are not automatically released.
        /// </remarks>
        /// <param name="assetFile">File to release the icon sprite of.</param>
        private void UnloadIconAsset(AssetFile assetFile)
        {
            RefSprite refSprite;
            if (this.loadedIcons.TryGetValue(assetFile.ID, out refSprite))
            {
                // The sprite and its texture are destroyed only when the last reference is
                // released. An ID with no entry, such as one never loaded or already removed, is
                // ignored, so extra unloads after removal are harmless.
                if (refSprite.ReleaseRef() <= 0)
                {
                    refSprite.Destroy();
                    this.loadedIcons.Remove(assetFile.ID);
                }
            }
        }


        /// <summary>
        /// Retrieve the default icon for a given subject.
        /// <br/>
        /// This is called when the subject don't have an icon set.
        /// </summary>
        /// <param name="subject">Subject we are handling</param>
        /// <returns>Default subject icon sprite</returns>
        public Sprite GetDefaultSubjectIcon(Subject subject)
        {
            // Currently just returns the manual setting.
            return this.defaultSubjectIcon;
        }

        /// <summary>
        /// Retrieve the default icon for a given  course.
        /// <br/>
        /// This is called when the course don't have an icon set.
        /// </summary>
        /// <param name="course">Course we are handling</param>
        /// <returns>Default course icon sprite</returns>
        public Sprite GetDefaultCourseIcon(Course course)
        {
            // Currently just returns the manual setting.
            return this.defaultCourseIcon;
        }

        /// <summary>
        /// Retrieve the default icon for a given content.
        /// <br/>
        /// This is called when the content don't have an icon set.
        /// </summary>
        /// <param name="content">Content we are handling</param>
        /// <returns>Default content icon sprite</returns>
        public Sprite GetDefaultContentIcon(Content content)
        {
            // Find a matching media icon.
            ContentMediaDefaultIcon mediaDefaultIcon;
            // Lookup order: the sub-type icon, then the media type's own icon, then the plain
            // content default. A null content skips straight to the plain default, which may
            // itself be null.
            if (content != null && this.defaultContentMediaIcons.TryGetValue(content.MediaType, out mediaDefaultIcon))
            {
                Sprite sprite = mediaDefaultIcon.GetIcon(content.MediaSubType);
                if (sprite != null)
                    return sprite;
            }
            
            // Fallback to plain default.
            return this.defaultContentIcon;
        }

        /// <summary>
        /// Set a custom default icon for a content media.
        /// <br/>
        /// Content will be matched by its media classification.
        /// </summary>
        /// <param name="mediaType">MediaType to set the icon for</param>
        /// <param name="sprite">Custom icon sprite</param>
        public void SetDefaultContentMediaIcon(LibraryContent.Database.MediaType mediaType, Sprite sprite)
        {
            ContentMediaDefaultIcon defaultIcon;
            // Entries are created on first use. Setting only a sub icon leaves the media default
            // null, so other sub-types of that media type still fall back to the plain content
            // default.
            if (!this.defaultContentMediaIcons.TryGetValue(mediaType, out defaultIcon))
            {
                defaultIcon = new ContentMediaDefaultIcon();
                this.defaultContentMediaIcons.Add(mediaType, defaultIcon);
            }
            // Passing null clears the media-level icon, so content falls back to the plain
            // default.
            defaultIcon.SetIcon(sprite);
        }

        /// <summary>
        /// Set a custom default icon for a content media.
        /// <br/>
        /// Content will be matched by its media classification.
        /// </summary>
        /// <param name="mediaType">MediaType to set the icon for</param>
        /// <param name="mediaSubType">Sub type to set the icon for</param>
        /// <param name="sprite">Custom icon sprite</param>
        public void SetDefaultContentMediaSubIcon(LibraryContent.Database.MediaType mediaType, int mediaSubType, Sprite sprite)
        {
            ContentMediaDefaultIcon defaultIcon;
            if (!this.defaultContentMediaIcons.TryGetValue(mediaType, out defaultIcon))
            {
                defaultIcon = new ContentMediaDefaultIcon();
                this.defaultContentMediaIcons.Add(mediaType, defaultIcon);
            }
            // Passing null for a sub-type makes that sub-type fall back to the media-level icon,
            // because null sub icons are skipped on lookup.
            defaultIcon.SetSubIcon(mediaSubType, sprite);
        }

        /// <summary>
        /// Prepare the subject icon for later use.
        /// <br/>
        /// If the subject icon is missing, it is downloaded first. If the request fails, the failure will be ignored.
        /// </summary>
        /// <param name="subject">Subject to retrieve the icon for.</param>
        /// <exception cref="ArgumentNullException">Subject is <code>null</code></exception>
        public void PrepareIcon(Subject subject)
        {
            // A subject without an icon file is skipped silently and nothing is downloaded.
            if (subject == null)
                throw new ArgumentNullException("subject");

            AssetFile assetFile = subject.GetIconFile();
            if (assetFile != null)
                this.PrepareIconAsset(assetFile);
        }

        /// <summary>
        /// Prepare the course icon for later use.
        /// <br/>
        /// If the subject icon is missing, it is downloaded first. If the request fails, the failure will be ignored.
        /// </summary>
        /// <param name="course">Course to retrieve the icon for.</param>
        /// <exception cref="ArgumentNullException">Course is <code>null</code></exception>
        public void PrepareIcon(Course course)
        {
            if (course == null)
                throw new ArgumentNullException("course");

            AssetFile assetFile = course.GetIconFile();
            if (assetFile != null)
                this.PrepareIconAsset(assetFile);
        }

        /// <summary>
        /// Prepare the content icon for later use.
        /// <br/>
        /// If the subject icon is missing, it is downloaded first. If the request fails, the failure will be ignored.
        /// </summary>
        /// <param name="content">Content to retrieve the icon for.</param>
        /// <exception cref="ArgumentNullException">Subject is <code>null</code></exception>
        public void PrepareIcon(Content content)
        {
            if (content == null)
                throw new ArgumentNullException("content");

            AssetFile assetFile = content.GetIconFile();
            if (assetFile != null)
                this.PrepareIconAsset(assetFile);
        }

        /// <summary>
        /// Prepare all icons under the given subject (e.g. subject, course and content icons).
        /// <br/>
        /// If any of the icons are missing, they are downloaded first. If the request for the icon fails, the failure
        /// will be ignored.
        /// </summary>
        /// <param name="subject">Subject to retrieve the icons for.</param>
        /// <exception cref="ArgumentNullException">Subject is <code>null</code></exception>
        public void PrepareSubjectIcons(Subject subject)
        {
            if (subject == null)
                throw new ArgumentNullException("subject");

            // The parent icon is prepared before its children, and the unload methods walk the
            // same tree, so references stay balanced.
            this.PrepareIcon(subject);
            
            Course[] courses = subject.Courses;
            if (courses != null)
            {
                foreach (Course course in courses)
                    this.PrepareCourseIcons(course);
            }
        }
        
        /// <summary>
        /// Prepare all icons under the given course (e.g. course and content icons).
        /// <br/>
        /// If any of the icons are missing, they are downloaded first. If the request for the icon fails, the failure
        /// will be ignored.
        /// </summary>
        /// <param name="course">Course to retrieve the icons for.</param>
        /// <exception cref="ArgumentNullException">Course is <code>null</code></exception>
        public void PrepareCourseIcons(Course course)
        {
            if (course == null)
                throw new ArgumentNullException("course");

            this.PrepareIcon(course);
            
            // A content that appears in several learning paths is prepared once per appearance,
            // and each appearance holds its own reference. The matching UnloadCourseIcons walks
            // the same tree and releases the same number.
            LibraryContent.Database.LearningPath[] learningPaths = course.LearningPaths;
            if (learningPaths != null)
            {
                foreach (LibraryContent.Database.LearningPath learningPath in learningPaths)
                    this.PrepareLearningPathIcons(learningPath);
            }
        }

        /// <summary>
        /// Prepare all icons under the given learning path icons (e.g. contents).
        /// <br/>
        /// If any of the icons are missing, they are downloaded first. If the request for the icon fails, the failure
        /// will be ignored.
        /// </summary>
        /// <param name="learningPath">Learning path to retrieve the icons for.</param>
        /// <exception cref="ArgumentNullException">Learning Path is <code>null</code></exception>
        public void PrepareLearningPathIcons(LibraryContent.Database.LearningPath learningPath)
        {
            if (learningPath == null)
                throw new ArgumentNullException("learningPath");

            Content[] contentList = learningPath.Contents;
            if (contentList != null)
            {
                foreach (Content content in contentList)
                    this.PrepareIcon(content);
            }
        }

        /// <summary>
        /// Prepare all icons from their files.
        /// <br/>
        /// If any of the icons are missing, they are downloaded first. If the request for the icon fails, the failure
        /// will be ignored.
        /// </summary>
        public void PrepareAllIcons()
        {
            // Each call adds one reference per icon file found in the database. Calling it twice,
            // or combining it with PrepareSubjectIcons, needs the same number of unloads before
            // any icon is freed.
            this.PrepareAllSubjectIcons();
            this.PrepareAllCourseIcons();
            this.PrepareAllContentIcons();
        }

        /// <summary>
        /// Prepare all subject icons either from cache or download them if missing.
        /// <br/>
        /// If any of the icons are missing, they are downloaded first. If the request for the icon fails, the failure
        /// will be ignored.
        /// </summary>
        public void PrepareAllSubjectIcons()
        {
            Subject[] subjects = this.database.GetAllSubjects();
            if (subjects != null)
            {
                foreach (Subject subject in subjects)
                    this.PrepareIcon(subject);
            }
        }
        
        /// <summary>
        /// Prepare all course icons either from cache or download them if missing.
        /// <br/>
        /// If any of the icons are missing, they are downloaded first. If the request for the icon fails, the failure
        /// will be ignored.
        /// </summary>
        public void PrepareAllCourseIcons()
        {
            Course[] courses = this.database.GetAllCourses();
            if (courses != null)
            {
                foreach (Course course in courses)
                    this.PrepareIcon(course);
            }
        }

        /// <summary>
        /// Prepare all content icons either from cache or download them if missing.
        /// <br/>
        /// If any of the icons are missing, they are downloaded first. If the request for the icon fails, the failure
        /// will be ignored.
        /// </summary>
        public void PrepareAllContentIcons()
        {
            Content[] contents = this.database.GetAllContents();
            if (contents != null)
            {
                foreach (Content content in contents)
                    this.PrepareIcon(content);
            }
        }


        /// <summary>
        /// Retrieve the icon sprite for the given subject.
        /// <br/>
        /// If the subject icon is not available, the default subject icon is returned instead.
        /// </summary>
        /// <param name="subject">Subject to retrieve the icon for.</param>
        /// <returns>Sprite for the icon.</returns>
        /// <exception cref="ArgumentNullException">Subject is <code>null</code></exception>
        public Sprite GetIconSync(Subject subject)
        {
            if (subject == null)
                throw new ArgumentNullException("subject");

            // The default-icon flag is not needed by this overload.
            bool useDefaultIcon;
            return this.GetIconSync(subject, out useDefaultIcon);
        }

        /// <summary>
        /// Retrieve the icon sprite for the given subject.
        /// <br/>
        /// If the subject icon is not available, the default subject icon is returned instead.
        /// </summary>
        /// <param name="subject">Subject to retrieve the icon for.</param>
        /// <param name="isDefaultIcon">If true, this icon is a default icon and not from the resource database.</param>
        /// <returns>Sprite for the icon.</returns>
        /// <exception cref="ArgumentNullException">Subject is <code>null</code></exception>
        public Sprite GetIconSync(Subject subject, out bool isDefaultIcon)
        {
            if (subject == null)
                throw new ArgumentNullException("subject");

            AssetFile assetFile = subject.GetIconFile();
            if (assetFile != null)
            {
                // Loads only from the cache and never downloads. An icon not yet cached gives the
                // default here even if it will be downloaded later.
                Sprite sprite = this.GetIconAssetSync(assetFile);
                if (sprite != null)
                    isDefaultIcon = false;
                else
                {
                    isDefaultIcon = true;
                    // The default may itself be null. isDefaultIcon is still true in that case, so
                    // callers must check the sprite as well.
                    sprite = this.GetDefaultSubjectIcon(subject);
                }

                return sprite;
            }
            else
            {
                isDefaultIcon = true;
                return this.GetDefaultSubjectIcon(subject);
            }
        }

        /// <summary>
        /// Retrieve the icon sprite for the given subject.
        /// <br/>
        /// If the subject icon is not available, the default subject icon is returned instead.
        /// </summary>
        /// <param name="course">Course to retrieve the icon for.</param>
        /// <returns>Sprite for the icon.</returns>
        /// <exception cref="ArgumentNullException">Course is <code>null</code></exception>
        public Sprite GetIconSync(Course course)
        {
            if (course == null)
                throw new ArgumentNullException("course");

            bool useDefaultIcon;
            return this.GetIconSync(course, out useDefaultIcon);
        }

        /// <summary>
        /// Retrieve the icon sprite for the given course.
        /// <br/>
        /// If the course icon is not available, the default subject icon is returned instead.
        /// </summary>
        /// <param name="course">Course to retrieve the icon for.</param>
        /// <param name="isDefaultIcon">If true, this icon is a default icon and not from the resource database.</param>
        /// <returns>Sprite for the icon.</returns>
        /// <exception cref="ArgumentNullException">Course is <code>null</code></exception>
        public Sprite GetIconSync(Course course, out bool isDefaultIcon)
        {
            if (course == null)
                throw new ArgumentNullException("course");

            AssetFile assetFile = course.GetIconFile();
            if (assetFile != null)
            {
                Sprite sprite = this.GetIconAssetSync(assetFile);
                if (sprite != null)
                    isDefaultIcon = false;
                else
                {
                    isDefaultIcon = true;
                    sprite = this.GetDefaultCourseIcon(course);
                }

                return sprite;
            }
            else
            {
                isDefaultIcon = true;
                return this.GetDefaultCourseIcon(course);
            }
        }

        /// <summary>
        /// Retrieve the icon sprite for the given subject.
        /// <br/>
        /// If the subject icon is not available, the default subject icon is returned instead.
        /// </summary>
        /// <param name="content">Content to retrieve the icon for.</param>
        /// <returns>Sprite for the icon.</returns>
        /// <exception cref="ArgumentNullException">Content is <code>null</code></exception>
        public Sprite GetIconSync(Content content)
        {
            if (content == null)
                throw new ArgumentNullException("content");

            bool useDefaultIcon;
            return this.GetIconSync(content, out useDefaultIcon);
        }

        /// <summary>
        /// Retrieve the icon sprite for the given subject.
        /// <br/>
        /// If the subject icon is not available, the default subject icon is returned instead.
        /// </summary>
        /// <param name="content">Content to retrieve the icon for.</param>
        /// <param name="isDefaultIcon">If true, this icon is a default icon and not from the resource database.</param>
        /// <returns>Sprite for the icon.</returns>
        /// <exception cref="ArgumentNullException">Content is <code>null</code></exception>
        public Sprite GetIconSync(Content content, out bool isDefaultIcon)
        {
            if (content == null)
                throw new ArgumentNullException("content");

            AssetFile assetFile = content.GetIconFile();
            if (assetFile != null)
            {
                Sprite sprite = this.GetIconAssetSync(assetFile);
                if (sprite != null)
                    isDefaultIcon = false;
                else
                {
                    isDefaultIcon = true;
                    sprite = this.GetDefaultContentIcon(content);
                }

                return sprite;
            }
            else
            {
                isDefaultIcon = true;
                return this.GetDefaultContentIcon(content);
            }
        }

        /// <summary>
        /// Get the icon sprite for the given subject and call given callback when retrieved.
        /// <br/>
        /// At maximum the callback will be called once.
        /// </summary>
        /// <param name="subject">Subject to always a icon sprite for.</param>
        /// <param name="callback">Callback to call when the icon is available.</param>
        /// <returns>If false, a default icon is unavailable.</returns>
        /// <exception cref="ArgumentNullException">Subject or callback is <code>null</code></exception>
        public bool GetIconAsync(Subject subject, SubjectIconResultCallback callback)
        {
            if (subject == null)
                throw new ArgumentNullException("subject");
            if (callback == null)
                throw new ArgumentNullException("callback");

            AssetFile assetFile = subject.GetIconFile();
            if (assetFile != null)
            {
                // A cached icon runs this callback synchronously, before GetIconAsync returns. An
                // uncached one runs it later from the downloader, and not at all if the download
                // fails. True is returned in every case. Exceptions from the caller's callback are
                // logged here so they never propagate into the downloader.
                this.GetIconAssetAsync(assetFile, (AssetFile resultFile, Sprite resultSprite) =>
                {
                    bool usingDefaultIcon = false;
                    if (resultSprite == null)
                    {
                        usingDefaultIcon = true;
                        resultSprite = this.GetDefaultSubjectIcon(subject);
                    }

                    try
                    {
                        callback(subject, resultSprite, usingDefaultIcon);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                });
                return true;
            }
            else
            {
                // Without an icon file the callback runs only when a default exists, and
                // synchronously. Otherwise it is never called and false is returned.
                Sprite resultSprite = this.GetDefaultSubjectIcon(subject);
                if (resultSprite != null)
                {
                    try
                    {
                        callback(subject, resultSprite, true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the icon sprite for the given course and call given callback when retrieved.
        /// <br/>
        /// At maximum the callback will be called once.
        /// </summary>
        /// <param name="course">Course to always a icon sprite for.</param>
        /// <param name="callback">Callback to call when the icon is available.</param>
        /// <returns>If false, a default icon is unavailable.</returns>
        /// <exception cref="ArgumentNullException">Course or callback is <code>null</code></exception>
        public bool GetIconAsync(Course course, CourseIconResultCallback callback)
        {
            if (course == null)
                throw new ArgumentNullException("course");
            if (callback == null)
                throw new ArgumentNullException("callback");

            AssetFile assetFile = course.GetIconFile();
            if (assetFile != null)
            {
                this.GetIconAssetAsync(assetFile, (AssetFile resultFile, Sprite resultSprite) =>
                {
                    bool usingDefaultIcon = false;
                    if (resultSprite == null)
                    {
                        usingDefaultIcon = true;
                        resultSprite = this.GetDefaultCourseIcon(course);
                    }

                    try
                    {
                        callback(course, resultSprite, usingDefaultIcon);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                });
                return true;
            }
            else
            {
                Sprite resultSprite = this.GetDefaultCourseIcon(course);
                if (resultSprite != null)
                {
                    try
                    {
                        callback(course, resultSprite, true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the icon sprite for the given content and call given callback when retrieved.
        /// <br/>
        /// At maximum the callback will be called once.
        /// </summary>
        /// <param name="content">Content to always a icon sprite for.</param>
        /// <param name="callback">Callback to call when the icon is available.</param>
        /// <returns>If false, a default icon is unavailable.</returns>
        /// <exception cref="ArgumentNullException">Content or callback is <code>null</code></exception>
        public bool GetIconAsync(Content content, ContentIconResultCallback callback)
        {
            if (content == null)
                throw new ArgumentNullException("content");
            if (callback == null)
                throw new ArgumentNullException("callback");

            AssetFile assetFile = content.GetIconFile();
            if (assetFile != null)
            {
                this.GetIconAssetAsync(assetFile, (AssetFile resultFile, Sprite resultSprite) =>
                {
                    bool usingDefaultIcon = false;
                    if (resultSprite == null)
                    {
                        usingDefaultIcon = true;
                        resultSprite = this.GetDefaultContentIcon(content);
                    }

                    try
                    {
                        callback(content, resultSprite, usingDefaultIcon);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                });
                return true;
            }
            else
            {
                Sprite resultSprite = this.GetDefaultContentIcon(content);
                if (resultSprite != null)
                {
                    try
                    {
                        callback(content, resultSprite, true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Release the icon for the specific subject.
        /// <br/>
        /// This will be called by controller of the subject once no one wants the icon anymore.
        /// </summary>
        /// <remarks>
        /// Previously fetched or prepared sprites are not automatically released.
        /// </remarks>
        /// <param name="subject">Subject to release the icon sprite of.</param>
        /// <exception cref="ArgumentNullException">Subject is <code>null</code></exception>
        public void UnloadIcon(Subject subject)
        {
            if (subject == null)
                throw new ArgumentNullException("subject");

            AssetFile assetFile = subject.GetIconFile();
            if (assetFile != null)
                this.UnloadIconAsset(assetFile);
        }

        /// <summary>
        /// Release the icon for the specific course.
        /// <br/>
        /// This will be called by controller of the course once no one wants the icon anymore.
        /// </summary>
        /// <remarks>
        /// Previously fetched or prepared sprites are not automatically released.
        /// </remarks>
        /// <param name="course">Course to release the icon sprite of.</param>
        /// <exception cref="ArgumentNullException">Course is <code>null</code></exception>
        public void UnloadIcon(Course course)
        {
            if (course == null)
                throw new ArgumentNullException("course");

            AssetFile assetFile = course.GetIconFile();
            if (assetFile != null)
                this.UnloadIconAsset(assetFile);
        }

        /// <summary>
        /// Release the icon for the specific content.
        /// <br/>
        /// This will be called by controller of the content once no one wants the icon anymore.
        /// </summary>
        /// <remarks>
        /// Previously fetched or prepared sprites are not automatically released.
        /// </remarks>
        /// <param name="content">Content to release the icon sprite of.</param>
        /// <exception cref="ArgumentNullException">Content is <code>null</code></exception>
        public void UnloadIcon(Content content)
        {
            if (content == null)
                throw new ArgumentNullException("content");

            AssetFile assetFile = content.GetIconFile();
            if (assetFile != null)
                this.UnloadIconAsset(assetFile);
        }

        /// <summary>
        /// Unload all icons under the childs of the given subject (e.g. the subject, courses and contents).
        /// <br/>
        /// Previously retrieved or prepared icon sprites are not automatically unloaded.
        /// </summary>
        /// <param name="subject">Subject to unload the icons of.</param>
        /// <exception cref="ArgumentNullException">Subject is <code>null</code></exception>
        public void UnloadSubjectIcons(Subject subject)
        {
            if (subject == null)
                throw new ArgumentNullException("subject");

            this.UnloadIcon(subject);

            Course[] courses = subject.Courses;
            if (courses != null)
            {
                foreach (Course course in courses)
                    this.UnloadCourseIcons(course);
            }
        }

        /// <summary>
        /// Unload all icons under the childs of the given course (e.g. the course and contents).
        /// <br/>
        /// Previously retrieved or prepared icon sprites are not automatically unloaded.
        /// </summary>
        /// <param name="course">Course to unload the icons of.</param>
        /// <exception cref="ArgumentNullException">Course is <code>null</code></exception>
        public void UnloadCourseIcons(Course course)
        {
            if (course == null)
                throw new ArgumentNullException("course");

            this.UnloadIcon(course);

            LibraryContent.Database.LearningPath[] learningPaths = course.LearningPaths;
            if (learningPaths != null)
            {
                foreach (LibraryContent.Database.LearningPath learningPath in learningPaths)
                    this.UnloadLearningPathIcons(learningPath);
            }
        }

        /// <summary>
        /// Unload all icons under the childs of the given learning path (e.g. contents).
        /// <br/>
        /// Previously retrieved or prepared icon sprites are not automatically unloaded.
        /// </summary>
        /// <param name="learningPath">Learning path to unload the icons of.</param>
        /// <exception cref="ArgumentNullException">Learning path is <code>null</code></exception>
        public void UnloadLearningPathIcons(LibraryContent.Database.LearningPath learningPath)
        {
            if (learningPath == null)
                throw new ArgumentNullException("learningPath");

            Content[] contents = learningPath.Contents;
            if (contents != null)
            {
                foreach (Content content in contents)
                    this.UnloadIcon(content);
            }
        }

        /// <summary>
        /// Release all loaded icons.
        /// <br/>
        /// Previously retrieved or prepared icon sprites are not automatically released.
        /// </summary>
        public void UnloadAllIcons()
        {
            // Destroys every sprite whatever its reference count, so sprites still held by callers
            // become destroyed Unity objects. Later UnloadIcon calls for them find no entry and do
            // nothing. Later lookups reload from the cache.
            foreach (var kv in this.loadedIcons)
                kv.Value.Destroy();
            
            this.loadedIcons.Clear();
        }

        /// <summary>
        /// Release all loaded subject icons.
        /// <br/>
        /// Previously retrieved or prepared subject icon sprites are not automatically released.
        /// </summary>
        public void UnloadAllSubjectIcons()
        {
            // Releases one reference per subject. Icons with extra references from other calls
            // stay loaded.
            Subject[] subjects = this.database.GetAllSubjects();
            if (subjects != null)
            {
                foreach (Subject subject in subjects)
                    this.UnloadIcon(subject);
            }
        }

        /// <summary>
        /// Release all loaded course icons.
        /// <br/>
        /// Previously retrieved or prepared course icon sprites are not automatically released.
        /// </summary>
        public void UnloadAllCourseIcons()
        {
            Course[] courses = this.database.GetAllCourses();
            if (courses != null)
            {
                foreach (Course course in courses)
                    this.UnloadIcon(course);
            }
        }

        /// <summary>
        /// Release all loaded content icons.
        /// <br/>
        /// Previously retrieved or prepared content icon sprites are not automatically released.
        /// </summary>
        public void UnloadAllContentIcons()
        {
            Content[] contents = this.database.GetAllContents();
            if (contents != null)
            {
                foreach (Content content in contents)
                    this.UnloadIcon(content);
            }
        }


        /// <summary>
        /// Delegate that is called when the icon sprite of a subject becomes available.
        /// </summary>
        public delegate void SubjectIconResultCallback(Subject subject, Sprite iconSprite, bool isDefaultIcon);

        /// <summary>
        /// Delegate that is called when the icon sprite of a course becomes available.
        /// </summary>
        public delegate void CourseIconResultCallback(Course course, Sprite iconSprite, bool isDefaultIcon);

        /// <summary>
        /// Delegate that is called when the icon sprite of a content becomes available.
        /// </summary>
        public delegate void ContentIconResultCallback(Content content, Sprite iconSprite, bool isDefaultIcon);
        
        /// <summary>
        /// Delegate that is called when the icon sprite of an icon file becomes available.
        /// </summary>
        private delegate void IconResultCallback(AssetFile iconFile, Sprite sprite);


        /// <summary>Helper class that can be used to keep track of sprite references.</summary>
        private class RefSprite
        {
            /// <summary>
            /// File ID kept only for the over-release log message.
            /// </summary>
            private readonly int fileID;
            private Sprite sprite;
            private int refCount;

            /// <summary>
            /// Uses Unity's object equality, so a sprite destroyed elsewhere also counts as invalid
            /// and is reloaded on the next lookup.
            /// </summary>
            public bool IsValid { get { return this.sprite != null; } }
            public Sprite Sprite { get { return this.sprite; } }


            public RefSprite(int fileID, Sprite sprite)
            {
                this.fileID = fileID;
                this.sprite = sprite;
                this.refCount = 0;
            }

            public int AddRef()
            {
                // The manager ignores the new count. Only ReleaseRef's result decides destruction.
                return ++this.refCount;
            }

            public int ReleaseRef()
            {
                --this.refCount;
                // Over-release is clamped to zero and logged rather than going negative, so the
                // entry is destroyed once and not twice.
                if (this.refCount < 0)
                {
                    this.refCount = 0;
                    Debug.LogErrorFormat("An icon sprite reference (file ID: {0}) was released once too many times" +
                                         ". This means that there is a problem somewhere.", this.fileID);
                }
                return this.refCount;
            }

            public void Destroy()
            {
                if (this.sprite != null)
                {
                    // The texture is read from the sprite before the sprite is destroyed. Each
                    // texture is created for exactly one sprite in LoadIconFromPath, so destroying
                    // it affects nothing else.
                    UnityEngine.Object.Destroy(this.sprite.texture);
                    UnityEngine.Object.Destroy(this.sprite);
                }
                // Clearing the field makes IsValid false and makes a repeated Destroy do nothing.
                this.sprite = null;
            }
        }


        /// <summary>
        /// Helper class to store content media type dependant default icons.
        /// </summary>
        private class ContentMediaDefaultIcon
        {
            // Icon that will always be used.
            private Sprite defaultIcon;
            
            // Icons that are meant for sub category.
            private readonly Dictionary<int, Sprite> subIcons = new Dictionary<int, Sprite>();

            
            public Sprite GetIcon(int mediaSubType)
            {
                Sprite sprite;
                // A stored null counts as no sub icon, which lets a sub-type be cleared without
                // removing its key.
                if (this.subIcons.TryGetValue(mediaSubType, out sprite) && sprite != null)
                    return sprite;

                return this.defaultIcon;
            }

            /// <summary>Set the default icon used for this category.</summary>
            /// <param name="sprite">The icon</param>
            public void SetIcon(Sprite sprite)
            {
                this.defaultIcon = sprite;
            }

            /// <summary>Set an icon for the specific media sub category.</summary>
            /// <param name="mediaSubType">Sub category index to set the icon for.</param>
            /// <param name="sprite">The icon</param>
            public void SetSubIcon(int mediaSubType, Sprite sprite)
            {
                // Replaces any earlier icon for this sub-type.
                this.subIcons[mediaSubType] = sprite;
            }
        }
    }
}
