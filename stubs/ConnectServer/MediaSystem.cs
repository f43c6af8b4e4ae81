// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the media the client
// shows, from the files under static/: VideoSystem's video list and api/Readables/GetReadables.
using System;
using System.IO;
using System.Linq;
using Connect.Shared.ProtoMessages.Videos;
using Connect.ServerProxy._Generated.DTOs;
using ProtoBuf;
using static Connect.ServerProxy._Generated.WebServices.ReadablesWebService;

namespace ConnectServer
{
    partial class ServerState
    {
        /// <summary>The address the server listens on, for the links it hands out.</summary>
        public string Url;

        public static string StaticFolder(string name) => Path.Combine(AppContext.BaseDirectory, "static", name);
    }

    partial class ActorHub
    {
        /// <summary>One folder a category: every file in static/Videos/{category}/ is a video named by its file name,
        /// linked under static/.</summary>
        GetVideoInfosResponse GetVideoInfos(User from)
        {
            var response = new GetVideoInfosResponse();
            foreach (var category in Enum.GetValues<VideoCategory>())
            {
                var folder = ServerState.StaticFolder("Videos/" + category);
                if (!Directory.Exists(folder)) continue;
                var videos = new VideoFolder { Category = category };
                foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                    videos.Videos.Add(new VideoInfo
                    {
                        Name = Path.GetFileNameWithoutExtension(file),
                        Url = $"{_state.Url}/static/Videos/{category}/{Uri.EscapeDataString(Path.GetFileName(file))}",
                    });
                response.Folders.Add(videos);
            }
            _state.Console.WriteLine("VideoSystem: {0} videos for user {1}", response.Folders.Sum(f => f.Videos.Count), from.ID);
            return response;
        }
    }

    static partial class WebServices
    {
        [ProtoContract] struct GetReadablesOutput { [ProtoMember(1)] public ReadableInfo[] Value; }

        /// <summary>One readable a folder static/Readables/{ID}/, with every file in it.</summary>
        static byte[] GetReadables(Call call)
        {
            var folder = ServerState.StaticFolder("Readables");
            var readables = (Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0])
                .Select(dir => new ReadableInfo
                {
                    ID = Guid.Parse(Path.GetFileName(dir)),
                    Files = Directory.GetFiles(dir)
                        .Select(file => new FileDTOD { FileName = Path.GetFileName(file), Content = System.IO.File.ReadAllBytes(file) })
                        .ToArray(),
                })
                .ToArray();
            call.State.Console.WriteLine("Readables: {0} for user {1}", readables.Length, call.Session.User.ID);
            return Proto(new GetReadablesOutput { Value = readables });
        }
    }
}
