using Forms.Common.Forms;
using Forms.Common.Navigation;
using Forms.Data.Entities;
using Forms.Data.Entities.Models;
using SQLite;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using FormsCommon = Forms.Common;
using SubmissionModel = Forms.Data.Entities.Models.SubmissionModel;
using WorkflowSubmissionModel = Forms.Data.Entities.Models.WorkflowSubmissionModel;

namespace Forms.Data
{
    public class Database
    {
        /// <summary>
        /// Set only by CreateDatabase, so it stays null until the constructor's CreateDatabase call
        /// returns.
        /// </summary>
        private SQLiteAsyncConnection _database;

        private FormsData _formDatabase;
        private ControlData _controlDatabase;
        private NavigationData _navigationDatabase;
        private SettingsData _settings;
        private LogData _log;
        private JobData _jobs;
        private SubmissionData _submissions;
        private CollectionData _collections;

        public SQLiteAsyncConnection DatabaseConnection { get { return _database; } }

        public FormsData Forms { get { return _formDatabase; } }
        public ControlData Control { get { return _controlDatabase; } }
        public NavigationData Navigation { get { return _navigationDatabase; } }
        public SettingsData Settings { get { return _settings; } }
        public LogData Logs { get { return _log; } }
        public JobData Jobs { get { return _jobs; } }
        public SubmissionData Submissions { get { return _submissions; } }
        public CollectionData Collections { get { return _collections; } }

        /// <summary>
        /// CreateDatabase always opens this path, including when Clear rebuilds the database.
        /// </summary>
        private readonly string _dbPath;

        public Database(string dbPath)
        {
            _dbPath = dbPath;
            CreateDatabase();

            _formDatabase = new FormsData(_database);
            _controlDatabase = new ControlData(_database);
            _navigationDatabase = new NavigationData(_database);
            _settings = new SettingsData(_database);
            _log = new LogData(_database);
            _jobs = new JobData(_database);
            _submissions = new SubmissionData(_database);
            _collections = new CollectionData(_database);
        }

        private void CreateDatabase()
        {
            // Schema version stamped into user_version on every open. A migration key above this
            // value would never run, because the loop stops once the version passes it.
            int dbVersion = 14;

            // Each key is the version that a step upgrades to, and a step runs when the stored
            // version is below its key. CreateTable on an existing table adds the model's missing
            // columns, so running it again works as a migration; keys 8 and 12 both refresh
            // FormEntity.
            var migrations = new Dictionary<int, Action<SQLiteConnection>>
            {
                { 2, AddJobFilters },
                { 8, RefreshFormEntity },
                { 9, RefreshWorkflowItemModel },
                { 10, conn =>
                    {
                        conn.CreateTable<SubmissionModel>();
                    }
                },
                { 11, AddFormDocuments },
                { 12, RefreshFormEntity },
                { 13, RefreshNavigationItemModel },
                { 14, AddNavigationProperties }
            };

            // Checked before the connection opens, because opening creates the file and it would
            // then always look like an existing one.
            var isNewDatabase = !DependencyService.Get<IFileHelper>().FileExists(_dbPath);

            using (var conn = new SQLiteConnection(_dbPath, true))
            {
                var version = conn.ExecuteScalar<int>("PRAGMA user_version");

                if (isNewDatabase)
                {
                    InitializeDatabase(conn);
                }
                else
                {
                    // Example: stored version 11 runs keys 12, 13 and 14, then steps to 15, finds
                    // no key and stops. The increment comes before the lookup, so the key equal to
                    // the stored version is skipped.
                    while (version <= dbVersion)
                    {
                        version++;

                        if (migrations.ContainsKey(version))
                        {
                            migrations[version](conn);
                        }
                    }
                }

                // Written for new and migrated files alike, so the next open skips every step up
                // to dbVersion.
                conn.Execute(string.Format("PRAGMA user_version = {0}", dbVersion));
            }

            // Opened only after the synchronous connection is disposed, with the same ticks date
            // storage as that connection.
            _database = new SQLiteAsyncConnection(_dbPath, storeDateTimeAsTicks: true);
        }

