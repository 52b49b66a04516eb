/*
 * Caches loaded terrain and 3D models by string key so that repeated requests share one load. Each
 * public method builds a key and calls GetCachedOrLoad on one of two static caches. On a miss, a
 * dedicated thread runs the loader, and every caller that asks for the same key while it runs
 * joins that thread and gets its result or its exception. Once loading finishes, the cache keeps
 * only a weak reference, so an entry lasts only while some caller still holds the object. Entries
 * whose object was collected are dropped on a later lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Geodetics;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Core;
using ElleVo.Maps3D.Lib3D.Elevation;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Maps3D.Lib3D
{
    public static class Lib3DDataCache
    {
        /// <summary>
        /// There is one cache per loaded type, each with its own lock, so terrain loads and model
        /// loads never contend for the same lock.
        /// </summary>
        private static readonly Lib3DDataCacheInternal<Terrain> TerrainCache = new Lib3DDataCacheInternal<Terrain>();
        private static readonly Lib3DDataCacheInternal<ModelLevels> ModelCache = new Lib3DDataCacheInternal<ModelLevels>();

        public static Terrain LoadTerrain(PackedGrid grid, IVerticalCrs verticalCrs, bool forceReload)
        {
            // This stays true unless this call's own loader ran. A cache hit, or joining a load
            // that another caller started, leaves it true.
            bool loadedFromCache = true;

            // The key is the grid Id and the vertical CRS code joined by an underscore. The check
            // rejects a cached terrain whose VerticalCrs is a different instance, and rejects any
            // cached terrain when forceReload is set, which starts a fresh load. The check only
            // runs on a finished load, so forceReload cannot restart a load that is still running.
            Terrain terrain = TerrainCache.GetCachedOrLoad(grid.Id + "_" + verticalCrs.CrsCode, () =>
            {
                loadedFromCache = false;
                return new Terrain(grid, verticalCrs);
            }, o => o.VerticalCrs == verticalCrs && !forceReload);

            if (!loadedFromCache)
            {
                return terrain;
            }

            // A reused terrain is handed out as a new Terrain built on the cached RootTile, so
            // callers share the tile data but each gets its own Terrain object.
            return new Terrain(terrain.RootTile, verticalCrs);
        }

        public static ModelLevels LoadModel(string filePath)
        {
            // The key is the full path alone, so relative and absolute spellings of one file share
            // an entry. Every cached value is accepted as valid.
            return ModelCache.GetCachedOrLoad(Path.GetFullPath(filePath), () => new ModelLevels(ModelImporter.LoadModel(filePath, false)), o => true);
        }

        /// <summary>
        /// This is used when a caller of the scaled overload passes no colour. It is part of that
        /// overload's key, so changing it leads to new entries rather than altering cached ones.
        /// </summary>
        public static Color DefaultColor = Colors.Yellow;

        public static ModelLevels LoadModel(string filePath, double scale, Color? defaultColor = null, bool overrideColor = false)
        {
            var defColor = defaultColor ?? DefaultColor;

            // The key includes the scale in round-trip invariant format and the colour settings,
            // so different scales or colours get separate entries.
            return ModelCache.GetCachedOrLoad(Path.GetFullPath(filePath) + ";" + scale.ToString("R", NumberFormatInfo.InvariantInfo) + ";" + defColor.ToString(CultureInfo.InvariantCulture) + ";" + overrideColor, () => new ModelLevels(ModelImporter.LoadModel(
                filePath, defColor, overrideColor, scale)), o => true);
        }

        /// <summary>
        /// This bypasses the cache entirely, so each call loads the file again and returns a new
        /// ModelLevels.
        /// </summary>
        public static ModelLevels CreateModel(string filePath)
        {
            return new ModelLevels(ModelImporter.LoadModel(filePath, false));
        }

        /// <summary>
        /// Holds a list of entries guarded by syncLock. An entry with ThreadInfo set has a load
        /// still running; an entry whose ThreadInfo is null holds a weak reference to the finished
        /// result.
        /// </summary>
        private class Lib3DDataCacheInternal<T> where T : class
        {
            /// <summary>
            /// This is shared by the loader thread and every waiting caller. After Join, callers
            /// read the loader's exception or its result from it.
            /// </summary>
            private class ThreadInfo
            {
                public Thread Thread;
                public Exception Exception;
                public T LoadedData;
            }

            private class CachedObjectInfo
            {
                public string Key;
                public ThreadInfo ThreadInfo;
                public WeakReference<T> LoadedData;
            }

            /// <summary>
            /// This snapshot is taken under the lock. Its LoadedData is a strong reference, so the
            /// object cannot be collected between the lookup and the return.
            /// </summary>
            private class CachedObjectStrongReferencesInfo
            {
                public ThreadInfo ThreadInfo;
                public T LoadedData;
            }

            private readonly List<CachedObjectInfo> objectCache = new List<CachedObjectInfo>();
            private readonly object syncLock = new object();

            /// <summary>
            /// Must be called under syncLock. It iterates over a copy because entries are removed
            /// during the loop, and it keeps entries whose load is still running.
            /// </summary>
            private void CleanCache()
            {
                foreach (CachedObjectInfo co in objectCache.ToArray())
                {
                    if (co.ThreadInfo == null)
                    {
                        T loadedData;
                        if (co.LoadedData == null || !co.LoadedData.TryGetTarget(out loadedData))
                        {
                            objectCache.Remove(co);
                        }
                    }
                }
            }

            /// <summary>
            /// Must be called under syncLock. Returns null for an unknown key, or for a finished
            /// entry whose object was collected, in which case it removes that entry. Otherwise it
            /// returns the running ThreadInfo or the live object.
            /// </summary>
            private CachedObjectStrongReferencesInfo GetObject(string key)
            {
                CachedObjectInfo objectInfo = objectCache.FirstOrDefault(co => co.Key == key);
                if (objectInfo == null)
                {
                    return null;
                }
                T loadedData = null;
                if (objectInfo.ThreadInfo == null && (objectInfo.LoadedData == null || !objectInfo.LoadedData.TryGetTarget(out loadedData)))
                {
                    objectCache.Remove(objectInfo);
                    return null;
                }
                return new CachedObjectStrongReferencesInfo
                {
                    ThreadInfo = objectInfo.ThreadInfo,
                    LoadedData = loadedData
                };
            }

            /// <summary>
            /// A cache hit returns immediately, and a running load is joined outside the lock. A
            /// miss or a rejected object registers a new loader thread under the key before the
            /// lock is released, so concurrent callers for that key find the entry and wait on the
            /// same thread.
            /// </summary>
            public T GetCachedOrLoad(string key, Func<T> createFunc, Func<T, bool> isValid)
            {
                // Creation on another thread is necessary to avoid deadlocks.
                // COM requires calls to be serialized and an MTA thread is used.
                // If an STA thread is blocked with a lock, a deadlock occurs.
                CachedObjectInfo newCachedObjectInfo;
                ThreadInfo newCachedObjectThreadInfo = null;
                CachedObjectStrongReferencesInfo objectInfo;
                lock (syncLock)
                {
                    CleanCache();
                    objectInfo = GetObject(key);
                    T loadedData = objectInfo != null ? objectInfo.LoadedData : default(T);
                    // Validity is checked only for a finished load; an entry whose load is still
                    // running is always waited on.
                    if (loadedData != null && !isValid(objectInfo.LoadedData))
                    {
                        objectInfo = null; // Force reload.
                    }
                    if (objectInfo == null)
                    {
                        newCachedObjectInfo = null;
                        newCachedObjectThreadInfo = new ThreadInfo
                        {
                            Thread = new Thread(() =>
                            {
                                try
                                {
                                    // The loader runs without the lock, so a slow loader does not
                                    // block lookups for other keys.
                                    T newCachedObjectValue = createFunc();
                                    lock (syncLock)
                                    {
                                        // The entry switches to a weak reference, while ThreadInfo
                                        // keeps a strong one for callers that are about to Join.
                                        newCachedObjectInfo.LoadedData = new WeakReference<T>(newCachedObjectValue);
                                        newCachedObjectInfo.ThreadInfo = null;
                                        newCachedObjectThreadInfo.LoadedData = newCachedObjectValue;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    newCachedObjectThreadInfo.Exception = ex;
                                    lock (syncLock)
                                    {
                                        // The entry of a failed load is removed, so the next
                                        // request for the key starts a new load.
                                        objectCache.Remove(newCachedObjectInfo);
                                    }
                                }
                            })
                        };
                        // This is assigned before Start, so the thread body never sees the
                        // captured variable as null.
                        newCachedObjectInfo = new CachedObjectInfo
                        {
                            Key = key,
                            ThreadInfo = newCachedObjectThreadInfo
                        };
                        // Starting the thread while holding the lock works because the thread's
                        // own lock on completion waits until this block exits.
                        newCachedObjectThreadInfo.Thread.Start();
                        objectCache.Add(newCachedObjectInfo);
                    }
                }

                // The join happens outside the lock so that the loader thread can take the lock to
                // publish its result.
                if (newCachedObjectThreadInfo != null)
                {
                    // This will be executed without the lock
                    newCachedObjectThreadInfo.Thread.Join();
                    if (newCachedObjectThreadInfo.Exception != null)
                    {
                        throw newCachedObjectThreadInfo.Exception;
                    }
                    return newCachedObjectThreadInfo.LoadedData;
                }
                // Another caller's load was already running, so this call waits for it and shares
                // its result or exception.
                if (objectInfo.ThreadInfo != null)
                {
                    objectInfo.ThreadInfo.Thread.Join();
                    if (objectInfo.ThreadInfo.Exception != null)
                    {
                        throw objectInfo.ThreadInfo.Exception;
                    }
                    return objectInfo.ThreadInfo.LoadedData;
                }
                // A cache hit returns the strong reference taken in GetObject.
                return objectInfo.LoadedData;
            }
        }
    }
}
