using System;
using System.IO;
using UniRx;
using Connect.ThreadSupport;
using Entity = Connect.Persistence.Entities;

namespace Connect.Reader.Internal
{
    internal partial class ReadableRepository
    {
        /// <summary>
        /// The bytes of the readable's PDF file number numPdfFile ("Reader/{ID}/{numPdfFile}.pdf", as downloaded in Init),
        /// read on the background worker; delivered on the main thread.
        /// </summary>
        public IObservable<byte[]> LoadPdfFile(Entity.Readable entity, int numPdfFile)
        {
            // This is the folder Init writes into. The PDF must have arrived among the readable's
            // files, named by its number, e.g. "0.pdf".
            string folderPath = UnityBridge.Storage.PersistentFilePath($"Reader/{entity.ID}");
            string filePath = $"{folderPath}/{numPdfFile}.pdf";

            return BackgroundWorkerThread.Enqueue(() => File.ReadAllBytes(filePath));
        }
    }
}
