/*
 * Builds absolute file paths under Unity's data and persistent data folders and makes sure each
 * path's directory exists before returning it. The three roots are fixed by the static
 * constructor, and each public method just prefixes one of them.
 */
using System;
using System.IO;
using UnityEngine;

namespace Connect.UnityBridge
{
    public static class Storage
    {
        private static readonly string unityAssetPath;
        private static readonly string dataPath;
        private static readonly string persistentDataPath;

        public static string UnityAssetFilePath(string relativePath)
        {
            // Plain concatenation: for relativePath "Logs/a.txt" the result is
            // Application.dataPath + "/Logs/a.txt".
            return EnsureCreated(unityAssetPath + relativePath);
        }

        public static string DataFilePath(string relativePath)
        {
            return EnsureCreated(dataPath + relativePath);
        }

        public static string PersistentFilePath(string relativePath)
        {
            return EnsureCreated(persistentDataPath + relativePath);
        }

        private static string EnsureCreated(string fullPath)
        {
            string directory = Path.GetDirectoryName(fullPath);
            try
            {
                if (directory != null)
                    Directory.CreateDirectory(directory);
            }
            catch (Exception e)
            {
                // Failure is only logged, so callers still get the path even when the directory
                // could not be made.
                Debug.Log(string.Format("Failed to create directory {0}: {1}", directory, e.Message));
            }
            return fullPath;
        }

        static Storage()
        {
            unityAssetPath = Application.dataPath + "/";
            dataPath = Application.dataPath + "/Connect/Resources/";
            persistentDataPath = Application.persistentDataPath + "/";
        }

        public static void Initialize()
        {
        }
    }
}
