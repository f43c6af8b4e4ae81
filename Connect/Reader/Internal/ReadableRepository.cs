/*
 * Downloads every readable from the web service, writes each one's files into its own folder in
 * persistent storage, builds an entity from the "readable.json" among those files, stores it in
 * the database and then publishes it. Init runs on injection, so the download starts as soon as
 * the repository is built. Readables is a ReplaySubject, so subscribers that arrive late still
 * receive every entity published before them.
 */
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

        /// <summary>Each readable once it is downloaded and stored, described by the "readable.json" among its files.</summary>
        public ReplaySubject<Entity.Readable> Readables { get; } = new ReplaySubject<Entity.Readable>();

        [Inject] void Init()
        {
            ReadableWebService.GetReadables()
                .Split()
                .Subscribe(x =>
                {
                    // There is one folder per readable ID. CreateDirectory does nothing if the
                    // folder already exists, so files from an earlier run are overwritten.
                    string folderPath = UnityBridge.Storage.PersistentFilePath($"Reader/{x.ID}");
                    Directory.CreateDirectory(folderPath);

                    x.Files.ForEach(f =>
                    {
                        string filePath = $"{folderPath}/{f.FileName}";

                        // File names come from the server, and a name that resolves outside the
                        // readable's folder (such as "../x") is skipped rather than written.
                        if (IsPathInsideReaderFolder(folderPath, filePath))
                            File.WriteAllBytes(filePath, f.Content);
                    });

                    // The JSON is read back from disk after every file is written, so
                    // "readable.json" has to be one of the downloaded files.
                    var entity = Newtonsoft.Json.JsonConvert.DeserializeObject<Entity.Readable>(File.ReadAllText($"{folderPath}/readable.json"));
                    // The entity takes its ID from the download, replacing any ID in the JSON.
                    entity.ID = x.ID;
                    // The entity is published only after the database write completes.
                    Persistence.Types.Database.Write(db => db.Add(entity)).Subscribe(_ => Readables.OnNext(entity));
                });
        }

        static bool IsPathInsideReaderFolder(string folderPath, string filePath)
        {
            // A trailing separator is appended so that a sibling folder does not pass the check.
            // For example, the root "…/Reader/1/" does not prefix "…/Reader/12/a.png", although
            // "…/Reader/1" would.
            string root = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.Ordinal);
        }
    }
}
