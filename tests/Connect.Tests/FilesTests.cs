/*
 * Tests the file service against loopback routes. Uploads go to an upload route whose handler
 * records each decoded file, and single downloads come from a download route that answers by file
 * ID. Bulk downloads fetch plain byte routes into a folder. Each test registers its routes first,
 * then gets a service through LoggedInFileService, then runs frames until the background work
 * shows a result. Queue state is checked by reading the FilesToUpload table, and content by
 * reading the written files back.
 */
using Connect.DependencyInjection;
using Connect.Files;
using Connect.GUISupport;
using Connect.Persistence.Types;
using Connect.ServerProxy._Generated.DTOs;
using Connect.ServerProxy._Generated.Enums;
using Connect.ServerProxy.Internal;
using Connect.ThreadSupport;
using Connect.UnityBridge;
using ProtoBuf;
using Xunit;

namespace Connect.Tests;

/// <summary>
/// Tests in this xUnit collection run one after another. That matters because every test writes its
/// handlers into the one shared ConnectLoopback.Routes table.
/// </summary>
[Collection("ConnectLoopback")]
public class FilesTests
{
    /// <summary>
    /// Gives the client a session cookie and the Confirmed security level, makes the loopback
    /// reachable and starts the background worker, and only then resolves the file service. The ??=
    /// keeps a build configuration another test has already set.
    /// </summary>
    static IFileService LoggedInFileService()
    {
        Context.BuildConfiguration ??= new BuildConfiguration { AppName = "Connect", AppVersion = 1 };
        var client = Injector.Resolve<WebApiClient>();
        client.Cookie.Value = "ConnectSession=files1; path=/";
        client.CurrentSecurityLevel.Value = SecurityLevel.Confirmed;
        ConnectLoopback.MakeReachable();
        TestEnvironment.StartBackgroundWorker();
        return Injector.Resolve<IFileService>();
    }

    [Fact]
    public void FileServiceUploadsAFileAndDownloadsAnotherThroughApiFile()
    {
        var uploads = new List<FileDTOU>();
        // The handler adds to the list under a lock, and the waiting check below reads it under
        // the same lock, so adding and reading never overlap.
        ConnectLoopback.Routes["api/File/UploadFile"] = body =>
        {
            lock (uploads) uploads.Add(Serializer.Deserialize<FileDTOU>(ConnectLoopback.Payload(body)));
            return (200, new byte[0], null);
        };
        var remoteID = Guid.NewGuid();
        // Only the GUID held in remoteID is answered with a file; any other requested ID gets a
        // 404 with an empty body.
        ConnectLoopback.Routes["api/File/DownloadFile"] = body =>
            Serializer.Deserialize<Guid>(ConnectLoopback.Payload(body)) == remoteID
                ? (200, ConnectLoopback.Serialize(new FileDTOD { FileName = "note.txt", Content = new byte[] { 7, 8, 9 } }), null)
                : (404, new byte[0], null);
        var fileService = LoggedInFileService();

        var photo = Path.Combine(TestEnvironment.DataPath, "photo.png");
        File.WriteAllBytes(photo, new byte[] { 1, 2, 3, 4 });
        var fileID = fileService.AddFileToUpload(photo.ToURL());

        TestEnvironment.RunFramesUntil(() => { lock (uploads) return uploads.Any(u => u.FileID == fileID); });
        var uploaded = uploads.Single(u => u.FileID == fileID);
        // The uploaded name is the new file ID followed by the source file's extension, here
        // ".png" from photo.png.
        Assert.Equal($"{fileID}.png", uploaded.FileName);
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, uploaded.Content);

        // The route records the file before it answers, so the queue row can still exist when this
        // loop starts. The table is read again, waiting for each read's own answer, until the row
        // is gone or 100 reads have been made.
        var stillQueued = true;
        for (var attempt = 0; stillQueued && attempt < 100; attempt++)
        {
            bool? answer = null;
            Database.Read(db => db.FilesToUpload.Any(x => x.ID == fileID)).Subscribe(x => answer = x);
            TestEnvironment.RunFramesUntil(() => answer != null);
            stillQueued = answer.Value;
        }
        Assert.False(stillQueued);

