using System;
using Connect.Logging;
using Connect.UnityBridge;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Tool.hbm2ddl;

namespace Connect.Persistence.Internal {
    using Configuration = NHibernate.Cfg.Configuration;

    /// <summary>
    /// This class is applying the database migrations.
    /// All entries in the Migrations array are applied as SQL statements agains the database.
    /// </summary>
    internal static class DatabaseMigrations {
        // Do not reorder or alter the following array while other developers are
        // potentially working on the same client version.
        // The index in the array is the database version number and new migrations
        // are only to be added to the end of the array.
        // Since a database migration can consist of several statements, they
        // should be separated by semicolons and each migration should be in its
        // own string
        public static readonly string[] Migrations = {
            // The base version of the database. Prior to migrations, we detected the version
            // of the database using string comparisons.
            @"",
            // Adding stuff to chat messages and conversations.
            @"
                alter table ChatMessage add column PayloadBytes BLOB;
                alter table Conversation add column LastMessageIDByChatPartnerWithQuestion UNIQUEIDENTIFIER;",
            // Adding a new table for plays.
            @"
                create table Play(
                    PlayID UNIQUEIDENTIFIER not null,
                    GameName TEXT, RequestSender UNIQUEIDENTIFIER,
                    RequestReceiver UNIQUEIDENTIFIER,
                    Condition TEXT,
                    primary key(PlayID)
                );",
            // Renamed columns
            @"
                alter table NetworkContact rename to __NetworkContact;
                create table NetworkContact (
                    NetworkContactID UNIQUEIDENTIFIER not null,
                    NetworkUserNetworkID TEXT,
                    NetworkUserNetworkUserID TEXT,
                    ClientContactID UNIQUEIDENTIFIER,
                    LastModified DATETIME,
                    primary key(NetworkContactID)
                );
                insert
                    into NetworkContact(NetworkContactID, NetworkUserNetworkID, NetworkUserNetworkUserID, ClientContactID, LastModified)
                    select NetworkContactID, NetworkID, NetworkUserID, ClientContactID, LastModified
                    from __NetworkContact;
                drop table __NetworkContact;",
            // Adding an AutoImport flag to ClientContacts
            @"
                alter table ClientContact add column AutoImported BOOL;",
            // Updated Play model structure
            @"
                drop table Play;
                create table Play ( 
                    PlayID UNIQUEIDENTIFIER not null, 
                    GameName TEXT, 
                    Condition TEXT,
                    SenderUserID UNIQUEIDENTIFIER,
                    SenderActorID TEXT,
                    ReceiverUserID UNIQUEIDENTIFIER, 
                    ReceiverActorID TEXT,
                    primary key (PlayID)
                );",
            // Updated Play model structure
            @"
                alter table Play add column WinCount INT;
                alter table Play add column LoseCount INT;",
            // Fix condition mistake
            @"
                update Play set Condition='Canceled' where Condition='Cancelled';
                update Play set Condition='Done' where Condition='Finished';",
            // Add useful indices
            @"
                create index idx_ConversationID on ChatMessage (ConversationID);
                create index idx_ChatPartnerID on Conversation (ChatPartnerID);",
            // Add ClientContactRequest type
            @"
                create table ClientContactRequest (
                    ClientContactRequestID UNIQUEIDENTIFIER not null,
                    RequesterUserID UNIQUEIDENTIFIER,
                    ContactCategoryType TEXT,
                    primary key (ClientContactRequestID)
                );",
            // Shop: Add new tables for ItemDefinition and ItemStack
            @"
                create table ItemDefinition (
                    ItemDefinitionID UNIQUEIDENTIFIER not null,
                    Name TEXT,
                    Description TEXT,
                    ImageFileID UNIQUEIDENTIFIER,
                    LastModified DATETIME,
                    primary key (ItemDefinitionID)
                );

                create table ItemStack ( 
                    ItemStackID UNIQUEIDENTIFIER not null,
                    ItemDefinitionID UNIQUEIDENTIFIER, 
                    Count INT, 
                    CustomData BLOB,
                    primary key (ItemStackID) 
                );",
            // Add ItemStack IsActivated column
            @"
                alter table ItemStack add column IsActivated BOOL;",
            // Adding a table for UI states
            @"
                create table UIState (
                    Key integer primary key autoincrement,
                    SerializedUIState BLOB
                );",
            // Add Tamagochi (Duckling) tables
            @"
                create table PetDuckling (
                    ItemStackID UNIQUEIDENTIFIER not null,
                    HeadTrickBias DOUBLE,
                    primary key (ItemStackID)
                );",
            // Adding a table for settings
            @"
                create table Setting (
                    Key TEXT not null,
                    Value TEXT,
                    primary key (Key)
                );",
            // More duckling tricks
            @"
                alter table PetDuckling add column UnlockedHeadTrickPositive DOUBLE;
                alter table PetDuckling add column UnlockedHeadTrickNegative DOUBLE;",
            // Updated profile labels to the new API Design
            @"
                drop table ProfileLabel;
                drop table ProfileLabelOption;
                drop table ProfileLabelValue;
                drop table ProfileLabelPermission;

                create table ProfileLabel (
                    ProfileLabelID TEXT not null,
                    Name TEXT,
                    Position INT,
                    ProfileSectionID TEXT,
                    LastModified DATETIME,
                    primary key (ProfileLabelID)
                );

                create table ProfileLabelOption (
                    ProfileLabelOptionID TEXT not null,
                    ProfileLabelID TEXT,
                    Description TEXT,
                    Position INT,
                    LastModified DATETIME,
                    primary key (ProfileLabelOptionID)
                );

                create table ProfileLabelValue (
                    ProfileLabelValueID TEXT not null,
                    UserID UNIQUEIDENTIFIER,
                    ProfileLabelID TEXT,
                    Value TEXT,
                    LastModified DATETIME,
                    primary key (ProfileLabelValueID)
                );

                create table ProfileLabelPermission (
                    ProfileLabelPermissionID TEXT not null,
                    ProfileLabelID TEXT,
                    ContactCategory TEXT,
                    Permission TEXT,
                    LastModified DATETIME,
                    primary key (ProfileLabelPermissionID)
                );",
            // More Duckling Tricks
            @"
                alter table PetDuckling add column BodyTrickBias DOUBLE;
                alter table PetDuckling add column ArmsTrickBias DOUBLE;
                alter table PetDuckling add column TailTrickBias DOUBLE;
                alter table PetDuckling add column UnlockedBodyTrickPositive DOUBLE;
                alter table PetDuckling add column UnlockedArmsTrickPositive DOUBLE;
                alter table PetDuckling add column UnlockedTailTrickPositive DOUBLE;
                alter table PetDuckling add column UnlockedBodyTrickNegative DOUBLE;
                alter table PetDuckling add column UnlockedArmsTrickNegative DOUBLE;
                alter table PetDuckling add column UnlockedTailTrickNegative DOUBLE;",

            // # Multiple Contact Categories
            @"
                alter table ClientContact add column InCategoryPrivate BOOL;
                alter table ClientContact add column InCategoryFriends BOOL;
                alter table ClientContact add column InCategoryColleagues BOOL;
                alter table ClientContact add column InCategoryPublic BOOL;",

            // # ContactCategories 1
            @"
                create table ReverseContact (
                    UserID UNIQUEIDENTIFIER not null,
                    InCategoryPrivate BOOL,
                    InCategoryFriends BOOL,
                    InCategoryColleagues BOOL,
                    InCategoryPublic BOOL,
                    primary key (UserID)
                );",

            // # RSA Public Keys can have a version number.
            @"
                alter table RSAPublicKey add column Version INT;",

            // # The API now supports multiple answer types.
            @"
                alter table ProfileLabel add column AnswerType TEXT;",

            // # We now have AudioRecordings
            @"
                create table AudioRecording (
                    FileID UNIQUEIDENTIFIER not null,
                    RecordingName TEXT,
                    LengthInSeconds INT,
                    Category TEXT,
                    primary key (FileID)
                );",
            // The values Rarity and NumberOfItemsGlobally finally ;_;
            @"
                alter table ItemDefinition add column Rarity TEXT;
                alter table ItemDefinition add column NumberOfItemsGlobally TEXT;",
            // The personality trait of duckling confidence.
            @"
                alter table PetDuckling add column Confidence DOUBLE;",
        };


