/*
 * Drives the client's local database and the settings stored in it from tests, with every step
 * waiting on the frame loop through Frames. Database.Write, Read and Get hand back observables
 * that finish only as frames run, so Frames.Await subscribes, runs frames until completion or
 * error, and rethrows the error. Most tests write through the database API and read back the same
 * way. Others open the database file with a raw SqliteConnection to check the stored form: schema
 * version, table presence, enum text. Frames' module initializer sets a build configuration before
 * any test, because the database keys its cached configuration by app version.
 */
using System.Runtime.CompilerServices;
using Connect.Persistence.Contexts;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.Settings;
using Connect.UnityBridge;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Connect.Tests
{
    using Account = Connect.Persistence.Entities.Account;

    /// <summary>Drives the local database (J56) and the settings kept in it (J67) through the frame loop.</summary>
    public class PersistenceTests
    {
        [Fact]
        public void EntityWrittenThroughDatabaseWriteReadsBack()
        {
            // Fresh keys keep these rows apart from rows written by other tests into the same
            // persistent database file.
            var id = Guid.NewGuid();
            var sessionID = Guid.NewGuid();

            // The write is awaited to completion, so the read below starts only after it has
            // finished.
            Frames.Await(Database.Write(db => db.Add(new Account { UserID = id, SessionID = sessionID })));

            // Find looks the row up by its key, UserID; comparing SessionID shows the stored
            // values came back, not just that a row exists.
            Assert.Equal(sessionID, Frames.Await(Database.Read(db => db.Accounts.Find(id))).SessionID);
        }

        [Fact]
        public void MigrationsBringInitialDbToMappedSchema()
        {
            // every mapped table and column is selected: a missing one throws
            var counts = Frames.Await(Database.Read(db => typeof(ClientContext).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbContext.DbSet<>))
                .Select(p => ((IQueryable<object>) p.GetValue(db)).ToList().Count)
                .ToList()));
            // One count per DbSet property of ClientContext, so adding or removing a mapped set
            // changes this expected 30.
            Assert.Equal(30, counts.Count);

            // Opens the file the database itself uses, bypassing the context, so the checks see
            // the schema as stored.
            using (var connection = new SqliteConnection("Data Source=" + Storage.PersistentFilePath("/Database/connect.db")))
            {
                connection.Open();
                // The highest migration version recorded; adding a migration means raising this
                // number.
                Assert.Equal(24L, Scalar(connection, "select max(Version) from __MIGRATIONS"));
                // Readable is created by no migration: it comes from initial.db
                Assert.Equal(1L, Scalar(connection, "select count(*) from sqlite_master where name = 'Readable'"));
            }
            // the built configuration is cached for the next start
            Assert.True(System.IO.File.Exists(Storage.PersistentFilePath("/Database/connect.db.cfg.bin")));
        }

        [Fact]
        public void ObservableDbSetReportsAChange()
        {
            // The observable set is made before the row exists; Alter below finds the row by id.
            var plays = new ObservableDbSet<Play>();
            var id = Guid.NewGuid();
            Database.Save(new Play { PlayID = id, GameName = "ConnectFour", Condition = PlayCondition.Pending });
            Play reported = null;
            // Disposing the subscription after the first report keeps later notifications from
            // replacing reported.
            using (plays.Subscribe(p => reported = p))
            {
                plays.Alter(id, p => p.Condition = PlayCondition.Started);
                // The change notification arrives on a later frame, so frames are run until it
                // does.
                Frames.RunUntil(() => reported != null);
            }

            Assert.Equal(PlayCondition.Playing, reported.Condition);
            // Reading back through Database.Get shows Alter also stored the change rather than
            // only reporting it.
            Assert.Equal(PlayCondition.Started, Frames.Await(Database.Get<Play>(id)).Condition);
        }

        [Fact]
        public void AppSettingsKeepAChangedValueAcrossARestart()
        {
            // Loaded waits for SettingsAreLoaded, so values are set only after the stored ones
            // have been read.
            var settings = Frames.Loaded(new AppSettings());
            settings.TimeScale.Value = 2.5f;
            settings.LoadLevelHome.Value = LoadLevelLoadType.loadOnWLAN;

            // A second instance loads from the database, so it sees the values only if assigning
            // Value above stored them.
            var restarted = Frames.Loaded(new AppSettings());

            Assert.Equal(2.5f, restarted.TimeScale.Value);
            Assert.Equal(LoadLevelLoadType.loadOnWLAN, restarted.LoadLevelHome.Value);
        }

        [Fact]
        public void AFailedWriteIsRolledBackAndReported()
        {
            var id = Guid.NewGuid();

            // The exception thrown in the write delegate comes out through the observable's error,
            // and Frames.Await rethrows it here.
            Assert.Throws<InvalidOperationException>(() => Frames.Await(Database.Write(db =>
            {
                db.Add(new Account { UserID = id });
                throw new InvalidOperationException("broken");
            })));

            // The Add made before the throw must not remain, so Find returns null.
            Assert.Null(Frames.Await(Database.Read(db => db.Accounts.Find(id))));
        }

        [Fact]
        public void ADetachedEntitySavedAgainUpdatesItsRow()
        {
            var id = Guid.NewGuid();
            Frames.Await(Database.Write(db => db.Add(new UserInfo { UserID = id, Name = "first" })));
            // Get returns an instance that is saved again below, after the write that created it.
            var loaded = Frames.Await(Database.Get<UserInfo>(id));

            loaded.Name = "second";
            Database.Save(loaded);
            // A second, separate instance with the same key; it is saved after the loaded one, so
            // its values are the last ones written.
            Database.Save(new UserInfo { UserID = id, Name = "third", Nickname = "new object, same key" });

            var stored = Frames.Await(Database.Read(db => db.UserInfos.Where(u => u.UserID == id).ToList()));
            // Assert.Single shows both saves updated the one row instead of inserting a second;
            // the value is the last save's "third".
            Assert.Equal("third", Assert.Single(stored).Name);
        }

        [Fact]
        public void ObservableEntityIsCreatedOnceAndWritesBoundChangesBack()
        {
            var id = Guid.NewGuid();
            // ObserveOrCreate builds the entity from the factory when none with this id is found;
            // BidirectionalBind gives a value whose assignment is written back to the entity.
            var confidence = ObservableEntity<PetDuckling>.ObserveOrCreate(id, () => new PetDuckling { ItemStackID = id, Confidence = 0.25f })
                .BidirectionalBind(d => d.Confidence, (d, v) => d.Confidence = v);
            // The bound value arrives from the database on a frame, so frames run until it shows
            // the factory's 0.25.
            Frames.RunUntil(() => confidence.Value == 0.25f);

            confidence.Value = 0.75f;
            // Await runs frames, so reading back here shows the assignment above was written to
            // the database.
            Assert.Equal(0.75f, Frames.Await(Database.Get<PetDuckling>(id)).Confidence);

            var again = ObservableEntity<PetDuckling>.ObserveOrCreate(id, () => new PetDuckling { ItemStackID = id, Confidence = 0.1f })
                .BidirectionalBind(d => d.Confidence, (d, v) => d.Confidence = v);
            // The wait accepts any nonzero value, so if the factory ran again its 0.1 would also
            // end the wait and then fail the check below.
            Frames.RunUntil(() => again.Value != 0f);
            Assert.Equal(0.75f, again.Value);
        }

        [Fact]
        public void EnumsAreStoredByNameAndAliasesReadBack()
        {
            var id = Guid.NewGuid();
            // Stored as Offline, read back as Done: the test treats these as alias spellings of
            // one value.
            Frames.Await(Database.Write(db => db.Add(new Play { PlayID = id, Condition = PlayCondition.Offline })));

            Assert.Equal(PlayCondition.Done, Frames.Await(Database.Get<Play>(id)).Condition);
            using (var connection = new SqliteConnection("Data Source=" + Storage.PersistentFilePath("/Database/connect.db")))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "select Condition from Play where PlayID = $id";
                command.Parameters.AddWithValue("$id", id);
                // The column is read as text and checked against the enum's member names, so the
                // stored value is a name, not a number.
                Assert.True(Enum.IsDefined(typeof(PlayCondition), (string) command.ExecuteScalar()));
            }
        }

        [Fact]
        public void TheConditionMigrationKeepsFinishedPlaysDone()
        {
            // The migration SQL is taken by reflection; passing true to GetType makes the test
            // fail at once if the type name is not found.
            var migrations = (string[]) typeof(Play).Assembly.GetType("Connect.Persistence.Internal.DatabaseMigrations", true).GetField("Migrations").GetValue(null);
            // An in-memory database holds only the rows made here, so the result is this one
            // migration's effect on them.
            using (var connection = new SqliteConnection("Data Source=:memory:"))
            {
                connection.Open();
                // Scalar also runs statements whose result is not used: here the table and its two
                // rows.
                Scalar(connection, "create table Play (PlayID TEXT, Condition TEXT); insert into Play values ('won', 'Finished'), ('left', 'Cancelled');");
                // Runs the migration at index 7 of the array against those rows.
                Scalar(connection, migrations[7]);
                // Parsing into PlayCondition accepts any alias spelling, whereas the next check
                // compares the raw stored text.
                Assert.Equal(PlayCondition.Done, Enum.Parse<PlayCondition>((string) Scalar(connection, "select Condition from Play where PlayID = 'won'")));
                Assert.Equal("Canceled", Scalar(connection, "select Condition from Play where PlayID = 'left'"));
            }
        }

        [Fact]
        public void LoadLevelLoadTypesOrderFromNoneToLoadAtBoot()
        {
            // Members with other spellings are aliases: equal values that compare as the same
            // member.
            Assert.Equal(LoadLevelLoadType.DontLoad, LoadLevelLoadType.noDownload);
            Assert.Equal(LoadLevelLoadType.DontLoad, LoadLevelLoadType.LoadNew);
            // The ordering checks show that the comparison operators on these values follow the
            // load types from DontLoad up to ON_BOOT_DOWNLOAD.
            Assert.True(LoadLevelLoadType.DontLoad < LoadLevelLoadType.loadOnWLAN);
            Assert.Equal(LoadLevelLoadType.AsynchronousAndActivate, LoadLevelLoadType.loadOnWLAN);
            Assert.True(LoadLevelLoadType.AsynchronousAndActivate < LoadLevelLoadType.ON_BOOT_DOWNLOAD);
        }

        /// <summary>
        /// Runs sql and returns the first column of the first row, or null when no row comes back.
        /// </summary>
        static object Scalar(SqliteConnection connection, string sql)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteScalar();
        }
    }

    /// <summary>Waits, running frames, for work the code hands back to the main thread.</summary>
    internal static class Frames
    {
        /// <summary>The database keys its cached configuration by the app version: whichever test opens it first needs one.</summary>
        [ModuleInitializer]
        internal static void SetBuildConfiguration() => Context.BuildConfiguration ??= new BuildConfiguration { AppName = "Connect", AppVersion = 1 };

        /// <summary>
        /// Each wait is bounded at 30000 ms of frames.
        /// </summary>
        public static void RunUntil(Func<bool> condition) => TestEnvironment.RunFramesUntil(condition, 30000);

        /// <summary>Subscribes, runs frames until the observable ends, and returns its last value (or throws its error).</summary>
        public static T Await<T>(IObservable<T> source)
        {
            // If the source completes without a value, Await returns this default.
            T last = default(T);
            Exception error = null;
            var done = false;
            // The error path also sets done, so the wait ends on failure as well as on completion.
            using (source.Subscribe(v => last = v, e => { error = e; done = true; }, () => done = true))
                RunUntil(() => done);
            if (error != null) throw error;
            return last;
        }

        /// <summary>
        /// Blocks on frames until the settings have finished loading, then hands back the same
        /// instance for chaining.
        /// </summary>
        public static AppSettings Loaded(AppSettings settings)
        {
            RunUntil(() => settings.SettingsAreLoaded.Value);
            return settings;
        }
    }
}
