/*
 * Builds the data provider that repositories read through Provider, and on the first use of each
 * connection string outside test mode runs the schema script embedded in this assembly against it.
 * The constructor sets DataProvider before anything else, because TestMode and ApplySchema both
 * read its connection string.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using SubSonic;
using SubSonic.DataProviders;

namespace CalroVio.Data
{
    /// <summary>
    /// The flight database. The default constructor takes the connection string named "calrovio"
    /// in the application's configuration; the connection string "test" keeps the records in
    /// memory. A database without the tables gets them from Schema.sql.
    /// </summary>
    public class calrovioDB : IQuerySurface
    {
        public const string ConnectionStringName = "calrovio";
        /// <summary>
        /// Connection strings whose schema script has already run in this process, shared by every
        /// instance; Add returns false for one already present, so each string gets the script at
        /// most once.
        /// </summary>
        static readonly HashSet<string> prepared = new HashSet<string>();

        public calrovioDB()
            : this(ConfigurationManager.ConnectionStrings[ConnectionStringName].ConnectionString,
                    ConfigurationManager.ConnectionStrings[ConnectionStringName].ProviderName)
        {
        }

        public calrovioDB(string connectionString, string providerName)
        {
            DataProvider = new DbDataProvider(connectionString, providerName);
            if (!TestMode)
            {
                ApplySchema();
            }
        }

        public IDataProvider DataProvider { get; private set; }

        public IDataProvider Provider
        {
            get { return DataProvider; }
        }

        /// <summary>
        /// Compares the whole connection string with "test", ignoring case, so "Test" also skips
        /// the schema script and opens no connection.
        /// </summary>
        public bool TestMode
        {
            get { return DataProvider.ConnectionString.Equals("test", StringComparison.InvariantCultureIgnoreCase); }
        }

        void ApplySchema()
        {
            // Without the lock, two instances built at once on different threads could both pass
            // the check and run the script twice.
            lock (prepared)
            {
                if (prepared.Add(DataProvider.ConnectionString))
                {
                    using (var schema = new StreamReader(typeof(calrovioDB).Assembly.GetManifestResourceStream("CalroVio.Data.Schema.sql")))
                    using (var connection = DataProvider.CreateConnection())
                    using (var command = connection.CreateCommand())
                    {
                        // The whole script goes out as one command text in a single
                        // ExecuteNonQuery.
                        command.CommandText = schema.ReadToEnd();
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
