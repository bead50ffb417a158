/*
 * Drives the download screen for the current episode. Start spawns a background thread that
 * fetches the episode JSON if it is not cached, loads it to build the asset list, fills
 * DownloadQueue, and downloads each queued asset from the CDN into the cache folder. The thread
 * reports only through the static stage field. Update polls that field on the main thread each
 * frame: it shows percent progress, loads the Episode scene on success, or shows the error dialog
 * on failure. One retry budget is shared by the episode file and all assets.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Threading;
using pie.Control;
using pie.liveops;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace pie.IO
{
    public class BatchDownloader : MonoBehaviour
    {
        /// <summary>
        /// Retry budget for the whole batch, passed by reference so FileDownloader draws from one
        /// pool across all files.
        /// </summary>
        private const int RetriesAllowed = 5;

        /// <summary>
        /// The values are ordered so PercentComplete can compare stages with &lt;= and &gt;=.
        /// </summary>
        private enum DownloadThreadStage
        {
            Inactive = 0,
            DownloadingEpisode = 1,
            DownloadingAssets = 2,
            Finished = 3,
            Failed = 4
        }

        /// <summary>
        /// These statics are shared between the main thread and the download thread; Start resets
        /// them on each visit to the scene.
        /// </summary>
        private static int retriesRemaining;
        private static DownloadThreadStage stage = DownloadThreadStage.Inactive;
        private static readonly HashSet<string> missingAssets = new HashSet<string>();
        private static Thread downloadThread;
        private static Exception downloadException;

        public TMP_Text ProgressText;
        public GameObject ErrorDialog;

        void Start()
        {
            retriesRemaining = RetriesAllowed;
            stage = DownloadThreadStage.Inactive;
            missingAssets.Clear();
            // The error dialog's button sends the player back to the Store scene.
            ErrorDialog.GetComponentInChildren<Button>().onClick.AddListener(() => { SceneManager.LoadScene("Store"); });
            // IsBackground lets the process exit without waiting for this thread.
            downloadThread = new Thread(TryDownloadCurrentEpisode) {IsBackground = true};
            downloadThread.Start();
        }

        void Update()
        {
            ProgressText.text = PercentComplete() + "%";
            // FinishDownload sets the stage back to Inactive, so the scene load is started from
            // one frame only.
            if (stage == DownloadThreadStage.Finished)
            {
                FinishDownload();
            }
            else if (stage == DownloadThreadStage.Failed)
            {
                Debug.LogError(downloadException.Message);
                ErrorDialog.SetActive(true);
            }
        }

        /// <summary>
        /// Each asset that came back NotFound is reported to analytics as a cdn_404 event and one
        /// combined error is logged. The Episode scene then opens anyway, so missing assets do not
        /// block play.
        /// </summary>
        private static void FinishDownload()
        {
            string missingString = string.Empty;
            foreach (string missing in missingAssets)
            {
                missingString += missing + "\n";
                Analytics.TrackStoryEvent("cdn_404", new Dictionary<string, object> { { "filename", missing } });
            }

            string prefix = "The following " + missingAssets.Count + " assets failed to download:\n";

            // Can't use Debug.Assert here because it doesn't break into a Naninovel script when called
            if (missingAssets.Count > 0)
            {
                Debug.LogError(prefix + missingString);
            }

            stage = DownloadThreadStage.Inactive;
            SceneManager.LoadScene("Episode");
        }

        private static void TryDownloadCurrentEpisode()
        {
            try
            {
                DownloadEpisodeFile();

                // The episode isn't loaded yet on this thread, so load into memory and start the list of assets to download
                DataManager.CurrentEpisode.LoadStory();
                var assetListBuilder = new AssetListBuilder();
                Debug.Log("Building asset list...");
                // GenerateAssetList returns a set, so CreateDownloadList gets each path once.
                CreateDownloadList(assetListBuilder.GenerateAssetList(DataManager.CurrentEpisode.dialogue.GetNodeInfos()));

                // Finally, start downloading assets for this episode
                DownloadEpisodeAssets();

                // We're using a separate thread, so we need to load the scene back on the main thread
                stage = DownloadThreadStage.Finished;
            }
            catch (Exception e)
            {
                // The exception is stored before the stage is set, so Update finds it ready once
                // it sees Failed.
                downloadException = e;
                stage = DownloadThreadStage.Failed;
                // The thread ends here; the stage set above is what the UI reacts to. (Rethrown,
                // the exception would end the whole process on .NET, not only this thread.)
            }
        }

        private static void DownloadEpisodeFile()
        {
            // Example: file "abc_s1_e2_v1" gives "episodes/abc_s1_e2_v1.json".
            var canonicalPath = "episodes/" + DataManager.CurrentEpisode.file + ".json";
            string saveLocation = Path.Combine(Game.Flow.SafeCachePath, canonicalPath);
            // A cached episode file skips the download and leaves the retry budget untouched.
            if (!File.Exists(saveLocation))
            {
                var downloadPath = ResourceLoader.CdnBasePath + canonicalPath;

                var result = FileDownloader.DownloadFile(downloadPath, saveLocation, ref retriesRemaining);
                // Any result other than Success aborts the whole batch through the catch in
                // TryDownloadCurrentEpisode.
                if (result != DownloadResult.Success)
                {
                    throw new WebException("Episode download failed: " + downloadPath);
                }
            }
        }

        private static void DownloadEpisodeAssets()
        {
            // The episode file phase runs while stage is still Inactive, which PercentComplete
            // also reports as 0.
            stage = DownloadThreadStage.DownloadingAssets;
            while (DownloadQueue.RemainingDownloads > 0)
            {
                var canonicalPath = DownloadQueue.PopNextDownload();
                var downloadPath = ResourceLoader.CdnBasePath + canonicalPath;

                var result = FileDownloader.DownloadFile(downloadPath, Path.Combine(Game.Flow.SafeCachePath, canonicalPath), ref retriesRemaining);
                // A NotFound asset is recorded and the loop goes on while retries remain. Once the
                // budget is 0, any failed asset throws and ends the batch.
                if (result == DownloadResult.NotFound)
                {
                    missingAssets.Add(canonicalPath);
                }
                if (result != DownloadResult.Success && retriesRemaining == 0)
                {
                    throw new WebException("Asset download failed: " + canonicalPath);
                }
            }
        }

        private static void CreateDownloadList(IEnumerable<string> assets)
        {
            DownloadQueue.StartNewBatch();
            foreach(var asset in assets)
            {
                try {
                    // An Add that throws only skips that asset; the rest of the batch is still
                    // queued.
                    DownloadQueue.Add(asset);
                } catch (Exception) {
                        continue;
                }
            }
            DownloadQueue.FinishBatch();
        }

        private static int PercentComplete()
        {
            if (stage <= DownloadThreadStage.DownloadingEpisode)
            {
                return 0;
            }

            if (stage >= DownloadThreadStage.DownloadingAssets && DownloadQueue.TotalDownloads == 0)
            {
                return 100;
            }

            // Example: 8 queued and 2 remaining gives (8 - 2) / 8 = 0.75, shown as 75. The
            // zero-total check above avoids dividing by zero.
            var percent = (float)(DownloadQueue.TotalDownloads - DownloadQueue.RemainingDownloads) / DownloadQueue.TotalDownloads;

            return (int)(Mathf.Min(percent * 100, 100));
        }
    }
}
