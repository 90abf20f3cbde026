using DravoLio.Utilities.Commons;
using Microsoft.Data.Sqlite;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Local store of the news shown on the welcome page: a SQLite database in the user's
    /// DravoLio-Studio folder with one table, news(id, title, description, date, url). Rows are
    /// kept in insertion order and the last row is the newest. Callers wrap their calls in
    /// InitSqlite and UninitSqlite. Every error is logged and swallowed, since the news is never
    /// worth stopping the studio for.
    /// </summary>
    public class SQLiteHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private static string _databaseFilePath = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\news.db";

        /// <summary>
        /// Each call opens its own pooled connection, so callers on different threads (the
        /// welcome page's background refresh and the main window's news update) do not share one.
        /// </summary>
        private static string ConnectionString
        {
            get
            {
                return new SqliteConnectionStringBuilder { DataSource = _databaseFilePath }.ToString();
            }
        }

        /// <summary>
        /// Opens the database, creating the file and the news table when they do not exist.
        /// </summary>
        public static void InitSqlite()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_databaseFilePath));
                using (SqliteConnection connection = OpenConnection())
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE TABLE IF NOT EXISTS news ("
                        + "id INTEGER PRIMARY KEY AUTOINCREMENT, "
                        + "title TEXT NOT NULL, "
                        + "description TEXT, "
                        + "date TEXT, "
                        + "url TEXT)";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Closes the pooled connections, so the database file is no longer held open.
        /// </summary>
        public static void UninitSqlite()
        {
            try
            {
                SqliteConnection.ClearAllPools();
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
        }

        /// <summary>
        /// All rows, oldest first, each as { title, description, date, url } strings (null for a
        /// missing value). An error gives the rows read so far, usually none.
        /// </summary>
        public static List<object[]> GetAllData()
        {
            List<object[]> rows = new List<object[]>();
            try
            {
                using (SqliteConnection connection = OpenConnection())
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT title, description, date, url FROM news ORDER BY id";
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object[] row = new object[4];
                            for (int i = 0; i < row.Length; i++)
                            {
                                row[i] = reader.IsDBNull(i) ? null : reader.GetString(i);
                            }
                            rows.Add(row);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
            return rows;
        }

        /// <summary>
        /// Appends a news item, which becomes the newest.
        /// </summary>
        public static void InsertData(string title, string description, string date, string url)
        {
            try
            {
                using (SqliteConnection connection = OpenConnection())
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO news (title, description, date, url) VALUES ($title, $description, $date, $url)";
                    command.Parameters.AddWithValue("$title", title);
                    command.Parameters.AddWithValue("$description", (object)description ?? DBNull.Value);
                    command.Parameters.AddWithValue("$date", (object)date ?? DBNull.Value);
                    command.Parameters.AddWithValue("$url", (object)url ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Deletes every news item with exactly this title.
        /// </summary>
        public static void DeleteDataByTitle(string title)
        {
            try
            {
                using (SqliteConnection connection = OpenConnection())
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "DELETE FROM news WHERE title = $title";
                    command.Parameters.AddWithValue("$title", title);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Downloads the news from the update server (Common.RemoteVersionUrl) and stores them.
        /// Each &lt;news&gt; element there holds &lt;title&gt;, &lt;description&gt;, &lt;date&gt; and
        /// &lt;url&gt; children, oldest first. An item replaces a stored one of the same title and
        /// goes to the end, so the server's order wins; stored items the server does not list are
        /// kept. Nothing changes when the download fails.
        /// </summary>
        public static void UpdateFromWeb()
        {
            try
            {
                XDocument document = XDocument.Load(Common.RemoteVersionUrl);
                foreach (XElement news in document.Descendants("news"))
                {
                    string title = (string)news.Element("title");
                    DeleteDataByTitle(title);
                    InsertData(title, (string)news.Element("description"), (string)news.Element("date"), (string)news.Element("url"));
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
        }

        private static SqliteConnection OpenConnection()
        {
            SqliteConnection connection = new SqliteConnection(ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
