/*
 * Loads story assets by relative path through three tiers: a copy under the temporary cache
 * folder, then a blocking download from the CDN base path that is saved into that cache, then the
 * bundled Resources. Textures are also memoized in memory by their extension-free path, but audio
 * is not. The manifest comes from a debug file, the cached copy or a download, under a file name
 * that includes the remote manifest version. LoadManifest sets the two shared path fields that its
 * helpers read, so those helpers rely on being called from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static pie.Control.Game;
using UnityEngine;

namespace pie.IO
{
    public static class ResourceLoader
    {
        /// <summary>
        /// Read from the setting CDN_BASE_PATH (an environment variable); without it, the asset
        /// store's own address.
        /// </summary>
        public static readonly string CdnBasePath =
            Environment.GetEnvironmentVariable("CDN_BASE_PATH") ?? "https://assets.example/stories/gameassets/infinity/";
        /// <summary>
        /// Keyed by the path without extension, for example "images/covers/" plus the cover name.
        /// Textures that come from Resources are never added, so they load again on each call.
        /// </summary>
        private static readonly Dictionary<string, Texture2D> TextureCache = new Dictionary<string, Texture2D>();

        private static string manifestPath;
        private static string localManifestPath;

        /// <summary>
        /// Expects the same extension-free key form that LoadImage uses.
        /// </summary>
        public static bool IsCached(string canonicalPath)
        {
            return TextureCache.ContainsKey(canonicalPath);
        }

        public static string LoadManifest()
        {
            // With manifest version 7 this yields manifests/manifest_v7.json, so a new remote
            // version never reads a manifest cached for an older one.
            manifestPath = "manifests/manifest_v" + Remote.ManifestVersion + ".json";
            localManifestPath = ToLocalPath(manifestPath);

            // The debug and cached sources return null when they have nothing, passing control on;
            // the download is the last resort.
            return LoadDebugManifest() ?? LoadManifestFromDevice() ?? DownloadAndStoreManifest();
        }

        public static string LoadEpisode(string fileName)
        {
            // Episodes are looked up under Flow.SafeCachePath rather than the temporary cache used
            // for images and audio, and are never downloaded here. An episode named "intro"
            // becomes episodes/intro.json there and episodes/intro in Resources.
            var path = EpisodeFullRelativeFileName(fileName);
            var fullPath = Path.Combine(Flow.SafeCachePath, path);
            if (File.Exists(fullPath))
            {
                return File.ReadAllText(fullPath);
            }

            Debug.LogError("Episode file '" + path + "' not found on CDN, trying to load from package instead...");
            var asset = (TextAsset) LoadFromResources("episodes/" + fileName);
            return asset.text;
        }

        public static Texture2D LoadCover(string coverName)
        {
            var path = "images/covers/" + coverName;
            return LoadImage(path);
        }

        /// <summary>
        /// Uses the same path as LoadCover, so both share one texture cache entry.
        /// </summary>
        public static Texture2D LoadDetailCover(string coverName)
        {
            var path = "images/covers/" + coverName;
            return LoadImage(path);
        }

        public static List<Texture2D> LoadBanners()
        {
            return new List<Texture2D>
            {
                LoadImage("images/banners/banner_fabdreams_outnow"),
            };
        }

        public static Texture2D LoadActor(string actor, string emotion)
        {
            // it appears that some emotions no longer specify an index, assume it's always "1"
            // these emotions are only used once, so their index can be assumed to always be 1
            string emotionWithIndex = emotion;
            // Requires a non-empty emotion. Actor "Hero" with emotion "smile" becomes
            // images/characters/hero/smile1, while "smile2" is kept as is.
            if (!Char.IsDigit(emotionWithIndex[emotionWithIndex.Length - 1]))
            {
                emotionWithIndex = emotionWithIndex + "1";
            }
            var path = "images/characters/" + actor.ToLower() + "/" + emotionWithIndex;
            return LoadImage(path);
        }

        public static Texture2D LoadBackground(string backgroundName)
        {
            var path = "images/backgrounds/" + backgroundName;
            return LoadImage(path);
        }

        public static AudioClip LoadSong(string songName)
        {
            var path = "songs/" + songName;
            return LoadAudio(path);
        }

        public static AudioClip LoadSound(string soundName)
        {
            var path = "sounds/" + soundName;
            return LoadAudio(path);
        }

        /// <summary>
        /// The cached and downloaded files carry the .ogg extension, but the Resources fallback
        /// uses the bare path because Resources.Load takes names without extensions.
        /// </summary>
        private static AudioClip LoadAudio(string path)
        {
            var audioFromDevice = LoadClipFromDevice(path + ".ogg");
            if (audioFromDevice != null)
            {
                return audioFromDevice;
            }

            using var www = LoadFromCDN(path + ".ogg");
            if (www.error == null)
            {
                // The downloaded bytes are saved first so that the next call finds them through
                // LoadClipFromDevice.
                StoreFile(path + ".ogg", www.bytes);
                return www.GetAudioClipCompressed();
            }

            Debug.LogError("Couldn't download '" + path + "' from CDN; trying to load locally...");
            return (AudioClip) LoadFromResources(path);
        }

        private static Texture2D LoadImage(string path)
        {
            if (TextureCache.ContainsKey(path))
            {
                return TextureCache[path];
            }

            var textureFromFile = LoadTextureFromDevice(path + ".png");
            if (textureFromFile != null)
            {
                TextureCache.Add(path, textureFromFile);
                return textureFromFile;
            }

            using var www = LoadFromCDN(path + ".png");
            // Texture2D converts to bool through Unity's object check, so a failed download goes
            // to the Resources fallback. Each read of www.texture makes a new texture, so it is
            // read once.
            var texture = www.texture;
            if (texture)
            {
                // Saved under the same relative path so that the next run's device lookup finds
                // it.
                StoreFile(path + ".png", www.bytes);
                TextureCache.Add(path, texture);
                return texture;
            }

            Debug.LogError("Couldn't download '" + path + "' from CDN; trying to load locally...");
            return (Texture2D) LoadFromResources(path);
        }

        /// <summary>
        /// doLog silences only the success message; a missing asset always warns and returns null.
        /// </summary>
        private static UnityEngine.Object LoadFromResources(string path, bool doLog = true)
        {
            var asset = Resources.Load(path);

            if (asset == null)
            {
                Debug.LogWarning("Unable to load " + path);
            } else if (doLog)
            {
                Debug.Log("Loaded " + path);
            }

            return asset;
        }

        /// <summary>
        /// Spins on isDone, blocking the calling thread until the request finishes; the caller owns
        /// the returned WWW and its disposal.
        /// </summary>
        private static WWW LoadFromCDN(string path)
        {
            // Plain concatenation, so CdnBasePath needs its trailing slash for a path like
            // images/covers/name.png to land correctly.
            var fullPath = CdnBasePath + path;
            var www = new WWW(fullPath);
            Debug.Log("Downloading '" + path + "'...");
            while (!www.isDone)
            {
            }

            return www;
        }

        /// <summary>
        /// Mirrors the CDN-relative path under the temporary cache, creating directories as needed,
        /// so sounds/door.ogg lands in a sounds folder there.
        /// </summary>
        private static void StoreFile(string path, byte[] bytes)
        {
            var fullPath = ToLocalPath(path);
            var directory = Path.GetDirectoryName(fullPath);
            Directory.CreateDirectory(directory);
            File.WriteAllBytes(fullPath, bytes);
        }

        private static Texture2D LoadTextureFromDevice(string path)
        {
            var fullPath = ToLocalPath(path);
            if (File.Exists(fullPath))
            {
                Debug.Log("Found '" + path + "' in local cache.");
                // The 1 by 1 size is a placeholder; LoadImage resizes the texture to the PNG's own
                // dimensions.
                var texture = new Texture2D(1, 1);
                var bytes = File.ReadAllBytes(fullPath);
                texture.LoadImage(bytes);
                return texture;
            }

            Debug.Log("'" + path + "' is not in local cache.");
            return null;
        }

        private static AudioClip LoadClipFromDevice(string path)
        {
            var fullPath = ToLocalPath(path);
            if (File.Exists(fullPath))
            {
                Debug.Log("Found '" + path + "' in local cache.");
                // Audio is decoded through WWW with a file URL rather than read as raw bytes. A
                // read error falls through to the not-cached result, so LoadAudio then tries the
                // CDN.
                using (var www = new WWW("file:///" + fullPath))
                {
                    while (!www.isDone)
                    {
                    }

                    if (www.error == null)
                    {
                        return www.GetAudioClipCompressed();
                    }

                    Debug.LogError("error reported: " + www.error);
                }
            }

            Debug.Log("'" + path + "' is not in local cache.");
            return null;
        }
        
        private static string LoadDebugManifest() {
            // In debug builds only, a manifest.json in the working directory overrides every other
            // source.
            if (!Debug.isDebugBuild) {
                return null;
            }
            var debugPath = Directory.GetCurrentDirectory() + "/manifest.json";
            if (!File.Exists(debugPath)) {
                return null;
            }

            Debug.Log("Loading debug manifest from " + debugPath);
            return File.ReadAllText(debugPath);
        }

        private static string LoadManifestFromDevice()
        {
            if (!File.Exists(localManifestPath)) {
                return null;
            }
            Debug.Log("Loading local manifest from " + localManifestPath);
            return File.ReadAllText(localManifestPath);
        }
        
        private static string DownloadAndStoreManifest() {
            // Only a manifest that downloaded without error is stored, so a failed download is
            // tried again on the next load.
            var www = LoadFromCDN(manifestPath);
            if (www.error == null)
            {
                StoreManifest(www.text);
            }
            return www.text;
        }
        
        private static void StoreManifest(string manifestText)
        {
            Debug.Log("Storing manifest locally...");
            var directoryName = Path.GetDirectoryName(localManifestPath);
            // Path.GetDirectoryName returns null for a root path, hence the check.
            if (directoryName != null)
                Directory.CreateDirectory(directoryName);
            File.WriteAllText(localManifestPath, manifestText);
        }

        private static string ToLocalPath(string path)
        {
            return Path.Combine(Application.temporaryCachePath, path);
        }

        private static string EpisodeFullRelativeFileName(string episodeFileName)
        {
            return "episodes/" + episodeFileName + ".json";
        }
    }
}
