/*
 * Keeps app state as files under the platform cache directory: icon images as PNG files and an
 * icon list as JSON in a CMIconCache folder, and the settings object as JSON in a CMStorage
 * folder. The icon list lives in mIconCache. LoadIconCache loads it lazily, SaveIconCache writes
 * it out, and ClearIconCache deletes the folder and reloads an empty list. LoadFromStorage reads
 * the settings, falling back to an AppDataDirectory copy, and installs the result in
 * App.Api.Cache, which SaveToStorage serializes. Most methods catch every exception and return
 * null, false or defaults instead of throwing; six of them report the error through
 * App.Api.ErrorHandler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using CommunityToolkit.Maui.Core;

namespace SolbeTro
{
    public class StorageModel
    {
        /// <summary>
        /// Null until LoadIconCache runs, so the IconCache property can return null before the
        /// first load.
        /// </summary>
        private List<IconCache> mIconCache;

        public List<IconCache> IconCache
        {
            get
            {
                return mIconCache;
            }
        }

        private CacheModel mCache;


        /// <summary>
        /// The bytes are written as given to Name + ".png", replacing any file with that name. The
        /// folder is created first. Exceptions are caught without being reported, so the caller
        /// cannot tell whether the write succeeded.
        /// </summary>
        public async Task SaveIcon(byte[] Image, string Name)
        {
            try
            {
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"));
                }

                await System.IO.File.WriteAllBytesAsync(System.IO.Path.Combine(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"), Name + ".png"), Image);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Contains no await, so it completes synchronously. It returns true only when the PNG
        /// exists, and creates the folder as a side effect.
        /// </summary>
        public async Task<bool> CheckIcon(string Name)
        {
            try
            {
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"));
                }

                if (System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"), Name + ".png")))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                App.Api.ErrorHandler(ex.ToString(), LogItemTypeEnum.General);             
            }

            return false;
        }

        /// <summary>
        /// A missing file makes ReadAllBytesAsync throw; the exception is logged and the method
        /// returns null. Callers can check with CheckIcon first.
        /// </summary>
        public async Task<byte[]> LoadIcon(string Name)
        {
            byte[] Image = null;

            try
            {
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"));
                }

                Image = await System.IO.File.ReadAllBytesAsync(System.IO.Path.Combine(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"), Name + ".png"));

            }
            catch (Exception ex)
            {
                App.Api.ErrorHandler(ex.ToString(), LogItemTypeEnum.General);
            }

            return Image;
        }

        public async Task SaveIconCache()
        {
            try
            {

                // A null mIconCache serializes to the text "null". LoadIconCache later reads that
                // back as null and replaces it with an empty list.
                string lFinalText = JsonConvert.SerializeObject(mIconCache);

                if (!System.IO.Directory.Exists(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"));
                }

                await System.IO.File.WriteAllTextAsync(System.IO.Path
                                  .Combine(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"), "CMIconCache.json"), lFinalText);

            }
            catch (Exception ex)
            {
                App.Api.ErrorHandler(ex.ToString(), LogItemTypeEnum.General);
            }
        }

        public async Task<List<IconCache>> LoadIconCache()
        {
            try
            {

                // The disk is read only when nothing is in memory. Later calls return the same
                // list instance, so edits made through it are what SaveIconCache writes.
                if (mIconCache == null)
                {
                    if (!System.IO.Directory.Exists(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache")))
                    {
                        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"));
                    }

                    string lData;

                    string lPath = System.IO.Path.Combine(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"), "CMIconCache.json");

                    if (System.IO.File.Exists(lPath))
                    {
                        lData = await System.IO.File.ReadAllTextAsync(lPath);

                        if (lData != null)
                        {
                            mIconCache = JsonConvert.DeserializeObject<List<IconCache>>(lData);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                App.Api.ErrorHandler(ex.ToString(), LogItemTypeEnum.General);              
            }

            // Guarantees a non-null list whether the file was missing, unreadable or held "null".
            if (mIconCache == null)
            {
                mIconCache = new List<IconCache>();
            }

            return mIconCache;
        }


        public async Task<bool> ClearIconCache()
        {
            bool lResult = false;

            try
            {

                if (System.IO.Directory.Exists(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache")))
                {
                    // The recursive delete removes both the PNG files and CMIconCache.json.
                    System.IO.Directory.Delete(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMIconCache"), true);
                }

                lResult = true;

                // Resetting to null forces LoadIconCache down its disk path. The file is now gone,
                // so the result is a fresh empty list. Without this step the old in-memory list
                // would be returned unchanged.
                mIconCache = null;

                mIconCache = await LoadIconCache();

                App.MakeToast("Cache Cleared", ToastDuration.Short);
            }
            catch (Exception ex)
            {

            }

            // True once the delete step has passed; LoadIconCache catches its own errors, so a
            // later failure there does not turn it false.
            return lResult;
        }

        public async Task SaveToStorage()
        {
            try
            {
                // The whole App.Api.Cache object is serialized, including the Logins list.
                string lFinalText = JsonConvert.SerializeObject(App.Api.Cache);

                if (!System.IO.Directory.Exists(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMStorage")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMStorage"));
                }

                // Written synchronously and only to CacheDirectory, never to AppDataDirectory.
                System.IO.File.WriteAllText(System.IO.Path.Combine(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMStorage"), "CMStorage.json"), lFinalText);
            }
            catch (Exception ex)
            {
                App.Api.ErrorHandler(ex.ToString(), LogItemTypeEnum.General);
            }
        }

        public async Task<CacheModel> LoadFromStorage()
        {
            string lData = "";

            CacheModel lCacheVal = new CacheModel();

            try
            {
                // The CacheDirectory copy is read first, and the AppDataDirectory copy only when
                // it is absent. SaveToStorage writes only to the cache folder, so once a save has
                // happened the cache copy is the one that wins.
                var lPath = System.IO.Path.Combine(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMStorage"), "CMStorage.json");

                if (System.IO.File.Exists(lPath))
                {
                    lData = System.IO.File.ReadAllText(lPath);
                }
                else
                {
                    lPath = System.IO.Path.Combine(System.IO.Path.Combine(FileSystem.AppDataDirectory, @"CMStorage"), "CMStorage.json");

                    if (System.IO.File.Exists(lPath))
                    {
                        lData = System.IO.File.ReadAllText(lPath);
                    }
                }

                // With no file, or empty text, the default CacheModel from its constructor is
                // kept.
                if (!string.IsNullOrEmpty(lData))
                {
                    lCacheVal = JsonConvert.DeserializeObject<CacheModel>(lData);
                }
            }
            catch (Exception ex)
            {
                var lData1 = ex.ToString();
                App.Api.ErrorHandler(lData1, LogItemTypeEnum.General);
            }

            // DeserializeObject yields null for the text "null", so this restores defaults in that
            // case.
            if (lCacheVal == null)
            {
                lCacheVal = new CacheModel();
            }

            // App.Api.Cache is replaced even after a failure, with a default CacheModel in that
            // case.
            App.Api.Cache = lCacheVal;

            return lCacheVal;
        }

        /// <summary>
        /// Deletes the settings folders in both locations but leaves App.Api.Cache in memory as it
        /// is, so a later SaveToStorage recreates the file from those values.
        /// </summary>
        public async Task<bool> ClearStorage()
        {
            bool lResult = false;

            try
            {
                if (System.IO.Directory.Exists(System.IO.Path.Combine(FileSystem.AppDataDirectory, @"CMStorage")))
                {
                    System.IO.Directory.Delete(System.IO.Path.Combine(FileSystem.AppDataDirectory, @"CMStorage"), true);
                }

                if (System.IO.Directory.Exists(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMStorage")))
                {
                    System.IO.Directory.Delete(System.IO.Path.Combine(FileSystem.CacheDirectory, @"CMStorage"), true);
                }

                lResult = true;

                mCache = null;
            }
            catch(Exception ex)
            {

            }

            return lResult;
        }
    }
}
