using Connect.DependencyInjection;
using Connect.Persistence.Types;
using Connect.Profiles;
using Connect.ServerProxy._Generated.DTOs;
using Connect.ServerProxy._Generated.Enums;
using Connect.ServerProxy._Generated.WebServices;
using Connect.ServerProxy.Internal;
using ProtoBuf;
using UniRx;
using Xunit;
using static Connect.ServerProxy._Generated.WebServices.ProfileLabelWebService;
using static Connect.ServerProxy._Generated.WebServices.UserInfoWebService;
using ProfileLabelValue = Connect.Persistence.Entities.ProfileLabelValue;

namespace Connect.Tests;

/// <summary>The organizer's profiles and items, in this process, joined by the Injector.</summary>
[Collection("ConnectLoopback")]
public class ProfilesAndItemsTests
{
    [ProtoContract] struct LabelValuesInput { [ProtoMember(1)] public Guid userID; [ProtoMember(2)] public DateTime? lastModifiedOnClient; }
    [ProtoContract] struct LabelValuesOutput { [ProtoMember(1)] public List<GetProfileLabelValueDTOD> Value; }
    [ProtoContract] struct UserInfoOutput { [ProtoMember(1)] public UserInfoDTO Value; }

    /// <summary>The scene's providers, as the player hands them in (a test that binds its own keeps it).</summary>
    static void BindProviders()
    {
        foreach (var provider in System.Reflection.Assembly.Load("Player").GetTypes().Where(t => t.Name.EndsWith("Provider")))
        {
            var instance = Activator.CreateInstance(provider, true);
            foreach (var contract in provider.GetInterfaces())
                typeof(ProfilesAndItemsTests).GetMethod(nameof(Provide), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .MakeGenericMethod(contract).Invoke(null, new[] { instance });
        }
    }

    static void Provide<T>(object instance) where T : class
    {
        if (!Injector.ResolveAll<T>().Any()) Injector.RegisterInstance((T) instance);
    }

    [Fact]
    public void AProfileAsksForTheValuesNewerThanItsCopyAndDropsTheOnesTheServerNoLongerShows()
    {
        TestEnvironment.StartBackgroundWorker();
        BindProviders();
        ConnectLoopback.MakeReachable();
        Injector.Resolve<WebApiClient>().CurrentSecurityLevel.Value = SecurityLevel.Confirmed;
        var user = Guid.NewGuid();
        DateTime older = new(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), newest = older.AddDays(1), changed = older.AddDays(2);
        var stored = false;
        Database.Write(db =>
        {
            foreach (var (label, value, time) in new[] { ("occupation", "baker", older), ("city", "Berlin", newest) })
                db.Add(new ProfileLabelValue { ProfileLabelValueID = ProfileLabelValue.CreateKey(user, label), UserID = user, ProfileLabelID = label, Value = value, LastModified = time });
        }).Subscribe(_ => stored = true);
        TestEnvironment.RunFramesUntil(() => stored);

        ConnectLoopback.Routes["api/UserInfo/GetUserInfo"] = _ => (200, ConnectLoopback.Serialize(new UserInfoOutput { Value = new UserInfoDTO { Name = "Bea", LastModified = older } }), null);
        ConnectLoopback.Routes["api/ProfileLabel/GetProfileLabelValues"] = body =>
            Serializer.Deserialize<LabelValuesInput>(ConnectLoopback.Payload(body)).userID != user ? (200, ConnectLoopback.Serialize(new LabelValuesOutput()), null)
                : (200, ConnectLoopback.Serialize(new LabelValuesOutput { Value = new() {
                    new GetProfileLabelValueDTOD { ProfileLabelID = "city", Value = null, LastModified = changed },
                    new GetProfileLabelValueDTOD { ProfileLabelID = "hobbies", Value = "chess", LastModified = changed } } }), null);

        using var _ = Injector.Resolve<IProfileService>().GetProfileDefinition(user).Subscribe();
        List<ProfileLabelValue> values = null;
        TestEnvironment.RunFramesUntil(() =>
        {
            Database.Read(db => db.ProfileLabelValues.Where(v => v.UserID == user).ToList()).Subscribe(v => values = v);
            return values != null && values.Any(v => v.ProfileLabelID == "hobbies");
        });

        var asked = ConnectLoopback.RequestsTo("api/ProfileLabel/GetProfileLabelValues")
            .Select(r => Serializer.Deserialize<LabelValuesInput>(ConnectLoopback.Payload(r.Body))).Single(r => r.userID == user);
        Assert.Equal(newest, asked.lastModifiedOnClient.Value.ToUniversalTime(), TimeSpan.FromSeconds(1));
        Assert.Equal(new[] { ("hobbies", "chess"), ("occupation", "baker") },
            values.OrderBy(v => v.ProfileLabelID).Select(v => (v.ProfileLabelID, v.Value)));
    }
}
