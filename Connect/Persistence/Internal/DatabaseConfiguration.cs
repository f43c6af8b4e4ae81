/*
 * Sets up the database file and hands out NHibernate sessions. On injection, Init copies a bundled
 * initial database into place if none exists, starts DatabaseThread and queues InitDatabase there,
 * which builds the session factory and applies migrations. The built NHibernate configuration is
 * binary-serialized beside the database together with the app version and the key map that
 * automapping fills into NHibernateSucks, and later starts reuse it while the version matches. An
 * app update deletes that file so the next start rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Connect.Common.Interfaces;
using Connect.Logging;
using Connect.UnityBridge;
using Connect.Utilities.ExtensionMethods;
using FluentNHibernate;
using FluentNHibernate.Automapping;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Conventions.Helpers;
using FluentNHibernate.Conventions.Helpers.Builders;
using Connect.Persistence.Contexts;
using NHibernate;
using NHibernate.Cfg;
using UniRx;
using Zenject;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Inspections;

namespace Connect.Persistence.Internal
{
	using Configuration = NHibernate.Cfg.Configuration;

	internal class DatabaseConfiguration : IAppUpdateListener
	{
		[Inject] private DatabaseThread DatabaseThread;
		#pragma warning restore 649

		/// <summary>
		/// Resolved once per process; both the database and its serialized configuration live at
		/// this path.
		/// </summary>
		private static readonly string dbFilePath = Storage.PersistentFilePath("/Database/connect.db");

		/// <summary>
		/// Sits beside the database file, e.g. connect.db becomes connect.db.cfg.bin.
		/// </summary>
		private static string dbConfigurationFilePath
		{
			get { return dbFilePath + ".cfg.bin"; }
		}


		/// <summary>
		/// Assigned on the database thread by InitDatabase; GetSession dereferences it, so sessions
		/// can only be opened after that has succeeded.
		/// </summary>
		private ISessionFactory _factory;

		/// <summary>
		/// Zenject calls this after injecting fields, so DatabaseThread is set. The Subscribe call
		/// is what queues the work, because the observable from Schedule does nothing until it is
		/// subscribed.
		/// </summary>
		[Inject]
		private void Init()
		{
			CreateDatabaseFile();
			DatabaseThread.Start();
			DatabaseThread.Schedule(() =>
			{
				InitDatabase();
				return Unit.Default;
			}).Subscribe();
		}

		public ISession GetSession()
		{
			return _factory.OpenSession();
		}

		private void CreateDatabaseFile()
		{
			// An existing file is left untouched, so its contents survive restarts; only a missing
			// file is replaced by the bundled asset.
			if (!File.Exists(dbFilePath))
			{
				Log.Information("Copying initial.db to {dbFilePath}", dbFilePath);
				File.WriteAllBytes(dbFilePath, Assets.ReadAssetBytes("initial.db"));
			}
		}

		private void InitDatabase()
		{
			try
			{
				// The factory must exist first, because GetSession needs it to hand migrations a
				// session.
				_factory = BuildSessionFactory();
				DatabaseMigrations.Apply(GetSession());
			}
			catch (Exception e)
			{
				// The exception is logged, not rethrown, so the subscription in Init sees no error
				// and _factory may stay unset.
				Log.Error("Likely caused by: {innermostException}", e.Innermost().Message);
			}
		}

		private ISessionFactory BuildSessionFactory()
		{
			ConfigurationFile configuration = LoadOrBuildConfiguration();
			// A reused configuration skips automapping, so IsId never runs and the key map has to
			// be restored from the file before Insert or InsertOrUpdate look keys up.
			NHibernateSucks.KeyByEntityType = configuration.KeyByEntityType;
			return configuration.NHibernateConfiguration.BuildSessionFactory();
		}

		private ConfigurationFile LoadOrBuildConfiguration()
		{
			int appVersion = Context.BuildConfiguration.AppVersion;

			if (File.Exists(dbConfigurationFilePath))
			{
				try
				{
					ConfigurationFile deserialized;
					using (FileStream file = File.Open(dbConfigurationFilePath, FileMode.Open, FileAccess.Read))
						deserialized = new BinaryFormatter { SurrogateSelector = new ReflectionSurrogateSelector() }.Deserialize(file) as ConfigurationFile;

					// A file holding something other than a ConfigurationFile yields null here,
					// and the resulting exception lands in the catch, which deletes the file.
					if (deserialized.AppVersion == appVersion)
						return deserialized;

					Log.Information("Outdated Database Configuration File");
					File.Delete(dbConfigurationFilePath);
				}
				catch (Exception e)
				{
					Log.Error(e);
					File.Delete(dbConfigurationFilePath);
				}
			}

			// Building runs automapping, which fills NHibernateSucks.KeyByEntityType through IsId,
			// and that map is then saved with the configuration.
			Configuration nhConfiguration = BuildConfiguration();
			var configurationFile = new ConfigurationFile { AppVersion = appVersion, NHibernateConfiguration = nhConfiguration, KeyByEntityType = NHibernateSucks.KeyByEntityType };

			// CreateNew fails if the file exists; every path reaching here has either found no
			// file or deleted it.
			using (FileStream file = File.Open(dbConfigurationFilePath, FileMode.CreateNew, FileAccess.Write))
				new BinaryFormatter { SurrogateSelector = new ReflectionSurrogateSelector() }.Serialize(file, configurationFile);

			return configurationFile;
		}

		private Configuration BuildConfiguration()
		{
			return Fluently.Configure()
				.Database(SelectDatabaseProvider)
				.Mappings(BuildMappings)
				.ExposeConfiguration(DatabaseMigrations.Check)
				.ExposeConfiguration(RegisterInterceptor)
				.BuildConfiguration();
		}

		private static IPersistenceConfigurer SelectDatabaseProvider()
		{
			return MsSqliteConfiguration.Standard.UsingFile(dbFilePath);
		}

		/// <summary>
		/// Applies to every automapped entity: no cascading between entities, each table named
		/// after its class (e.g. ChatMessage), no lazy loading, and indexes for [Index] properties.
		/// Components with exactly one property get that property's column name overridden.
		/// </summary>
		private static void BuildMappings(MappingConfiguration m)
		{
			var config = new AutomappingConfiguration();
			m.AutoMappings.Add(AutoMap.AssemblyOf<ClientContext>(config)
				.Conventions.Add
				(
					DefaultCascade.None(),
					Table.Is(x => x.EntityType.Name),
					DefaultLazy.Never(),
					new IndexConvention(),
					new ComponentConventionBuilder().Always(x =>
					{
						if (x.Properties.Count() == 1)
							x.Properties.First().Column("");
					})
				));
		}

		private static void RegisterInterceptor(Configuration cfg)
		{
			cfg.SetInterceptor(new Interceptor());
		}

		/// <summary>
		/// Removing the serialized configuration forces LoadOrBuildConfiguration to rebuild it on
		/// the next start.
		/// </summary>
		public void OnAppUpdated(int previousVersion, int currentVersion)
		{
			File.Delete(dbConfigurationFilePath);
		}

		/// <summary>
		/// Written and read with BinaryFormatter and a ReflectionSurrogateSelector; AppVersion
		/// decides whether a stored copy is reused.
		/// </summary>
		[Serializable]
		private class ConfigurationFile
		{
			// ReSharper disable InconsistentNaming
			public int AppVersion;
			public Configuration NHibernateConfiguration;
			public Dictionary<Type, Member> KeyByEntityType;
			// ReSharper restore InconsistentNaming
		}
	}
}
