-- Schema of Resources/initial.db.bytes: the base version (0) of the client database that
-- DatabaseMigrations 1..24 start from. Rebuild: sqlite3 Resources/initial.db.bytes < Resources/initial.db.sql
pragma page_size = 1024;
create table Account (
    UserID UNIQUEIDENTIFIER not null,
    SessionID UNIQUEIDENTIFIER,
    primary key (UserID)
);
create table AESDecryptionKey (
    SenderID UNIQUEIDENTIFIER not null,
    Key BLOB,
    primary key (SenderID)
);
create table AESEncryptionKey (
    ReceiverID UNIQUEIDENTIFIER not null,
    Key BLOB,
    primary key (ReceiverID)
);
create table ChatMessage (
    MessageID UNIQUEIDENTIFIER not null,
    ConversationID UNIQUEIDENTIFIER,
    ConversationIndex BIGINT,
    SenderID UNIQUEIDENTIFIER,
    SerializedContent BLOB,
    TimeSent DATETIME,
    TimeEdited DATETIME,
    TimeReachedServer DATETIME,
    TimeReachedReceiver DATETIME,
    TimeSeenByReceiver DATETIME,
    TimeDeleted DATETIME,
    primary key (MessageID)
);
create table ClientContact (
    ClientContactID UNIQUEIDENTIFIER not null,
    Name TEXT,
    primary key (ClientContactID)
);
create table ClientContactCategory (
    ClientContactCategoryID UNIQUEIDENTIFIER not null,
    ClientContactID UNIQUEIDENTIFIER,
    ContactCategoryID UNIQUEIDENTIFIER,
    primary key (ClientContactCategoryID)
);
create table ContactCategory (
    ID UNIQUEIDENTIFIER not null,
    Name TEXT,
    LastModified DATETIME,
    primary key (ID)
);
create table Conversation (
    ConversationID UNIQUEIDENTIFIER not null,
    ChatPartnerID UNIQUEIDENTIFIER,
    StatusType TEXT,
    NumMessagesTotal BIGINT,
    NumMessagesUnread INT,
    NumMessagesSinceMyLastResponse INT,
    LastMessageID UNIQUEIDENTIFIER,
    LastMessageIDByMe UNIQUEIDENTIFIER,
    LastMessageIDByChatPartner UNIQUEIDENTIFIER,
    LastMessageIDReceivedByChatPartner UNIQUEIDENTIFIER,
    LastMessageIDSeenByChatPartner UNIQUEIDENTIFIER,
    primary key (ConversationID)
);
create table File (
    ID UNIQUEIDENTIFIER not null,
    FileName TEXT,
    URL TEXT,
    primary key (ID)
);
create table FileToUpload (
    ID UNIQUEIDENTIFIER not null,
    URL TEXT,
    primary key (ID)
);
create table NetworkContact (
    NetworkContactID UNIQUEIDENTIFIER not null,
    NetworkID TEXT,
    NetworkUserID TEXT,
    ClientContactID UNIQUEIDENTIFIER,
    LastModified DATETIME,
    primary key (NetworkContactID)
);
create table Profile (
    UserID UNIQUEIDENTIFIER not null,
    LastModified DATETIME,
    primary key (UserID)
);
create table ProfileLabel (
    ProfileLabelID UNIQUEIDENTIFIER not null,
    Name TEXT,
    ProfileSectionID UNIQUEIDENTIFIER,
    LastModified DATETIME,
    primary key (ProfileLabelID)
);
create table ProfileLabelOption (
    ProfileLabelOptionID UNIQUEIDENTIFIER not null,
    ProfileLabelID UNIQUEIDENTIFIER,
    Value TEXT,
    LastModified DATETIME,
    primary key (ProfileLabelOptionID)
);
create table ProfileLabelValue (
    ProfileLabelValueID UNIQUEIDENTIFIER not null,
    UserID UNIQUEIDENTIFIER,
    ProfileLabelID UNIQUEIDENTIFIER,
    Value TEXT,
    LastModified DATETIME,
    primary key (ProfileLabelValueID)
);
create table ProfileLabelPermission (
    ProfileLabelPermissionID UNIQUEIDENTIFIER not null,
    ProfileLabelID UNIQUEIDENTIFIER,
    ContactCategoryID UNIQUEIDENTIFIER,
    LastModified DATETIME,
    primary key (ProfileLabelPermissionID)
);
create table ProfileSection (
    ID TEXT not null,
    Name TEXT,
    Position INT,
    LastModified DATETIME,
    primary key (ID)
);
create table Readable (
    ID UNIQUEIDENTIFIER not null,
    Type TEXT,
    NumPages INT,
    PageWidthInMeters DOUBLE,
    PageHeightInMeters DOUBLE,
    EnvelopeImageURL TEXT,
    FrontPageWidthInMeters DOUBLE,
    primary key (ID)
);
create table RSALocalKeys (
    ID integer primary key autoincrement,
    AccountPublicKey BLOB,
    AccountPrivateKey BLOB,
    DevicePublicKey BLOB,
    DevicePrivateKey BLOB
);
create table RSAPublicKey (
    UserID UNIQUEIDENTIFIER not null,
    PublicKey BLOB,
    primary key (UserID)
);
create table UserInfo (
    UserID UNIQUEIDENTIFIER not null,
    Name TEXT,
    Nickname TEXT,
    PhotoFileID UNIQUEIDENTIFIER,
    LastModified DATETIME,
    primary key (UserID)
);
