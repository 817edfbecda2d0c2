// Part of the SubSonic stand-in (see Schema.cs): the repositories, over SQLite and in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using SubSonic.DataProviders;
using SubSonic.Extensions;
using SubSonic.Query;
using SubSonic.Schema;

namespace SubSonic.Repository
{
	public interface IRepository<T>
	{
		ITable GetTable();
		IQueryable<T> GetAll();
		IQueryable<T> Find(Expression<Func<T, bool>> expression);
		PagedList<T> GetPaged(int pageIndex, int pageSize);
		PagedList<T> GetPaged(string sortBy, int pageIndex, int pageSize);
		bool Load(T item, Expression<Func<T, bool>> expression);
		object Add(T item, IDataProvider provider);
		void Update(T item, IDataProvider provider);
		void Delete(object key);
		void DeleteMany(Expression<Func<T, bool>> expression);
	}

	/// <summary>
	/// Reads and writes the table named like T, mapping its columns to T's properties of the same
	/// name. Find and Load filter the table's rows by the expression.
	/// </summary>
	public class SubSonicRepository<T> : IRepository<T> where T : class, IActiveRecord, new()
	{
		private static readonly ConcurrentDictionary<string, ITable> tables = new ConcurrentDictionary<string, ITable>();
		private readonly IDataProvider provider;

		public SubSonicRepository(IQuerySurface db)
		{
			provider = db.Provider;
		}

		public ITable GetTable()
		{
			return tables.GetOrAdd(provider.ConnectionString + "|" + typeof(T).Name, key =>
			{
				var columns = new List<IColumn>();
				using (var connection = provider.CreateConnection())
				using (var command = connection.CreateCommand())
				{
					command.CommandText = "SELECT name FROM pragma_table_info(@table)";
					AddParameter(command, "@table", typeof(T).Name);
					using (var rdr = command.ExecuteReader())
					{
						while (rdr.Read())
						{
							columns.Add(new DatabaseColumn { Name = rdr.GetString(0) });
						}
					}
				}
				return new DatabaseTable { Name = typeof(T).Name, Columns = columns };
			});
		}

		public IQueryable<T> GetAll()
		{
			// Every row is read into a list on each call, and Find, Count and FirstOrDefault then
			// run in memory, unlike SubSonic, whose queries are translated to SQL.
			return Select("").AsQueryable();
		}

		public IQueryable<T> Find(Expression<Func<T, bool>> expression)
		{
			return GetAll().Where(expression);
		}

		public PagedList<T> GetPaged(int pageIndex, int pageSize)
		{
			return GetPaged(new T().KeyName(), pageIndex, pageSize);
		}

		/// <summary>
		/// sortBy must name a column of the table.
		/// </summary>
		public PagedList<T> GetPaged(string sortBy, int pageIndex, int pageSize)
		{
			if (!GetTable().Columns.Any(c => c.Name == sortBy))
			{
				throw new ArgumentException("No column " + sortBy + " in " + typeof(T).Name, "sortBy");
			}
			var page = Select(string.Format(" ORDER BY [{0}] LIMIT @size OFFSET @offset", sortBy), "@size", pageSize, "@offset", pageIndex * pageSize);
			return new PagedList<T>(page, pageIndex, pageSize, GetAll().Count());
		}

		public bool Load(T item, Expression<Func<T, bool>> expression)
		{
			return Records.CopyColumns(GetTable(), Find(expression).FirstOrDefault(), item);
		}

		/// <summary>
		/// Inserts the record and gives it the key the database numbered.
		/// </summary>
		public object Add(T item, IDataProvider provider)
		{
			object key = Execute(item.ToInsertQuery(provider), true);
			item.SetKeyValue(key);
			return key;
		}

		public void Update(T item, IDataProvider provider)
		{
			Execute(item.ToUpdateQuery(provider), false);
		}

		public void Delete(object key)
		{
			Execute(SqlQuery.Delete(typeof(T).Name, new T().KeyName(), key, provider), false);
		}

		public void DeleteMany(Expression<Func<T, bool>> expression)
		{
			foreach (T item in Find(expression).ToList())
			{
				Delete(item.KeyValue());
			}
		}

