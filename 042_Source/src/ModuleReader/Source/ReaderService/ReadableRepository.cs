using System;
using System.IO;
using UniRx;
using Zenject;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Webservice = Connect.ServerProxy._Generated.WebServices;
using Entity = Connect.Persistence.Entities;

namespace Connect.Reader.Internal
{
    internal partial class ReadableRepository
    {
        [Inject] Webservice.ReadablesWebService ReadableWebService;

        [Inject] void Init()
        {
            ReadableWebService.GetReadables()
                .Split()
                .Subscribe(x =>
                {
                    string folderPath = UnityBridge.Storage.PersistentFilePath($"Reader/{x.ID}");
                    Directory.CreateDirectory(folderPath);

                    x.Files.ForEach(f =>
                    {
                        string filePath = $"{folderPath}/{f.FileName}";

                        if (IsPathInsideReaderFolder(folderPath, filePath))
                            File.WriteAllBytes(filePath, f.Content);
                    });
                });
        }

        static bool IsPathInsideReaderFolder(string folderPath, string filePath)
        {
            string root = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.Ordinal);
        }
    }
}
