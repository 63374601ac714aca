/*
 * Builds a throwaway SQLite database for tests by running the bundled schema script and then the
 * caller's statements, in order, on one connection, and returns the file's path.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace MbxMig.Tests
{
    /// <summary>
    /// A new EffluxMigrator.sqlite made from the schema that ships with the library.
    /// </summary>
    internal static class Store
    {
        public static string Create(params string[] statements)
        {
            // The "N" GUID format makes a fresh temp file name for each call.
            string file = Path.Combine(Path.GetTempPath(), "mbxmig-" + Guid.NewGuid().ToString("N") + ".sqlite");
            SQLiteConnection connection = new SQLiteConnection("Data Source=" + file + ";Version=3;");
            connection.Open();
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema", "EffluxMigrator.sql"));
            // The schema runs first so the caller's statements can use its tables.
            foreach (string sql in new[] { schema }.Concat(statements))
            {
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
            connection.Close();
            return file;
        }
    }
}
