/*
 * Keeps one account profile's favourite content items in memory and mirrors them to a JSON file of
 * integer IDs. The constructor loads that file from the path FavouritesManager supplies, resolving
 * each ID through the content database. The add and remove methods change the list, set isDirty
 * and call Save, which rewrites the whole file only when something changed. Every query returns a
 * new array, optionally filtered by media type or a predicate and paged by offset and count, so
 * callers never hold the live list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LibraryContent;
using LibraryContent.Database;
using UnityEngine;
using Utils;

namespace Favourites
{
    public sealed class ProfileFavourites
    {
        public long AccountID => accountID;

        private readonly long accountID;

        public int ProfileID => profileID;

        private readonly int profileID;

        /// <summary>
        /// Set by the add and remove methods and cleared only after a successful write, so the
        /// batch methods can call Save unconditionally without rewriting an unchanged file; if
        /// serialization throws, the flag stays set.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// Kept in insertion order. The add methods refuse items already present, but Load takes
        /// the file's IDs as they are.
        /// </summary>
        private List<Content> contentList;

        /// <summary>
        /// The on-disk shape stores only content IDs, never Content objects, so every load must
        /// resolve them against the database again.
        /// </summary>
        [Serializable]
        private struct FavouritesData
        {
            public int[] contents;
        }

        public int ContentCount => contentList.Count;

        internal ProfileFavourites(long accountID, int profileID)
        {
            this.accountID = accountID;
            this.profileID = profileID;

            // Load leaves the list null when the file is missing, fails to deserialize or has no
            // contents array; each of those cases ends as an empty list here.
            Load();
            if (contentList == null)
            {
                contentList = new List<Content>();
            }
        }

        private void Load()
        {
            var path = FavouritesManager.GetProfileFavouritesSavePath(accountID, profileID);

            if (!File.Exists(path))
            {
                return;
            }
            
            using (var fs = File.OpenRead(path))
            {
                if (Json.TryDeserialize<FavouritesData>(fs, false, out var data))
                {
                    var array = data.contents;
                    if (array != null)
                    {
                        contentList = new List<Content>(array.Length);
                        for (int i = 0; i < array.Length; i++)
                        {
                            // IDs the database cannot resolve are dropped, so the list can be
                            // shorter than the stored array; the file keeps them until the next
                            // change triggers a Save.
                            var content = ContentApplication.ContentDatabase.GetContentByID(array[i]);
                            if (content != null)
                            {
                                contentList.Add(content);
                            }
                        }
                    }
                }
            }
        }

        private void Save()
        {
            if (!isDirty)
            {
                return;
            }
            
            // Copies the IDs in list order, so the file preserves the order in which favourites
            // were added.
            int numContents = contentList.Count;
            var array = new int[numContents];
            for (int i = 0; i < numContents; i++)
            {
                array[i] = contentList[i].ID;
            }

            var destination = FavouritesManager.GetProfileFavouritesSavePath(accountID, profileID);
            var data = new FavouritesData()
            {
                contents = array,
            };
            
            // technically should use a Task here, but this could mean that 
            // saving becomes more complicated in certain situations
            using (var destinationFile = File.Create(destination))
            {
                // File.Create truncates any existing file, so this write replaces the whole stored
                // list rather than appending to it.
                Json.Serialize(data, destinationFile, true);
            }

            isDirty = false;
        }
        
        public Content[] GetContents()
        {
            // Returns a copy, so changing the array does not change the favourites or mark them
            // dirty.
            return contentList.ToArray();
        }

        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public Content[] GetContents(int offset, int count)
        {
            // An offset equal to Count is allowed and yields an empty array. For example, with 5
            // items, offset 3 and count 10, count is clipped to 2 and items 3 and 4 are returned.
            if (offset < 0 || offset > contentList.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            
            if (count == 0)
            {
                return new Content[0];
            }

            if (count > contentList.Count - offset)
            {
                count = contentList.Count - offset;
            }

            var result = new Content[count];
            contentList.CopyTo(offset, result, 0, count);
            return result;
        }
        
        public Content GetContent(int index)
        {
            // Has no check of its own; an invalid index throws from the List indexer.
            return contentList[index];
        }

        public Content[] GetContents(MediaType mediaType)
        {
            var list = new List<Content>(contentList.Count);

            
            for (int i = 0, count = contentList.Count; i < count; i++)
            {
                var content = contentList[i];
                if (content.MediaType == mediaType)
                {
                    list.Add(content);
                }
            }
            
            return list.ToArray();
        }

        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public Content[] GetContents(MediaType mediaType, int offset, int count)
        {
            // Offset is checked against the total item count, but the loop counts it only among
            // items of the requested type. For example, with items A, B, C, D where A, C and D
            // match, offset 1 and count 2 skip A and return C and D.
            if (offset < 0 || offset > contentList.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            if (count == 0)
            {
                return new Content[0];
            }
            
            // The result may hold fewer than count items when too few matching items follow the
            // offset.
            var list = new List<Content>(count);
            for (int i = 0, total = contentList.Count; i < total; i++)
            {
                var content = contentList[i];
                if (content.MediaType == mediaType)
                {
                    if (offset <= 0)
                    {
                        list.Add(content);
                        if (list.Count >= count)
                        {
                            break;
                        }
                    }
                    else
                    {
                        offset--;
                    }
                }
            }

            return list.ToArray();
        }

        /// <exception cref="ArgumentNullException"></exception>
        public Content[] GetContents(Predicate<Content> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException(nameof(match));
            }

            var list = new List<Content>(contentList.Count);
            for (int i = 0, count = contentList.Count; i < count; i++)
            {
                var content = contentList[i];
                if (match(content))
                {
                    list.Add(content);
                }
            }

            return list.ToArray();
        }
        
        /// <exception cref="ArgumentNullException"></exception>
        public Content[] GetContents(Predicate<Content> match, int offset, int count)
        {
            if (match == null)
            {
                throw new ArgumentNullException(nameof(match));
            }

            // Unlike the media-type overload, this one throws for neither offset nor count. A
            // count of zero or less returns an empty array, and a negative offset acts like zero
            // because matches are taken once offset is zero or below.
            if (count <= 0)
            {
                return new Content[0];
            }
            
            var list = new List<Content>(contentList.Count);
            for (int i = 0, total = contentList.Count; i < total; i++)
            {
                var content = contentList[i];
                if (match(content))
                {
                    if (offset <= 0)
                    {
                        list.Add(content);
                        if (list.Count >= count)
                        {
                            break;
                        }
                    }
                    else
                    {
                        offset--;
                    }
                }
            }

            return list.ToArray();
        }

        public void AddContent(int contentID)
        {
            // Non-positive IDs throw, while positive IDs the database does not know are silently
            // ignored.
            if (contentID <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(contentID));
            }
            
            var content = ContentApplication.ContentDatabase.GetContentByID(contentID);
            if (content != null)
            {
                AddContent(content);
            }
        }

        /// <exception cref="ArgumentNullException"></exception>
        public void AddContent(Content content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            
            // Adding an item that is already present is a no-op with no write; each new item costs
            // one full file rewrite.
            if (!contentList.Contains(content))
            {
                contentList.Add(content);
                isDirty = true;
                Save();
            }
        }

        /// <exception cref="ArgumentNullException"></exception>
        public void AddContent(IEnumerable<Content> contents)
        {
            if (contents == null)
            {
                throw new ArgumentNullException(nameof(contents));
            }

            foreach (var content in contents)
            {
                // Null entries are skipped, and a repeat inside the input is caught by Contains
                // once its first copy is added. Only one Save runs after the loop, and it writes
                // only if something was added.
                if ((content != null) && (!contentList.Contains(content)))
                {
                    contentList.Add(content);
                    isDirty = true;
                }
            }
            Save();
        }

        public bool RemoveContent(int contentID)
        {
            if (contentID <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(contentID));
            }
            
            bool result = false;
            
            // An unknown ID returns false instead of throwing, the same as an item that is not in
            // the list.
            var content = ContentApplication.ContentDatabase.GetContentByID(contentID);
            if (content != null)
            {
                result = RemoveContent(content);
            }

            return result;
        }

        public bool RemoveContent(Content content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            
            // List.Remove takes out only the first matching occurrence.
            bool result = contentList.Remove(content);
            if (result)
            {
                isDirty = true;
                Save();
            }

            return result;
        }

        /// <exception cref="ArgumentNullException"></exception>
        public int RemoveContent(IEnumerable<Content> contents)
        {
            if (contents == null)
            {
                throw new ArgumentNullException(nameof(contents));
            }

            int removed = 0;
            foreach (var content in contents)
            {
                // A null entry simply fails to match, and an item repeated in the input removes
                // one further occurrence per repeat if any remain.
                if (contentList.Remove(content))
                {
                    isDirty = true;
                    removed++;
                }
            }
            // Writes only if at least one item was removed, since Save checks isDirty first.
            Save();
            return removed;
        }
    }
}
