/*
 * Recursive file and folder listing and directory copying built on System.IO. The listings use
 * LINQ chains, so the deeper levels are read only when the result is enumerated.
 * CopyDirectoryContents walks the file listing and mirrors each file's relative location under the
 * destination.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Connect.Utilities.ExtensionMethods;

namespace Connect.Utilities
{
    public static class FileUtils
    {
        public static IEnumerable<string> GetFilesInDirectoryRecursive (string directoryPath, bool relativePaths = false)
        {   
            IEnumerable<string> files = 
                    Directory.GetDirectories(directoryPath)
                    .SelectMany(dir => GetFilesInDirectoryRecursive(dir))
                    .Concat(Directory.GetFiles(directoryPath));
            
            return relativePaths? files.Select(f => MakeRelativePath(f, directoryPath))
                                : files;
        }
        
        public static string MakeRelativePath(string filepath, string rootDirectoryPath)
        {
            var fileUri = new System.Uri(filepath);
            // The trailing slash makes the root count as a folder; without it, the relative path
            // would keep the root folder's own name. For example, root "C:/data" and
            // "C:/data/a/b.txt" give "a/b.txt".
            var directoryUri = new System.Uri(rootDirectoryPath + "/");
            var relativePath = directoryUri.MakeRelativeUri(fileUri);
            // Uri escapes characters such as spaces, and unescaping turns them back into plain
            // text.
            return System.Uri.UnescapeDataString(relativePath.ToString());
        }

        public static IEnumerable<string> GetSubDirectoriesRecursive (string directoryRootPath, bool includeRoot = false)
        {   
            IEnumerable<string> directories =
                Directory.GetDirectories(directoryRootPath)
                .SelectMany(x => GetSubDirectoriesRecursive(x))
                .Concat(Directory.GetDirectories(directoryRootPath));
                
            // Nested folders come before the direct children, and the root, if included, comes
            // last.
            return includeRoot? directories.Concat(new string[]{directoryRootPath})
                              : directories; 
        }

        public static void CopyDirectoryContents(string sourceDirectoryPath, string destDirectoryPath)
        {
            // Both paths are made full so that the Substring below cuts exactly the source prefix.
            sourceDirectoryPath = Path.GetFullPath(sourceDirectoryPath);
            destDirectoryPath = Path.GetFullPath(destDirectoryPath);

            GetFilesInDirectoryRecursive(sourceDirectoryPath)
                .ForEach(sourceFilePath => 
                {
                    // Source "/src" and file "/src/a/b.txt" leave "/a/b.txt", which gives
                    // "/dst/a/b.txt".
                    string destFilePath = destDirectoryPath + Path.GetFullPath(sourceFilePath).Substring(sourceDirectoryPath.Length);
                    // Creates any missing parent folders and does nothing when they already exist;
                    // existing files are overwritten.
                    Directory.CreateDirectory(Path.GetDirectoryName(destFilePath));
                    File.Copy(sourceFilePath, destFilePath, true);
                });
        }
    }
}