        /// <summary>
        /// Checks if the database migrations will succeed. This is skipped
        /// on mobile devices.
        /// </summary>
        /// <param name="cfg"></param>
        public static void Check(Configuration cfg) {
            // Mobile devices skip this, so schema mismatches there are never reported.
            if (Device.IsMobile) return;

            var schemaUpdate = new SchemaUpdate(cfg);
            // With false, SchemaUpdate only hands each needed statement to the callback and does
            // not run it against the database. Every warning logged here means the mapping expects
            // schema that no migration has created yet.
            schemaUpdate.Execute(script => Log.Warning("Database requires Migration: {script}", script), false);
        }

        /// <summary>
        /// Applies all un-applied migrations.
        /// </summary>
        /// <param name="db"></param>
        public static void Apply(ISession db) {
            // The stored version is the index in Migrations of the last applied entry. Applying
            // therefore starts at index 1 at the earliest.
            var databaseVersion = GetDatabaseVersion(db);

            // Entries apply strictly in index order, each in its own transaction. Example: stored
            // version 22 with 25 entries applies 23, then 24. A failure stops the loop, keeps the
            // earlier commits, and the exception reaches the caller.
            for (var version = databaseVersion + 1; version < Migrations.Length; version++)
                ApplyMigration(db, version, Migrations[version]);
        }

        /// <summary>
        /// Returns the current database version. If there is no version table (or no data
        /// in it), it will create the version table (again) and return version 0.
        /// </summary>
        private static long GetDatabaseVersion(ISession db) {
            try {
                // Any exception here is treated as "no version table". If the table exists but the
                // select fails for another reason, the create in the catch also fails and that
                // exception propagates.
                return db.CreateSQLQuery("select max(Version) from __MIGRATIONS").UniqueResult<long>();
            }
            catch (Exception) {
                // SQLite rejects creating a table that already exists, so this succeeds only when
                // __MIGRATIONS is absent.
                db.CreateSQLQuery("create table __MIGRATIONS (Version INTEGER);").ExecuteUpdate();
                // Version 0 is the initial.db baseline, so such a database receives every
                // migration from 1 onward.
                return 0;
            }
        }

        /// <summary>
        /// Applies a database migration inside a transaction and updates
        /// the database version number if finished.
        /// </summary>
        private static void ApplyMigration(ISession db, long version, string query) {
            // The version row joins the same statement batch, so it commits or rolls back together
            // with the migration. The leading semicolon separates it from a last statement that
            // has no trailing one.
            query += $";insert into __MIGRATIONS values ({version});";

            // This is somewhat magic: executing the query supposedly succeeds,
            // but doesn't actually apply anything.
            // However, using a transaction seems to fix this issue.
            using (var transaction = db.BeginTransaction()) {
                // If any statement throws, the transaction is disposed without Commit and rolled
                // back. No version row is written, so the same migration is tried again on the
                // next start.
                db.CreateSQLQuery(query).ExecuteUpdate();
                transaction.Commit();
            }

            // Reached only after a successful commit.
            Log.Information("Applied Database Migration {version}", version);
        }
    }
}