		private object Execute(ISqlQuery query, bool scalar)
		{
			using (var connection = provider.CreateConnection())
			using (DbCommand command = query.GetCommand().ToDbCommand())
			{
				command.Connection = connection;
				return scalar ? command.ExecuteScalar() : command.ExecuteNonQuery();
			}
		}

		private List<T> Select(string rest, params object[] parameters)
		{
			var items = new List<T>();
			using (var connection = provider.CreateConnection())
			using (var command = connection.CreateCommand())
			{
				command.CommandText = string.Format("SELECT * FROM [{0}]{1}", typeof(T).Name, rest);
				for (int i = 0; i < parameters.Length; i += 2)
				{
					AddParameter(command, (string)parameters[i], parameters[i + 1]);
				}
				using (var rdr = command.ExecuteReader())
				{
					while (rdr.Read())
					{
						T item = new T();
						rdr.Load(item);
						items.Add(item);
					}
				}
			}
			return items;
		}

		private static void AddParameter(DbCommand command, string name, object value)
		{
			DbParameter parameter = command.CreateParameter();
			parameter.ParameterName = name;
			parameter.Value = value;
			command.Parameters.Add(parameter);
		}
	}

	/// <summary>
	/// Keeps the records in memory, in _items; a record's key is numbered on Add while it is 0.
	/// </summary>
	public class TestRepository<T> : IRepository<T> where T : class, IActiveRecord
	{
		public List<T> _items = new List<T>();

		public TestRepository(IQuerySurface db)
		{
		}

		public ITable GetTable()
		{
			var columns = typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite).Select(p => (IColumn)new DatabaseColumn { Name = p.Name }).ToList();
			return new DatabaseTable { Name = typeof(T).Name, Columns = columns };
		}

		public IQueryable<T> GetAll()
		{
			return _items.AsQueryable();
		}

		public IQueryable<T> Find(Expression<Func<T, bool>> expression)
		{
			return _items.AsQueryable().Where(expression);
		}

		public PagedList<T> GetPaged(int pageIndex, int pageSize)
		{
			return new PagedList<T>(_items.Skip(pageIndex * pageSize).Take(pageSize), pageIndex, pageSize, _items.Count);
		}

		public PagedList<T> GetPaged(string sortBy, int pageIndex, int pageSize)
		{
			var property = typeof(T).GetProperty(sortBy);
			return new PagedList<T>(_items.OrderBy(x => property.GetValue(x)).Skip(pageIndex * pageSize).Take(pageSize), pageIndex, pageSize, _items.Count);
		}

		public bool Load(T item, Expression<Func<T, bool>> expression)
		{
			return Records.CopyColumns(GetTable(), Find(expression).FirstOrDefault(), item);
		}

		public object Add(T item, IDataProvider provider)
		{
			if (SqlQuery.IsUnset(item.KeyValue()))
			{
				item.SetKeyValue(_items.Count == 0 ? 1 : _items.Max(x => Convert.ToInt64(x.KeyValue())) + 1);
			}
			_items.Add(item);
			return item.KeyValue();
		}

		/// <summary>
		/// The record held under the same key is replaced by this one.
		/// </summary>
		public void Update(T item, IDataProvider provider)
		{
			int i = _items.FindIndex(x => Equals(x.KeyValue(), item.KeyValue()));
			if (i >= 0)
			{
				_items[i] = item;
			}
		}

		public void Delete(object key)
		{
			_items.RemoveAll(x => Equals(x.KeyValue(), key));
		}

		public void DeleteMany(Expression<Func<T, bool>> expression)
		{
			_items.RemoveAll(expression.Compile().Invoke);
		}
	}

	internal static class Records
	{
		/// <summary>
		/// Copies the table's columns of a found record into item; false when none was found.
		/// </summary>
		internal static bool CopyColumns<T>(ITable table, T found, T item) where T : class
		{
			if (found == null)
			{
				return false;
			}
			foreach (IColumn column in table.Columns)
			{
				var property = typeof(T).GetProperty(column.Name);
				property.SetValue(item, property.GetValue(found));
			}
			return true;
		}
	}
}