        // GetURL for the uploaded ID resolves to a local file holding the same four bytes.
        URL local = null;
        fileService.GetURL(fileID).Subscribe(x => local = x);
        TestEnvironment.RunFramesUntil(() => local != null);
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(local.ToFilePath()));

        URL downloaded = null;
        // For this ID the service fetches through the download route. The written file carries the
        // served bytes, and its extension comes from the served FileName.
        fileService.GetURL(remoteID).Subscribe(x => downloaded = x);
        TestEnvironment.RunFramesUntil(() => downloaded != null);
        Assert.Equal(new byte[] { 7, 8, 9 }, File.ReadAllBytes(downloaded.ToFilePath()));
        Assert.EndsWith(".txt", downloaded.ToFilePath());
    }

    [Fact]
    public void FilesAddedWhileAnUploadRunsAreUploadedOnceEach()
    {
        var uploads = new List<Guid>();
        ConnectLoopback.Routes["api/File/UploadFile"] = body =>
        {
            lock (uploads) uploads.Add(Serializer.Deserialize<FileDTOU>(ConnectLoopback.Payload(body)).FileID);
            return (200, new byte[0], null);
        };
        var fileService = LoggedInFileService();
        var photo = Path.Combine(TestEnvironment.DataPath, "queued.png");
        File.WriteAllBytes(photo, new byte[] { 5, 6 });

        // Both calls queue the same source file, yet each gets its own ID. The second is added
        // right after the first, while the first upload may still be running.
        var ids = new[] { fileService.AddFileToUpload(photo.ToURL()), fileService.AddFileToUpload(photo.ToURL()) };

        TestEnvironment.RunFramesUntil(() => { lock (uploads) return ids.All(uploads.Contains); });
        // queued is reset to null before each read, so RunFramesUntil waits for that read's answer
        // instead of seeing the previous true.
        bool? queued = true;
        while (queued == true)
        {
            queued = null;
            Database.Read(db => db.FilesToUpload.Any(x => ids.Contains(x.ID))).Subscribe(x => queued = x);
            TestEnvironment.RunFramesUntil(() => queued != null);
        }
        // Twenty extra frames give any repeated upload the chance to reach the route before each
        // ID is required to appear exactly once.
        for (var frame = 0; frame < 20; frame++) UnityEngine.FrameLoop.RunFrame();
        lock (uploads) Assert.All(ids, id => Assert.Single(uploads, id));
    }

    [Fact]
    public void DownloadFilesWritesEveryFileReportsProgressAndQueuesTheNext()
    {
        // The first array holds 300000 values of i cast to byte, so 0..255 repeats; the second
        // holds 1000 values of i*3, wrapped the same way. The routes serve both unchanged.
        var first = Enumerable.Range(0, 300000).Select(i => (byte) i).ToArray();
        var second = Enumerable.Range(0, 1000).Select(i => (byte) (i * 3)).ToArray();
        ConnectLoopback.Routes["static/first.bin"] = _ => (200, first, null);
        ConnectLoopback.Routes["static/second.bin"] = _ => (200, second, null);
        var fileService = LoggedInFileService();
        // A fresh GUID-named folder keeps files from earlier runs out of the comparison.
        var folder = Directory.CreateDirectory(Path.Combine(TestEnvironment.DataPath, "bundles-" + Guid.NewGuid().ToString("N"))).FullName;

        var progress = new List<DownloadProgress>();
        var done = false;
        fileService.DownloadFiles(new[]
            {
                new Paths(ConnectLoopback.Url + "static/first.bin", Path.Combine(folder, "first.bin")),
                new Paths(ConnectLoopback.Url + "static/second.bin", Path.Combine(folder, "second.bin")),
            }, true)
            .Subscribe(progress.Add, () => done = true);

        // This request is made while the first is still in progress. Its first progress report
        // arrives during Subscribe, before any frame runs, and says WaitingForStart.
        var queuedProgress = new List<DownloadProgress>();
        var queuedDone = false;
        fileService.DownloadFiles(new[] { new Paths(ConnectLoopback.Url + "static/second.bin", Path.Combine(folder, "again.bin")) }, true)
            .Subscribe(queuedProgress.Add, () => queuedDone = true);
        Assert.Equal(DownloadProgress.ErrorType.WaitingForStart, queuedProgress.First().DownloadError);

        TestEnvironment.RunFramesUntil(() => done && queuedDone);
        Assert.Equal(first, File.ReadAllBytes(Path.Combine(folder, "first.bin")));
        Assert.Equal(second, File.ReadAllBytes(Path.Combine(folder, "second.bin")));
        Assert.Equal(second, File.ReadAllBytes(Path.Combine(folder, "again.bin")));
        // No ".download" file is left beside the finished first.bin.
        Assert.False(File.Exists(Path.Combine(folder, "first.bin.download")));

        var last = progress.Last();
        Assert.Null(last.DownloadError);
        // The final report of the two-file request covers both files: 300000 + 1000 = 301000 bytes
        // in total, all of them downloaded.
        Assert.Equal(first.Length + second.Length, last.BytesTotal);
        Assert.Equal(last.BytesTotal, last.BytesDownloaded);
        Assert.Null(queuedProgress.Last().DownloadError);
    }
}