        /// <summary>
        /// Creates every table for a fresh file. A model added later needs a line here and also a
        /// migration entry for files that already exist.
        /// </summary>
        private void InitializeDatabase(SQLiteConnection conn)
        {
            conn.CreateTable<NavigationItemModel>();
            conn.CreateTable<NavigationItemPropertyModel>();
            conn.CreateTable<FormsCommon.Collections.CollectionModel>();
            conn.CreateTable<FormsCommon.Collections.CollectionItemModel>();
            conn.CreateTable<DocumentModel>();
            conn.CreateTable<FormEntity>();
            conn.CreateTable<FormsCommon.Forms.FormDocument>();
            conn.CreateTable<GroupModel>();
            conn.CreateTable<GroupOptionModel>();
            conn.CreateTable<QuestionModel>();
            conn.CreateTable<QuestionOptionModel>();
            conn.CreateTable<WorkflowItemModel>();
            conn.CreateTable<WorkflowSubmissionModel>();
            conn.CreateTable<WorkflowSubmissionItemModel>();
            conn.CreateTable<EventModel>();
            conn.CreateTable<ConditionModel>();
            conn.CreateTable<ObservationModel>();
            conn.CreateTable<FormsCommon.Jobs.JobInfoModel>();
            conn.CreateTable<JobEntity>();
            conn.CreateTable<FormsCommon.Jobs.ScheduleModel>();
            conn.CreateTable<FormsCommon.Jobs.JobDocumentModel>();
            conn.CreateTable<JobRecordEntity>();
            conn.CreateTable<FormsCommon.Jobs.JobDocumentReadModel>();
            conn.CreateTable<FormsCommon.Jobs.JobSubmissionStateModel>();
            conn.CreateTable<FormsCommon.Jobs.JobSubmissionModel>();
            conn.CreateTable<JobFilterModel>();
            conn.CreateTable<ControlModel>();
            conn.CreateTable<SettingModel>();
            conn.CreateTable<SubmissionModel>();
            conn.CreateTable<SubmissionQuestionModel>();
            conn.CreateTable<OptionStateModel>();
            conn.CreateTable<LogModel>();
        }

        private void AddJobFilters(SQLiteConnection conn)
        {
            conn.CreateTable<JobFilterModel>();
        }

        private void RefreshFormEntity(SQLiteConnection conn)
        {
            conn.CreateTable<FormEntity>();
        }

        private void RefreshNavigationItemModel(SQLiteConnection conn)
        {
            conn.CreateTable<NavigationItemModel>();
        }

        private void RefreshWorkflowItemModel(SQLiteConnection conn)
        {
            conn.CreateTable<WorkflowItemModel>();
        }

        private void AddNavigationProperties(SQLiteConnection conn)
        {
            conn.CreateTable<NavigationItemPropertyModel>();
        }

        private void AddFormDocuments(SQLiteConnection conn)
        {
            conn.CreateTable<DocumentModel>();
            conn.CreateTable<FormsCommon.Forms.FormDocument>();
        }

        public void CopyToPublic()
        {
            var path = _database.GetConnection().DatabasePath;

            // Copies the file at the connection's own path into public storage as FormsSQLite.db3.
            DependencyService.Get<IFileHelper>().CloneFileToPath(path, DependencyService.Get<IFileHelper>().PublicStoragePath + "/FormsSQLite.db3");
        }

        public void Clear()
        {
            var path = _database.GetConnection().DatabasePath;

            // Close and ResetPool come before the delete, so no pooled connection still holds the
            // file. CreateDatabase then finds no file and builds every table at dbVersion.
            _database.GetConnection().Close();

            SQLiteAsyncConnection.ResetPool();

            DependencyService.Get<IFileHelper>().DeleteFile(path);

            CreateDatabase();
        }

        public void BeginTransaction()
        {
            // Acts on the connection under the async wrapper. Each call needs a matching
            // CommitTransaction or RollbackTransaction.
            _database.GetConnection().BeginTransaction();
        }

        public void RollbackTransaction()
        {
            _database.GetConnection().Rollback();
        }

        public void CommitTransaction()
        {
            _database.GetConnection().Commit();
        }
    }
}
