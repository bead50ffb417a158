/*
 * Static queue of asset paths for one download batch. StartNewBatch empties it and resets the
 * total. Add enqueues each path once, unless it already exists in the local cache folder or the
 * resource loader reports it cached. A downloader drains it with PopNextDownload, while
 * TotalDownloads and RemainingDownloads drive progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using pie.Control;

namespace pie
{
    public static class DownloadQueue
    {
        /// <summary>
        /// Counts every path added since the last StartNewBatch and is not reduced by pops, so
        /// total minus remaining gives the number already handed out.
        /// </summary>
        private static volatile int totalDownloads = 0;
        private static List<string> queue = new List<string>();
        private static string cachePath;
        private static bool inBatch = false;

        public static void StartNewBatch()
        {
            inBatch = true;
            queue.Clear();
            totalDownloads = 0;
        }

        public static void FinishBatch()
        {
            inBatch = false;
        }

        public static void Add(string path)
        {
            if (!queue.Contains(path) && !LocalFileExists(path) && !pie.IO.ResourceLoader.IsCached(path))
            {
                queue.Add(path);
                totalDownloads++;
            }
        }

        public static string PopNextDownload()
        {
            if (queue.Count == 0)
            {
                return null;
            }

            // Paths come out in the order they were added; an empty queue returns null.
            var path = queue[0];
            queue.RemoveAt(0);
            return path;
        }

        public static int TotalDownloads => totalDownloads;
        public static int RemainingDownloads
        {
            get
            {
                int count;
                lock (queue)
                {
                    count = queue.Count;
                }
                return count;
            }
        }

        public static string GetLocalPath(string canonicalPath)
        {
            // Local copies mirror the canonical path under the cache directory; "songs/a.ogg" maps
            // to songs/a.ogg inside it.
            return Path.Combine(Game.Flow.SafeCachePath, canonicalPath);
        }

        private static bool LocalFileExists(string path)
        {
            var localPath = GetLocalPath(path);

            return File.Exists(localPath);
        }
    }
}
