// Part of the SubSonic stand-in (see Schema.cs): the SQL of a record's insert, update and delete.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using SubSonic.DataProviders;
using SubSonic.Schema;

namespace SubSonic.Query
{
	/// <summary>
	/// SQL text with its named parameters, for a provider.
	/// </summary>
	public class QueryCommand
	{
		public QueryCommand(string sql, IDataProvider provider)
		{
			CommandSql = sql;
			Provider = provider;
			Parameters = new Dictionary<string, object>();
		}

		public string CommandSql { get; private set; }
		public IDataProvider Provider { get; private set; }
		public Dictionary<string, object> Parameters { get; private set; }

		/// <summary>
		/// The command with its parameters, not yet joined to a connection.
		/// </summary>
		public DbCommand ToDbCommand()
		{
			DbCommand command = Provider.CreateCommand();
			command.CommandText = CommandSql;
			foreach (var p in Parameters)
			{
				DbParameter parameter = command.CreateParameter();
				parameter.ParameterName = p.Key;
				parameter.Value = p.Value ?? DBNull.Value;
				command.Parameters.Add(parameter);
			}
			return command;
		}
	}

	public interface ISqlQuery
	{
		QueryCommand GetCommand();
	}

	public class SqlQuery : ISqlQuery
	{
		private readonly QueryCommand command;

		public SqlQuery(QueryCommand command)
		{
			this.command = command;
		}

		public QueryCommand GetCommand()
		{
			return command;
		}

		/// <summary>
		/// INSERT of the record's columns; the key is left to the database while it is 0. The new
		/// row's key is returned.
		/// </summary>
		public static SqlQuery Insert(IActiveRecord item, IDataProvider provider)
		{
			var columns = item.Columns.Select(c => c.Name).Where(c => c != item.KeyName() || !IsUnset(item.KeyValue())).ToList();
			var query = new QueryCommand(string.Format("INSERT INTO [{0}] ({1}) VALUES ({2}) RETURNING [{3}]", item.GetType().Name,
				string.Join(", ", columns.Select(c => "[" + c + "]")), string.Join(", ", columns.Select(c => "@" + c)), item.KeyName()), provider);
			AddValues(query, item, columns);
			return new SqlQuery(query);
		}

		/// <summary>
		/// UPDATE of the columns changed since the record was loaded.
		/// </summary>
		public static SqlQuery Update(IActiveRecord item, IDataProvider provider)
		{
			var columns = item.GetDirtyColumns().Select(c => c.Name).ToList();
			var query = new QueryCommand(string.Format("UPDATE [{0}] SET {1} WHERE [{2}] = @key", item.GetType().Name,
				string.Join(", ", columns.Select(c => "[" + c + "] = @" + c)), item.KeyName()), provider);
			AddValues(query, item, columns);
			query.Parameters["@key"] = item.KeyValue();
			return new SqlQuery(query);
		}

		public static SqlQuery Delete(string table, string keyName, object key, IDataProvider provider)
		{
			var query = new QueryCommand(string.Format("DELETE FROM [{0}] WHERE [{1}] = @key", table, keyName), provider);
			query.Parameters["@key"] = key;
			return new SqlQuery(query);
		}

		private static void AddValues(QueryCommand query, IActiveRecord item, IEnumerable<string> columns)
		{
			foreach (string column in columns)
			{
				query.Parameters["@" + column] = item.GetType().GetProperty(column).GetValue(item);
			}
		}

		internal static bool IsUnset(object key)
		{
			return key == null || Convert.ToInt64(key) == 0;
		}
	}
}
