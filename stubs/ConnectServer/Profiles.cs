// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the seeded profile schema
// (sections, labels, options), every user's label values with the contact categories that may see them, api/ProfileLabel,
// api/Profile and the ProfileSystem actor.
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.ServerProxy._Generated.DTOs;
using Connect.Shared.ProtoMessages.Profile;
using Google.Protobuf;
using ProtoBuf;
using static Connect.ServerProxy._Generated.WebServices.ProfileLabelWebService;
using LabelValue = Connect.Shared.ProtoMessages.Profile.SelfProfileRestoreResponse.Types.ProfileLabelValue;

namespace ConnectServer
{
    partial class User
    {
        public string Nickname;
        public Guid? PhotoFileID;

        /// <summary>This user's profile label values by label id, each with who may see it and when it last changed.</summary>
        public readonly Dictionary<string, (LabelValue Value, DateTime LastModified)> LabelValues = new Dictionary<string, (LabelValue, DateTime)>();

        /// <summary>Whether viewer may see a label value of this user: the user always, anybody a value shown to the public,
        /// a contact a value shown to a category this user put the contact in.</summary>
        public bool Shows(LabelValue value, User viewer)
        {
            if (viewer == this || value.IsVisiblePublic) return true;
            return Contacts.TryGetValue(viewer.ID, out var c) && (c.InCategoryPrivate && value.IsVisiblePrivate || c.InCategoryFriends && value.IsVisibleFriends
                || c.InCategoryColleagues && value.IsVisibleColleagues);
        }
        /// <summary>Whether a label value of this user that viewer may see holds value (any case); the nickname label is the name.</summary>
        public bool Holds(string labelID, string value, User viewer) =>
            (labelID == "nickname" ? Name : LabelValues.TryGetValue(labelID, out var v) && Shows(v.Value, viewer) ? v.Value.Value : "")
                .Contains(value.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The profile schema every client downloads: the standard section ".." ("[NoSection]", shown first, its labels
    /// side by side) and one more section; a label with options is a dropdown.</summary>
    static class ProfileSchema
    {
        static readonly DateTime Seeded = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static readonly GetProfileSectionDTOD[] Sections =
        {
            new GetProfileSectionDTOD { ID = "..", Name = "[NoSection]", Position = 0, LastModified = Seeded },
            new GetProfileSectionDTOD { ID = "about", Name = "About me", Position = 1, LastModified = Seeded },
        };

        public static readonly GetProfileLabelDTOD[] Labels =
        {
            Label("nickname", "Nickname", "..", 0, ProfileLabelAnswerType.Text),
            Label("gender", "Gender", "..", 1, ProfileLabelAnswerType.SingleSelect),
            Label("city", "City", "..", 2, ProfileLabelAnswerType.Text),
            Label("birthday", "Birthday", "about", 0, ProfileLabelAnswerType.DateOfBirth),
            Label("occupation", "Occupation", "about", 1, ProfileLabelAnswerType.Text),
            Label("hobbies", "Hobbies", "about", 2, ProfileLabelAnswerType.Multiline),
        };

        public static readonly GetProfileLabelOptionDTOD[] Options =
        {
            new GetProfileLabelOptionDTOD { ProfileLabelID = "gender", Description = "female", Position = 1, LastModified = Seeded },
            new GetProfileLabelOptionDTOD { ProfileLabelID = "gender", Description = "male", Position = 2, LastModified = Seeded },
            new GetProfileLabelOptionDTOD { ProfileLabelID = "gender", Description = "diverse", Position = 3, LastModified = Seeded },
        };

        static GetProfileLabelDTOD Label(string id, string name, string section, int position, ProfileLabelAnswerType answerType) =>
            new GetProfileLabelDTOD { ID = id, Name = name, ProfileSectionID = section, Position = position, AnswerType = answerType, LastModified = Seeded };
    }

    static partial class WebServices
    {
        [ProtoContract] struct ListOutput<T> { [ProtoMember(1)] public List<T> Value; }
        [ProtoContract] struct GetProfileLabelValuesInput { [ProtoMember(1)] public Guid userID; [ProtoMember(2)] public DateTime? lastModifiedOnClient; }

        /// <summary>api/ProfileLabel: the schema parts changed after the client's last-modified; a user's label values changed
        /// after it, a value the caller may not see (or an empty one) without Value, which makes the client delete its copy.
        /// api/Profile: the caller's nickname, and photo (kept as a file under its id).</summary>
        static byte[] Profiles(Call call, string route)
        {
            var user = call.Session.User;
            switch (route)
            {
                case "ProfileLabel/GetProfileSections":
                    return Newer(call, ProfileSchema.Sections, s => s.LastModified);
                case "ProfileLabel/GetProfileLabels":
                    return Newer(call, ProfileSchema.Labels, l => l.LastModified);
                case "ProfileLabel/GetProfileLabelOptions":
                    return Newer(call, ProfileSchema.Options, o => o.LastModified);
                case "ProfileLabel/GetProfileLabelValues":
                    var input = call.Read<GetProfileLabelValuesInput>();
                    var owner = call.State.Users.FirstOrDefault(u => u.ID == input.userID);
                    var values = (owner?.LabelValues.Values).OrEmpty()
                        .Where(v => !input.lastModifiedOnClient.HasValue || v.LastModified > input.lastModifiedOnClient.Value)
                        .Select(v => new GetProfileLabelValueDTOD
                        {
                            ProfileLabelID = v.Value.ProfileLabelId,
                            Value = v.Value.Value != "" && owner.Shows(v.Value, user) ? v.Value.Value : null,
                            LastModified = v.LastModified,
                        })
                        .ToList();
                    return Proto(new ListOutput<GetProfileLabelValueDTOD> { Value = values });
                case "Profile/UpdateNickname":
                    user.Nickname = call.Read<string>();
                    user.LastModified = DateTime.UtcNow;
                    call.State.Console.WriteLine("Profile: user {0} is now called {1}", user.ID, user.Name);
                    return Array.Empty<byte>();
                default:
                    var photo = call.Read<FileDTOU>();
                    var stored = Store(call, photo);
                    user.PhotoFileID = photo.FileID;
                    user.LastModified = DateTime.UtcNow;
                    call.State.Console.WriteLine("Profile: user {0} has a new photo {1} ({2} bytes)", user.ID, photo.FileID, stored.Content.Length);
                    return Array.Empty<byte>();
            }
        }

        static byte[] Newer<T>(Call call, IEnumerable<T> all, Func<T, DateTime> lastModified)
        {
            var since = call.Read<DateTime?>();
            return Proto(new ListOutput<T> { Value = all.Where(x => !since.HasValue || lastModified(x) > since.Value).ToList() });
        }

        static IEnumerable<T> OrEmpty<T>(this IEnumerable<T> values) => values ?? Enumerable.Empty<T>();
    }

    partial class ActorHub
    {
        /// <summary>A ProfileLabelValue (what the client sends after the user changed a label value or who may see it) replaces
        /// that value; SelfProfileRestoreRequest answers all of the sender's values with their visibility.</summary>
        IMessage ProfileSystem(User from, IMessage message)
        {
            switch (message)
            {
                case LabelValue value:
                    from.LabelValues[value.ProfileLabelId] = (value.Clone(), DateTime.UtcNow);
                    _state.Console.WriteLine("ProfileSystem: user {0} set {1} to \"{2}\" (private {3}, friends {4}, colleagues {5}, public {6})", from.ID,
                        value.ProfileLabelId, value.Value, value.IsVisiblePrivate, value.IsVisibleFriends, value.IsVisibleColleagues, value.IsVisiblePublic);
                    return null;
                case SelfProfileRestoreRequest _:
                    var response = new SelfProfileRestoreResponse();
                    response.Values.AddRange(from.LabelValues.Values.Select(v => v.Value.Clone()));
                    _state.Console.WriteLine("ProfileSystem: {0} label values restored for user {1}", response.Values.Count, from.ID);
                    return response;
                default:
                    _state.Console.WriteLine("No server actor answers {0} to ProfileSystem", message.Descriptor.FullName);
                    return null;
            }
        }
    }
}
