/*
 * Reads a TextAsset from a Resources folder as text or as raw bytes.
 */
using UnityEngine;

namespace Connect.UnityBridge
{
    public static class Assets
    {
        public static string ReadAssetText(string relativeFilePath)
        {
            // A missing asset yields null and throws here; any other asset type fails the cast.
            return ((TextAsset)Resources.Load(relativeFilePath)).text;
        }

        public static byte[] ReadAssetBytes(string relativeFilePath)
        {
            return ((TextAsset)Resources.Load(relativeFilePath)).bytes;
        }
    }
}
