// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the web-service routes
// the client calls, POST api/<Service>/<Method>, framed as 045's WebApiClient frames them.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Connect.ServerProxy._Generated.Enums;
using Connect.ServerProxy._Generated.WebServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using ProtoBuf;
using static Connect.ServerProxy._Generated.WebServices.AccountWebService;
using static Connect.ServerProxy._Generated.WebServices.UserInfoWebService;

namespace ConnectServer
{
    /// <summary>Request body: 0xFF, then the protobuf-net argument (several arguments in an ...Input struct); reply body: the
    /// protobuf-net result, lists and objects in an ...Output struct. SET-COOKIE and SECURITYLEVEL drive the client's session
    /// state. Business errors are 200 with an error payload (the client hangs on other errors, retries on 404).</summary>
    static partial class WebServices
    {
        static readonly Guid TutorBotID = new Guid("d6055417-0267-487f-a864-da3d6ead5d25");
        const int ActivationSucceeded = 0, WrongActivationCode = 1, ExpiredActivationCode = 2;

        // The wrappers the generated proxies declare privately, field for field.
        [ProtoContract] struct CreateAccountInput { [ProtoMember(1)] public AccountInfo accountInfo; [ProtoMember(2)] public DeviceInfo deviceInfo; }
        [ProtoContract] struct GetAvailableUserRanksOutput { [ProtoMember(1)] public AvailableUserRanks Value; }
        [ProtoContract] struct GetUserInfoInput { [ProtoMember(1)] public Guid userID; [ProtoMember(2)] public DateTime? lastModifiedOnClient; }
        [ProtoContract] struct GetUserInfoOutput { [ProtoMember(1)] public UserInfoDTO Value; }

        class Call
        {
            public ServerState State;
            public HttpContext Context;
            public Session Session;
            public Stream Input;

            public T Read<T>() => Serializer.Deserialize<T>(Input);

            public void Header(string name, string value) => Context.Response.Headers[name] = value;

            public void LoggedIn(Session session, SecurityLevel level)
            {
                Header("SET-COOKIE", State.IssueCookie(session));
                Header("SECURITYLEVEL", ((int)level).ToString());
            }
        }

        public static void Map(WebApplication app, ServerState state)
        {
            app.MapPost("/api/{service}/{method}", async (HttpContext context, string service, string method) =>
            {
                var body = new MemoryStream();
                await context.Request.Body.CopyToAsync(body);
                var bytes = body.ToArray();
                if (bytes.Length == 0 || bytes[0] != 0xFF)
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    return;
                }

                byte[] reply;
                lock (state)
                {
                    var call = new Call
                    {
                        State = state,
                        Context = context,
                        Session = state.SessionOf(context.Request.Headers.Cookie),
                        Input = new MemoryStream(bytes, 1, bytes.Length - 1),
                    };
                    reply = Answer(call, service + "/" + method);
                }
                if (reply == null) return;
                context.Response.ContentLength = reply.Length;
                await context.Response.Body.WriteAsync(reply);
            });
        }

        /// <summary>The reply body of a route (empty for void routes), or null with the status set.</summary>
        static byte[] Answer(Call call, string route)
        {
            var level = call.Session == null ? SecurityLevel.None : call.Session.Confirmed ? SecurityLevel.Confirmed : SecurityLevel.Unconfirmed;
            switch (route)
            {
                case "Account/GetAvailableUserRanks":
                    return GetAvailableUserRanks(call);
                case "Account/CreateAccount":
                    return CreateAccount(call);
                case "Session/Login":
                    return Login(call);
                case "Session/ActivateSession":
                    return level >= SecurityLevel.Unconfirmed ? ActivateSession(call) : Unauthorized(call);
                case "Session/Logout":
                    return level >= SecurityLevel.Confirmed ? Logout(call) : Unauthorized(call);
                case "Session/RefreshFirebaseToken":
                    if (level < SecurityLevel.Confirmed) return Unauthorized(call);
                    call.Session.User.FirebaseToken = call.Read<string>();
                    return Array.Empty<byte>();
                case "UserInfo/GetUserInfo":
                    return level >= SecurityLevel.Confirmed ? GetUserInfo(call) : Unauthorized(call);
                case "UserSearch/SearchUsers":
                    return level >= SecurityLevel.Confirmed ? SearchUsers(call) : Unauthorized(call);
                case "File/UploadFile": case "File/DownloadFile":
                    return level >= SecurityLevel.Confirmed ? File(call, route) : Unauthorized(call);
                case "Readables/GetReadables":
                    return level >= SecurityLevel.Confirmed ? GetReadables(call) : Unauthorized(call);
                case "ProfileLabel/GetProfileSections": case "ProfileLabel/GetProfileLabels": case "ProfileLabel/GetProfileLabelOptions":
                case "ProfileLabel/GetProfileLabelValues": case "Profile/UpdateNickname": case "Profile/UpdateProfilePhoto":
                    return level >= SecurityLevel.Confirmed ? Profiles(call, route) : Unauthorized(call);
                default:
                    call.Context.Response.StatusCode = StatusCodes.Status501NotImplemented;
                    return null;
            }
        }

        static byte[] Unauthorized(Call call)
        {
            call.Context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return null;
        }

