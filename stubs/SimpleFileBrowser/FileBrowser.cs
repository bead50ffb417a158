// Stand-in for SimpleFileBrowser (a file dialog): the load dialog waits until the host picks a path
// or cancels; Result is the path, or null when cancelled.
using System.Collections;
using UnityEngine;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public class Filter
        {
            public readonly string Name;
            public readonly string[] Extensions;

            public Filter(string name, params string[] extensions)
            {
                Name = name;
                Extensions = extensions;
            }
        }

        static bool answered;

        public static string Result { get; private set; }

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
        }

        public static void SetDefaultFilter(string defaultFilter)
        {
        }

        public static IEnumerator WaitForLoadDialog(bool folderMode = false, string initialPath = null, string title = "Load", string loadButtonText = "Select")
        {
            answered = false;
            Debug.Log("FileBrowser: " + title);
            while (!answered)
            {
                yield return null;
            }
        }

        public static void Answer(string path)
        {
            Result = path;
            answered = true;
        }
    }
}
