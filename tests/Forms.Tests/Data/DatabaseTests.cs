using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Forms.Common.Collections;
using Forms.Common.Forms;
using Forms.Data;
using Forms.Data.Entities;
using SQLite;
using Xunit;

namespace Forms.Tests.Data
{
    public class DatabaseTests
    {
        /// <summary>
        /// Leaves out SQLite's internal sqlite_ tables, so the result holds only the app's own
        /// tables.
        /// </summary>
        static string[] Tables(string path)
        {
            using (var conn = new SQLiteConnection(path))
            {
                return conn.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'").ToArray();
            }
        }

        [Fact]
        public void NewFileGetsEveryTableAtTheCurrentVersion()
        {
            var path = DataFixture.NewPath();
            new Database(path);

            Assert.Equal(32, Tables(path).Length);
            Assert.Contains("JobEntity", Tables(path));
            using (var conn = new SQLiteConnection(path))
            {
                Assert.Equal(14, conn.ExecuteScalar<int>("PRAGMA user_version"));
            }
        }

        [Fact]
        public void OlderFileRunsTheMigrationsAfterItsVersion()
        {
            var path = DataFixture.NewPath();
            using (var conn = new SQLiteConnection(path))
            {
                // The file is faked at version 12 with a bare NavigationItemModel table. Opening
                // it must add the later tables and the TemplateID column, and raise the version to
                // 14. JobFilterModel is expected to be absent afterwards.
                conn.Execute("CREATE TABLE NavigationItemModel (ID integer primary key)");
                conn.Execute("PRAGMA user_version = 12");
            }

            new Database(path);

            Assert.Contains("NavigationItemPropertyModel", Tables(path));
            Assert.DoesNotContain("JobFilterModel", Tables(path));
            using (var conn = new SQLiteConnection(path))
            {
                Assert.Contains("TemplateID", conn.GetTableInfo("NavigationItemModel").Select(s => s.Name));
                Assert.Equal(14, conn.ExecuteScalar<int>("PRAGMA user_version"));
            }
        }

        [Fact]
        public async Task AFailedBulkFormInsertStoresNothingAndSaysSo()
        {
            var db = DataFixture.NewDatabase();
            var form = new FormEntity { FormID = 10, Title = "Site inspection", Groups = new List<GroupModel>(), WorkflowItems = new List<WorkflowItemModel>(), Documents = new List<DocumentModel>() };

            // Passing the same form twice repeats FormID 10, so the second insert fails. The count
            // of 0 afterwards shows the first insert did not remain either.
            await Assert.ThrowsAnyAsync<SQLiteException>(() => db.Forms.AddAllAsync(new[] { form, form }));

            Assert.Equal(0, await db.Forms.Count());
        }

        [Fact]
        public async Task ACollectionSaveLeavesAnotherCallersTransactionAlone()
        {
            var db = DataFixture.NewDatabase();
            var connection = db.DatabaseConnection.GetConnection();
            // The transaction is opened directly on the connection that Database itself uses.
            connection.BeginTransaction();
            await db.DatabaseConnection.InsertAsync(new FormEntity { FormID = 10, Title = "Site inspection" });

            // The save is expected to throw instead of joining the open transaction. After the
            // outside commit, the form is stored and no collection is.
            await Assert.ThrowsAsync<InvalidOperationException>(() => db.Collections.InsertOrUpdate(new CollectionModel { ID = 3, Name = "Sites", Items = new List<CollectionItemModel>() }));
            connection.Commit();

            Assert.Equal(1, await db.Forms.Count());
            Assert.Equal(0, await db.DatabaseConnection.Table<CollectionModel>().CountAsync());
        }
    }
}
