// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): api/File, the files
// that clients upload (chat images, log files) and download by id, kept in memory.
using System;
using System.Collections.Generic;
using Connect.ServerProxy._Generated.DTOs;
using Microsoft.AspNetCore.Http;

namespace ConnectServer
{
    partial class ServerState
    {
        public readonly Dictionary<Guid, FileDTOD> Files = new Dictionary<Guid, FileDTOD>();
    }

    static partial class WebServices
    {
        /// <summary>An upload stores or replaces the file under its id; a download of an id not (yet) uploaded is a 404, which
        /// the client retries.</summary>
        static byte[] File(Call call, string route)
        {
            if (route == "File/UploadFile")
            {
                var file = call.Read<FileDTOU>();
                call.State.Console.WriteLine("File {0} ({1}, {2} bytes) uploaded by user {3}", file.FileID, file.FileName,
                    Store(call, file).Content.Length, call.Session.User.ID);
                return Array.Empty<byte>();
            }
            if (call.State.Files.TryGetValue(call.Read<Guid>(), out var stored)) return Proto(stored);
            call.Context.Response.StatusCode = StatusCodes.Status404NotFound;
            return null;
        }

        /// <summary>Keeps an uploaded file (a chat image, a log file, a profile photo) under its id, replacing one before.</summary>
        static FileDTOD Store(Call call, FileDTOU file) =>
            call.State.Files[file.FileID] = new FileDTOD { FileName = file.FileName, Content = file.Content ?? Array.Empty<byte>() };
    }
}
