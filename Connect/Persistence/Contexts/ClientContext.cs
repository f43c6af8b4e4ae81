/*
 * Exposes one queryable table property per persisted entity type, all over a single session. Each
 * property is an expression-bodied getter calling the inherited Query, so every access builds a
 * fresh DbSet bound to whatever Session the context holds at that moment. Database's Read and
 * Write helpers construct a new context around each session they open, so Session must be assigned
 * before any property is read.
 */
using Connect.Persistence.Entities;
using Connect.Persistence.Types;

namespace Connect.Persistence.Contexts {
    using Account = Connect.Persistence.Entities.Account;

    /// <summary>
    /// Adds no state of its own; everything goes through the Session and helpers inherited from
    /// DbContext.
    /// </summary>
    public class ClientContext : DbContext {
        #region Database Tables

        /// <summary>
        /// Account resolves through the namespace-level alias, which takes precedence over any
        /// same-named type brought in by the using directives.
        /// </summary>
        public DbSet<Account> Accounts => Query<Account>();
        public DbSet<AudioRecording> AudioRecordings => Query<AudioRecording>();
        public DbSet<AESDecryptionKey> AESDecryptionKeys => Query<AESDecryptionKey>();
        public DbSet<AESEncryptionKey> AESEncryptionKeys => Query<AESEncryptionKey>();
        public DbSet<ChatMessage> ChatMessages => Query<ChatMessage>();
        public DbSet<ClientContact> ClientContacts => Query<ClientContact>();
        public DbSet<ClientContactRequest> ClientContactRequests => Query<ClientContactRequest>();
        public DbSet<ClientContactCategory> ClientContactCategories => Query<ClientContactCategory>();
        public DbSet<ContactCategory> ContactCategories => Query<ContactCategory>();
        public DbSet<Conversation> Conversations => Query<Conversation>();
        public DbSet<File> Files => Query<File>();
        public DbSet<FileToUpload> FilesToUpload => Query<FileToUpload>();
        public DbSet<ItemDefinition> ItemDefinitions => Query<ItemDefinition>();
        public DbSet<ItemStack> ItemStacks => Query<ItemStack>();
        public DbSet<NetworkContact> NetworkContacts => Query<NetworkContact>();
        public DbSet<PetDuckling> PetDucklings => Query<PetDuckling>();
        public DbSet<Play> Plays => Query<Play>();
        public DbSet<Profile> Profiles => Query<Profile>();
        public DbSet<ProfileLabel> ProfileLabels => Query<ProfileLabel>();
        public DbSet<ProfileLabelOption> ProfileLabelOptions => Query<ProfileLabelOption>();
        public DbSet<ProfileLabelValue> ProfileLabelValues => Query<ProfileLabelValue>();
        public DbSet<ProfileLabelPermission> ProfileLabelPermissions => Query<ProfileLabelPermission>();
        public DbSet<ProfileSection> ProfileSections => Query<ProfileSection>();
        public DbSet<Readable> Readables => Query<Readable>();
        public DbSet<ReverseContact> ReverseContacts => Query<ReverseContact>();
        /// <summary>
        /// The property shares its name with its entity type, which C# allows; inside the generic
        /// argument the name still means the type.
        /// </summary>
        public DbSet<RSALocalKeys> RSALocalKeys => Query<RSALocalKeys>();
        public DbSet<RSAPublicKey> RSAPublicKeys => Query<RSAPublicKey>();
        public DbSet<Setting> Settings => Query<Setting>();
        public DbSet<UIState> UIStates => Query<UIState>();
        public DbSet<UserInfo> UserInfos => Query<UserInfo>();

        #endregion
    }
}
