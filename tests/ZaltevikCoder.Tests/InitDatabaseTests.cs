/*
 * Checks that the InitDatabase component starts cleanly in an empty data folder, even when it is
 * added twice. Afterwards there must be five tables and a single settings row, no open handle on
 * the database file, and the stored default settings. Query opens its own connection to the same
 * file and returns the first column of each row as text.
 */
using System.Collections.Generic;
using System.IO;
using Bootstraps;
using Models;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaltevikCoder.Tests
{
    public class InitDatabaseTests
    {
        [Fact]
        public void StartCreatesTheTablesAndTheDefaultSettingsOnce()
        {
            // A new temporary folder as the data path means the database file does not exist yet,
            // so the test sees what a first start creates.
            Application.dataPath = Directory.CreateTempSubdirectory().FullName;
            Engine.Reset();

            new GameObject("InitDatabase").AddComponent<InitDatabase>();
            Engine.RunFrame();
            // A second component on a new object repeats the start, so the single settings row
            // asserted below shows that a repeat start adds no duplicate defaults.
            new GameObject("InitDatabase").AddComponent<InitDatabase>();
            Engine.RunFrame();
            // Ui.OpenDatabaseFiles counts /proc/self/fd links to the database file, so zero means
            // every connection opened by the two starts was closed.
            Assert.Equal(0, Ui.OpenDatabaseFiles());

            Assert.Equal(new[] { "fields", "modules", "projects", "relations", "settings" },
                Query("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name"));
            Assert.Equal(new[] { "1" }, Query("SELECT count(*) FROM settings"));
            var setting = Setting.Get();
            Assert.Equal("please edit at ggt setting", setting.authorName);
            Assert.Equal(Setting.ProgramLanguageEnum.Laravel, setting.programLanguage);
            Assert.Equal(Setting.ModuleRelationTypeEnum.AllForMiddle, setting.moduleRelationType);
            Assert.Equal(new[] { "id", "status", "admin_remark", "timestamps", "deleted_at" },
                System.Array.ConvertAll(setting.defaultFields, f => f.name));
        }

        private static List<string> Query(string sql)
        {
            using var connection = new SqliteConnection("URI=file:" + Application.dataPath + "/quaviro-coder.db");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = command.ExecuteReader();
            var rows = new List<string>();
            while (reader.Read()) rows.Add(reader[0].ToString());
            return rows;
        }
    }
}
