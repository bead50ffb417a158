/*
 * Downloads one remote file to a local path with WebClient, retrying after a short pause on web
 * errors and giving up at once when the error text mentions 404. The caller's retry budget is
 * passed by reference and spent across attempts.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

internal static class FileDownloader
{
    private static readonly int RetryDelayMs = 100; // Milliseconds

    /// <summary>
    /// Each failed attempt other than a 404 costs one retry. With 3 retries, three failures leave
    /// retriesRemaining at 0 and return Failure; a budget of 0 makes no attempt at all.
    /// </summary>
    public static DownloadResult DownloadFile(string remotePath, string localPath, ref int retriesRemaining)
    {
        // ensure that the directory exists
        string localDirPath = Path.GetDirectoryName(localPath);
        Directory.CreateDirectory(localDirPath);

        while (retriesRemaining > 0)
        {
            using (WebClient webClient = new WebClient())
            {
                bool downloaded = true;
                try
                {
                    Debug.Log("XX ATTEMPTING TO DOWNLOAD " + remotePath);
                    webClient.DownloadFile(remotePath, localPath);
                }
                catch (WebException e)
                {
                    Debug.LogWarning(e.ToString());
                    downloaded = false;
                    if (e.ToString().Contains("404"))
                    {
                        // already logged to Unity console above
                        return DownloadResult.NotFound;
                    }
                    // await some time before trying again
                    Thread.Sleep(RetryDelayMs);
                    retriesRemaining--;
                }

                if (downloaded)
                {
                    return DownloadResult.Success;
                }

            }
        }

        return DownloadResult.Failure;
    }
}
