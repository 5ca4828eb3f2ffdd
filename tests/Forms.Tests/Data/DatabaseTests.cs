using System.Linq;
using Forms.Data;
using SQLite;
using Xunit;

namespace Forms.Tests.Data
{
    public class DatabaseTests
    {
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
    }
}
