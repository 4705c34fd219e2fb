/*
 * SQLite store of CMS messages. The connection opens lazily on first use, and the message table is
 * created once before the first query; every public method goes through GetConnectionAsync so that
 * order holds. Reads return all items or the unread count. Writes insert or replace by key, and
 * fetched items keep their stored read mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SmartAC.Models.MessageServices;
using SQLite;

namespace SmartAC.Services.CmsServices
{
    /// <summary>
    /// The local store of CMS messages (SQLite, in the app's local data folder).
    /// </summary>
    public class CmsItemDatabase
    {
        const string DatabaseFileName = "SmartACCms.db3";

        /// <summary>
        /// Deferring the open means constructing the class touches no file; the first access
        /// creates the folder, then opens read-write and creates the file if it is absent.
        /// </summary>
        readonly Lazy<SQLiteAsyncConnection> lazyConnection;
        bool tableCreated;

        public CmsItemDatabase()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseFileName))
        {
        }

        public CmsItemDatabase(string databasePath)
        {
            lazyConnection = new Lazy<SQLiteAsyncConnection>(() =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(databasePath));
                return new SQLiteAsyncConnection(databasePath,
                    SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);
            });
        }

        async Task<SQLiteAsyncConnection> GetConnectionAsync()
        {
            var connection = lazyConnection.Value;
            if (!tableCreated)
            {
                await connection.CreateTableAsync<SqliteItemModel>().ConfigureAwait(false);
                tableCreated = true;
            }
            return connection;
        }

        public async Task<List<SqliteItemModel>> GetSqliteItemModelsAsync()
        {
            var connection = await GetConnectionAsync().ConfigureAwait(false);
            return await connection.Table<SqliteItemModel>().ToListAsync().ConfigureAwait(false);
        }

        public async Task<int> CountUnreadItemsAsync()
        {
            var connection = await GetConnectionAsync().ConfigureAwait(false);
            // Counts the rows whose IsRead is false, passed as a parameter; for example, three
            // stored items with one read give 2.
            return await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM SqliteItemModel WHERE IsRead = ?", false).ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts the item or replaces the stored one with the same Id.
        /// </summary>
        public async Task<int> SaveSqliteItemModelAsync(SqliteItemModel item)
        {
            var connection = await GetConnectionAsync().ConfigureAwait(false);
            return await connection.InsertOrReplaceAsync(item).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores an item fetched from the server, keeping the read mark of a stored item with the same Id.
        /// </summary>
        public async Task<int> SaveFetchedItemAsync(SqliteItemModel item)
        {
            var connection = await GetConnectionAsync().ConfigureAwait(false);
            // Looks up by primary key; a new item keeps the IsRead it arrived with.
            var stored = await connection.FindAsync<SqliteItemModel>(item.Id).ConfigureAwait(false);
            if (stored != null)
            {
                // This changes the caller's item object as well as what is stored.
                item.IsRead = stored.IsRead;
            }
            // Returns the row count sqlite-net reports for the write.
            return await connection.InsertOrReplaceAsync(item).ConfigureAwait(false);
        }
    }
}
