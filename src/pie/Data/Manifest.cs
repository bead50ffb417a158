/*
 * Root of the manifest JSON that StoryDataManager parses with JsonUtility; it holds the array of
 * series.
 */
using pie.Data.Stories;
using UnityEngine;

namespace pie.Data
{
    [System.Serializable]
    public class Manifest
    {
        public Series[] series;
    }
}
