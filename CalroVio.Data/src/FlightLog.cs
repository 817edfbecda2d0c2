/*
 * FlightLog is an active-record entity whose FlightLogId is the key, FlightId is the display value
 * and Data is a byte array; every instance builds its own database context in Init. When that
 * context's connection string is "test", the instance and the static query helpers use one shared
 * in-memory test repository instead of a SubSonicRepository. Property setters record changed
 * columns only while the record is marked loaded, and Update writes only when that list is
 * non-empty. Save chooses Add or Update from the new flag, which Init sets and Add, Load and
 * SingleOrDefault clear.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using SubSonic.Extensions;

namespace CalroVio.Data
{
    public class FlightLog: SubSonic.Schema.IActiveRecord
    {
        #region Built-in testing
        /// <summary>
        /// One repository shared by every FlightLog in the process, so items added through any
        /// Setup overload are visible to all test-mode instances and static queries.
        /// </summary>
        static SubSonic.Repository.TestRepository<CalroVio.Data.FlightLog> _testRepo;
        static void SetTestRepo(){
            // Created lazily and only once; ResetTestRepo nulls it first, so the next call builds
            // a fresh, empty repository.
            _testRepo = _testRepo ?? new SubSonic.Repository.TestRepository<CalroVio.Data.FlightLog>(new CalroVio.Data.calrovioDB());
        }
        public static void ResetTestRepo()
        {
            _testRepo = null;
            SetTestRepo();
        }
        public static void Setup(System.Collections.Generic.List<CalroVio.Data.FlightLog> testlist)
        {
            SetTestRepo();
            foreach (var item in testlist)
            {
                // Items are appended to the repository's list directly, so repeated Setup calls
                // add to earlier items rather than replacing them.
                _testRepo._items.Add(item);
            }
        }

        public static void Setup(CalroVio.Data.FlightLog item)
        {
            SetTestRepo();
            _testRepo._items.Add(item);
        }

        public static void Setup(int testItems)
        {
            SetTestRepo();
            // Adds testItems blank instances, for example 3 adds three records with default keys;
            // zero or a negative count adds nothing.
            for(int i = 0; i < testItems; i++){
                var item=new CalroVio.Data.FlightLog();
                    _testRepo._items.Add(item);
            }
        }
        /// <summary>
        /// Set by Init; while true the Get*Command methods return an empty command from the
        /// provider instead of building SQL.
        /// </summary>
        public bool TestMode=false;
        #endregion
        #region ctor

        private SubSonic.Repository.IRepository<FlightLog> _repo;
        SubSonic.Schema.ITable tbl;
        bool _isNew, _isLoaded;
        /// <summary>
        /// Stays null until Init runs; every constructor calls Init, so IsDirty and the setters can
        /// rely on it.
        /// </summary>
        System.Collections.Generic.List<SubSonic.Schema.IColumn> _dirtyColumns = null;

        public bool IsNew()
        {
            return _isNew;
        }

        public void SetIsLoaded(bool isLoaded)
        {
            _isLoaded = isLoaded;
        }
        public void SetIsNew(bool isNew)
        {
            _isNew = isNew;
        }

        public bool IsLoaded()
        {
            return _isLoaded;
        }

        public bool IsDirty()
        {
            // True only after some setter changed a value while the record was loaded.
            return _dirtyColumns.Count > 0;
        }
        public List<SubSonic.Schema.IColumn> GetDirtyColumns()
        {
            return _dirtyColumns;
        }
        private CalroVio.Data.calrovioDB _db;
        /// <summary>
        /// Initializes a new instance of the <see cref="FlightLog"/> class.
        /// </summary>
        public FlightLog(string connectionString, string providerName)
        {
            _db = new calrovioDB(connectionString, providerName);
            Init();
        }

        void Init()
        {

            // The comparison ignores case, so "TEST" or "Test" also selects the shared test
            // repository.
            TestMode = _db.DataProvider.ConnectionString.Equals("test",System.StringComparison.InvariantCultureIgnoreCase);
            _dirtyColumns = new List<SubSonic.Schema.IColumn>();
            if (TestMode)
            {
                SetTestRepo();
                // Because the repository is shared, a test-mode instance reads and writes the same
                // items as every other test-mode instance.
                _repo = _testRepo;
            }
            else
            {
                _repo = new SubSonic.Repository.SubSonicRepository<CalroVio.Data.FlightLog>(_db);
            }
            // tbl must be set before any property setter runs, because the setters look up their
            // column in tbl.Columns.
            tbl = _repo.GetTable();
            // A newly built instance counts as new, so Save on it goes to Add until a load or an
            // insert clears the flag.
            SetIsNew(true);
        }

        public FlightLog()
        {
            _db = new CalroVio.Data.calrovioDB();
            Init();
        }
        public System.Collections.Generic.IList<SubSonic.Schema.IColumn> Columns
        {
            get
            {
                return tbl.Columns;
            }
        }
        public FlightLog(System.Linq.Expressions.Expression<System.Func<FlightLog, bool>> expression)
            : this()
        {
            // The boolean returned by the repository's Load becomes the loaded flag, which in turn
            // switches on dirty tracking in the setters.
            SetIsLoaded(_repo.Load(this, expression));
        }

        #endregion

        #region Schema Accessor
        internal static SubSonic.Repository.IRepository<CalroVio.Data.FlightLog> GetRepo(string connectionString, string providerName)
        {
            CalroVio.Data.calrovioDB _db;
            // A null or empty connection string selects the default context, and providerName is
            // then ignored.
            if (String.IsNullOrEmpty(connectionString))
            {
                _db = new CalroVio.Data.calrovioDB();
            }
            else
            {
                _db = new CalroVio.Data.calrovioDB(connectionString, providerName);
            }
            // Test mode here comes from the context's own TestMode property, not from the string
            // comparison used in Init.
            if (_db.TestMode)
            {
                SetTestRepo();
                return _testRepo;
            }
            return new SubSonic.Repository.SubSonicRepository<CalroVio.Data.FlightLog>(_db);
        }
        internal static SubSonic.Repository.IRepository<CalroVio.Data.FlightLog> GetRepo()
        {
            // Passing empty strings routes every parameterless helper to the default context.
            return GetRepo("", "");
        }

        public static FlightLog SingleOrDefault(System.Linq.Expressions.Expression<System.Func<FlightLog, bool>> expression)
        {
            var repo = GetRepo();
            var results = repo.Find(expression);
            FlightLog single = null;
            // When several rows match, for example three, the first in repository order is
            // returned and marked loaded and not new, so its later changes are tracked.
            if (results.Count() > 0)
            {
                single = results.ToList()[0];
                single.SetIsLoaded(true);
                single.SetIsNew(false);
            }
            return single;
        }
        public static FlightLog SingleOrDefault(System.Linq.Expressions.Expression<System.Func<FlightLog, bool>> expression, string connectionString, string providerName)
        {
            var repo = GetRepo(connectionString, providerName);
            var results = repo.Find(expression);
            FlightLog single = null;
            // Unlike the overload above, this one returns the first match without changing its
            // loaded or new flags.
            if (results.Count() > 0)
            {
                single = results.ToList()[0];
            }
            return single;
        }

        public static bool Exists(System.Linq.Expressions.Expression<System.Func<FlightLog, bool>> expression, string connectionString, string providerName)
        {
            // Runs Any over the queryable from All, so the predicate is applied to the whole table
            // through the chosen repository.
            return All(connectionString, providerName).Any(expression);
        }
        public static bool Exists(System.Linq.Expressions.Expression<System.Func<FlightLog, bool>> expression)
        {
            return All().Any(expression);
        }

        public static System.Collections.Generic.IList<CalroVio.Data.FlightLog> Find(System.Linq.Expressions.Expression<System.Func<FlightLog, bool>> expression)
        {
            var repo = GetRepo();
            return repo.Find(expression).ToList();
        }
        public static System.Collections.Generic.IList<CalroVio.Data.FlightLog> Find(System.Linq.Expressions.Expression<System.Func<FlightLog, bool>> expression, string connectionString, string providerName)
        {
            var repo = GetRepo(connectionString, providerName);
            return repo.Find(expression).ToList();
        }

        public static IQueryable<CalroVio.Data.FlightLog> All(string connectionString, string providerName)
        {
            return GetRepo(connectionString, providerName).GetAll();
        }
        public static IQueryable<CalroVio.Data.FlightLog> All()
        {
            return GetRepo().GetAll();
        }

        /// <summary>
        /// sortBy, pageIndex and pageSize are passed to the repository unchanged; it builds the
        /// PagedList.
        /// </summary>
        public static SubSonic.Schema.PagedList<CalroVio.Data.FlightLog> GetPaged(string sortBy, int pageIndex, int pageSize, string connectionString, string providerName)
        {
            return GetRepo(connectionString, providerName).GetPaged(sortBy, pageIndex, pageSize);
        }
        public static SubSonic.Schema.PagedList<CalroVio.Data.FlightLog> GetPaged(string sortBy, int pageIndex, int pageSize)
        {
            return GetRepo().GetPaged(sortBy, pageIndex, pageSize);
        }

        public static SubSonic.Schema.PagedList<CalroVio.Data.FlightLog> GetPaged(int pageIndex, int pageSize, string connectionString, string providerName)
        {
            return GetRepo(connectionString, providerName).GetPaged(pageIndex, pageSize);
        }
        public static SubSonic.Schema.PagedList<CalroVio.Data.FlightLog> GetPaged(int pageIndex, int pageSize)
        {
            return GetRepo().GetPaged(pageIndex, pageSize);
        }

        #endregion

        #region Housekeeping methods
        /// <summary>
        /// This name must match the key property exactly, because SetKeyValue finds the property by
        /// reflection using it.
        /// </summary>
        public string KeyName()
        {
            return "FlightLogId";
        }
        public object KeyValue()
        {
            return this.FlightLogId;
        }

        public void SetKeyValue(object value)
        {
            if (value != null && value != DBNull.Value)
            {
                // Converts whatever type the insert returned, such as an int or decimal, to long;
                // null or DBNull leaves the key as it was.
                object convertedValue=value.ChangeTypeTo<long>();
                // Assigns through the property setter, so on a loaded record the key column is
                // also recorded as dirty.
                GetType().GetProperty(KeyName()).SetValue(this, convertedValue, null);
            }
        }
        public override string ToString()
        {
            // Shows the descriptor column, FlightId, rather than the key.
            return this.FlightId.ToString();
        }

        public override bool Equals(object obj)
        {
            // Two FlightLogs are equal when their boxed keys are equal, so records with
            // FlightLogId 5 match whatever their FlightId or Data; other objects fall back to
            // reference equality.
            if (obj.GetType() == typeof(CalroVio.Data.FlightLog))
            {
                CalroVio.Data.FlightLog item = (CalroVio.Data.FlightLog)obj;
                return object.Equals(item.KeyValue(), this.KeyValue());
            }
            return base.Equals(obj);
        }

        #endregion
        #region Columns Struct
        public string DescriptorValue()

        {
            return this.FlightId.ToString();
        }

        public string DescriptorColumn()
        {
            return "FlightId";
        }
        public static string GetKeyColumn()
        {
            return "FlightLogId";
        }
        public static string GetDescriptorColumn()
        {
            return "FlightId";
        }
        #endregion
        #region Props

        long _FlightLogId;
        public long FlightLogId
        {
            get
            {
                return _FlightLogId;
            }
            set
            {
                 // The column is recorded only when the value actually changes, only once per
                 // name, and only when the record is loaded, so changes made before a load are
                 // never marked dirty.
                 if (_FlightLogId != value) {
                _FlightLogId = value;
                SubSonic.Schema.IColumn col=
                    tbl.Columns.SingleOrDefault(x => x.Name == "FlightLogId");
                if (col!=null && ! _dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
                _dirtyColumns.Add(col);
                }
            }
        }

        long _FlightId;
        public long FlightId
        {
            get
            {
                return _FlightId;
            }
            set
            {
                 if (_FlightId != value) {
                _FlightId = value;
                SubSonic.Schema.IColumn col=
                    tbl.Columns.SingleOrDefault(x => x.Name == "FlightId");
                if (col!=null && ! _dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
                _dirtyColumns.Add(col);
                }
            }
        }

        byte[] _Data;
        public byte[] Data
        {
            get
            {
                return _Data;
            }
            set
            {
                 // Arrays are compared by reference: assigning a new array with the same bytes
                 // counts as a change, while editing the current array in place does not.
                 if (_Data != value) {
                _Data = value;
                SubSonic.Schema.IColumn col=
                    tbl.Columns.SingleOrDefault(x => x.Name == "Data");
                if (col!=null && ! _dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
                _dirtyColumns.Add(col);
                }
            }
        }
        #endregion

        #region Get/Update/Insert/Delete Commands
        public DbCommand GetUpdateCommand()
        {
            // In test mode no SQL is generated; an empty command from the provider is returned.
            if (TestMode)
            {
                return _db.DataProvider.CreateCommand();
            }
            return this.ToUpdateQuery(_db.Provider).GetCommand().ToDbCommand();
        }
        public DbCommand GetInsertCommand()
        {
            if (TestMode)
            {
                return _db.DataProvider.CreateCommand();
            }
            return this.ToInsertQuery(_db.Provider).GetCommand().ToDbCommand();
        }
        public DbCommand GetDeleteCommand()
        {
            if (TestMode)
            {
                return _db.DataProvider.CreateCommand();
            }
            return this.ToDeleteQuery(_db.Provider).GetCommand().ToDbCommand();
        }
        #endregion

        #region Saving/Loading

        /// <summary>
        /// Updates any loaded properties of a FlightLog
        /// </summary>
        public void Update()
        {
            Update(_db.DataProvider);
        }
        /// <summary>
        /// Updates any loaded properties of a FlightLog
        /// </summary>
        public void Update(SubSonic.DataProviders.IDataProvider provider)
        {
            // With nothing dirty this does nothing; after the repository update the list is
            // cleared, so a second Update with no new changes writes nothing.
            if (_dirtyColumns.Count > 0)
            {
                _repo.Update(this, provider);
                _dirtyColumns.Clear();
            }
        }
        /// <summary>
        /// Inserts a record, can be used with the Object Data Source
        /// </summary>
        public void Add()
        {
            Add(_db.DataProvider);
        }
        /// <summary>
        /// Inserts a record using a specific provider, can be used with the Object Data Source
        /// </summary>
        public void Add(SubSonic.DataProviders.IDataProvider provider)
        {
            var keyValue = this.KeyValue();
            if (keyValue == null)
            {
                object newKey = _repo.Add(this, provider);
                this.SetKeyValue(newKey);
            }
            else
            {
                _repo.Add(this, provider);
            }
            // Once inserted the instance is no longer new, so later Save calls go to Update.
            SetIsNew(false);
        }
        /// <summary>
        /// Automagically determines what to do with a FlightLog
        /// </summary>
        public void Save()
        {
            Save(_db.DataProvider);
        }
        /// <summary>
        /// Automagically determines what to do with a FlightLog
        /// </summary>
        public void Save(SubSonic.DataProviders.IDataProvider provider)
        {
            // The new flag alone picks the path; the loaded flag is not consulted here.
            if (_isNew)
            {
                Add(provider);
            }
            else
            {
                Update(provider);
            }
        }
        /// <summary>
        /// Deletes this FlightLog by its key.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public void Delete(SubSonic.DataProviders.IDataProvider provider)
        {
            // Deletes the row whose key equals the current FlightLogId through this instance's
            // repository.
            _repo.Delete(this.KeyValue());
        }
        /// <summary>
        /// Deletes this FlightLog by its key.
        /// </summary>
        public void Delete()
        {
            Delete(_db.DataProvider);
        }
        /// <summary>
        /// Deletes one or more FlightLog items that match a lambda expression.
        /// </summary>
        public static void Delete(System.Linq.Expressions.Expression<System.Func<FlightLog, bool>> expression)
        {
            var repo = GetRepo();
            // Uses the default repository, which in test mode is the shared test repository.
            repo.DeleteMany(expression);
        }
        /// <summary>
        /// Loads a record from an IDataReader
        /// </summary>
        public void Load(IDataReader rdr)
        {
            Load(rdr, true);
        }
        /// <summary>
        /// Loads a record from an IDataReader
        /// </summary>
        public void Load(IDataReader rdr, bool closeReader)
        {
            // Only the first row is read; when the reader is empty the record is marked not loaded
            // and its new flag is left unchanged.
            if (rdr.Read())
            {
                try
                {
                    rdr.Load(this);
                    SetIsNew(false);
                    SetIsLoaded(true);
                }
                catch
                {
                    SetIsLoaded(false);
                    throw;
                }
            }
            else
                SetIsLoaded(false);
            // The one-argument Load passes true, so by default the reader is disposed once the row
            // has been read.
            if (closeReader)
                rdr.Dispose();
        }
        #endregion
    }
}