        static byte[] Proto<T>(T value)
        {
            var stream = new MemoryStream();
            Serializer.Serialize(stream, value);
            return stream.ToArray();
        }

        static byte[] GetAvailableUserRanks(Call call)
        {
            int n = call.State.Users.Count;
            return Proto(new GetAvailableUserRanksOutput
            {
                Value = new AvailableUserRanks { RankWithKickstarter = 1000 + n, RankWithoutKickstarter = 2000 + n }
            });
        }

        /// <summary>A new pending session for the user of that e-mail address or phone number (a known one is restored), with an
        /// activation code the server would e-mail or text: it is printed on the console.</summary>
        static byte[] CreateAccount(Call call)
        {
            var info = call.Read<CreateAccountInput>().accountInfo;
            var email = info.EmailAddress?.Trim() ?? "";
            var phone = Regex.Replace(info.PhoneNumber ?? "", @"[\s\-/()]", "");
            string error = null;
            if (email != "" && !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) error = "Invalid e-mail address";
            else if (email == "" && !Regex.IsMatch(phone, @"^\+\d{6,15}$")) error = "Invalid phone number";
            if (error != null)
                return Proto(new CreateAccountResult { ErrorMessage = error });

            var user = call.State.Users.FirstOrDefault(u => email != ""
                ? string.Equals(u.EmailAddress, email, StringComparison.OrdinalIgnoreCase)
                : u.PhoneNumber == phone);
            if (user == null)
            {
                user = new User { ID = Guid.NewGuid(), EmailAddress = email, PhoneNumber = phone, LastModified = DateTime.UtcNow };
                call.State.Users.Add(user);
            }
            var session = new Session
            {
                ID = Guid.NewGuid(),
                User = user,
                ActivationCode = RandomNumberGenerator.GetInt32(1000000).ToString("D6"),
                ActivationCodeValidUntil = DateTime.UtcNow + call.State.ActivationCodeLifetime,
                PendingPublicKey = info.PublicKey,
            };
            call.State.Sessions[session.ID] = session;
            call.State.Console.WriteLine("Activation code for {0}: {1} (valid until {2:u})",
                email != "" ? email : phone, session.ActivationCode, session.ActivationCodeValidUntil);

            call.LoggedIn(session, SecurityLevel.Unconfirmed);
            return Proto(new CreateAccountResult
            {
                UserID = user.ID,
                SessionID = session.ID,
                ActivationCodeValidUntil = session.ActivationCodeValidUntil,
                AccountWasRestored = user.Activated,
            });
        }

        /// <summary>The right code in time confirms the session: the account key it came with becomes the user's newest.</summary>
        static byte[] ActivateSession(Call call)
        {
            var code = call.Read<string>()?.Trim();
            var session = call.Session;
            int result = session.Confirmed || code == session.ActivationCode && DateTime.UtcNow <= session.ActivationCodeValidUntil
                ? ActivationSucceeded
                : DateTime.UtcNow > session.ActivationCodeValidUntil ? ExpiredActivationCode : WrongActivationCode;

            if (result == ActivationSucceeded && !session.Confirmed)
            {
                session.Confirmed = true;
                var user = session.User;
                user.Activated = true;
                user.LastModified = DateTime.UtcNow;
                if (session.PendingPublicKey != null)
                {
                    user.PublicKey = session.PendingPublicKey;
                    user.PublicKeyVersion++;
                }
                call.State.Console.WriteLine("Session {0} of user {1} ({2}) activated", session.ID, user.ID, user.Name);
            }
            if (result == ActivationSucceeded)
                call.Header("SECURITYLEVEL", ((int)SecurityLevel.Confirmed).ToString());
            return Proto((SessionActivationResult)result);
        }

        static byte[] Login(Call call)
        {
            var sessionID = call.Read<Guid>();
            if (!call.State.Sessions.TryGetValue(sessionID, out var session) || !session.Confirmed)
                return Proto(false);

            call.LoggedIn(session, SecurityLevel.Confirmed);
            call.State.Console.WriteLine("Login of user {0} ({1})", session.User.ID, session.User.Name);
            return Proto(true);
        }

        static byte[] Logout(Call call)
        {
            call.State.Sessions.Remove(call.Session.ID);
            call.State.RevokeCookie(call.Context.Request.Headers.Cookie);
            call.Header("SET-COOKIE", ServerState.CookieName + "=; path=/; expires=Thu, 01 Jan 1970 00:00:00 GMT");
            call.Header("SECURITYLEVEL", ((int)SecurityLevel.None).ToString());
            return Array.Empty<byte>();
        }

        /// <summary>Name and last change of a user; no Value when the client's copy is not older.</summary>
        static byte[] GetUserInfo(Call call)
        {
            var input = call.Read<GetUserInfoInput>();
            var user = call.State.Users.FirstOrDefault(u => u.ID == input.userID);
            UserInfoDTO info = null;
            if (user != null)
                info = new UserInfoDTO { Name = user.Name, PhotoFileID = user.PhotoFileID, LastModified = user.LastModified };
            else if (input.userID == TutorBotID)
                info = new UserInfoDTO { Name = "TutorBot", LastModified = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc) };

            if (info != null && input.lastModifiedOnClient.HasValue && info.LastModified <= input.lastModifiedOnClient.Value)
                info = null;
            return Proto(new GetUserInfoOutput { Value = info });
        }
    }
}
