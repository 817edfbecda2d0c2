// A small stand-in for the SubSonic data access library, which no registry here serves: only the
// types and members that the active records of CalroVio.Data call, over Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace SubSonic
{
	/// <summary>
	/// What a repository is built on: the database's provider.
	/// </summary>
	public interface IQuerySurface
	{
		DataProviders.IDataProvider Provider { get; }
	}
}

namespace SubSonic.DataProviders
{
	public interface IDataProvider
	{
		string ConnectionString { get; }
		string Name { get; }
		DbConnection CreateConnection();
		DbCommand CreateCommand();
	}

	/// <summary>
	/// A SQLite database by its connection string.
	/// </summary>
	public class DbDataProvider : IDataProvider
	{
		public DbDataProvider(string connectionString, string providerName)
		{
			ConnectionString = connectionString;
			Name = providerName;
		}

		public string ConnectionString { get; private set; }
		public string Name { get; private set; }

		public DbConnection CreateConnection()
		{
			var connection = new SqliteConnection(ConnectionString);
			connection.Open();
			return connection;
		}

		public DbCommand CreateCommand()
		{
			return new SqliteCommand();
		}
	}
}

namespace SubSonic.Schema
{
	/// <summary>
	/// A record that maps to the table named like its class, keyed by the column KeyName.
	/// </summary>
	public interface IActiveRecord
	{
		string KeyName();
		object KeyValue();
		void SetKeyValue(object value);
		List<IColumn> GetDirtyColumns();
		IList<IColumn> Columns { get; }
	}

	public interface IColumn
	{
		string Name { get; }
	}

	public interface ITable
	{
		string Name { get; }
		IList<IColumn> Columns { get; }
	}

	public class DatabaseColumn : IColumn
	{
		public string Name { get; set; }
	}

	public class DatabaseTable : ITable
	{
		public string Name { get; set; }
		public IList<IColumn> Columns { get; set; }
	}

	/// <summary>
	/// One page of records; PageIndex counts from 0.
	/// </summary>
	public class PagedList<T> : List<T>
	{
		public PagedList(IEnumerable<T> page, int pageIndex, int pageSize, int totalCount) : base(page)
		{
			PageIndex = pageIndex;
			PageSize = pageSize;
			TotalCount = totalCount;
		}

		public int PageIndex { get; private set; }
		public int PageSize { get; private set; }
		public int TotalCount { get; private set; }
	}
}
