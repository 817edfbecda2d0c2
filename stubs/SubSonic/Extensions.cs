// Part of the SubSonic stand-in (see Schema.cs): conversions and a record's queries.
using System;
using System.Data;
using SubSonic.DataProviders;
using SubSonic.Query;
using SubSonic.Schema;

namespace SubSonic.Extensions
{
	public static class Objects
	{
		/// <summary>
		/// The value converted to T; for a nullable T, to its underlying type.
		/// </summary>
		public static T ChangeTypeTo<T>(this object value)
		{
			return (T)ChangeTypeTo(value, typeof(T));
		}

		public static object ChangeTypeTo(this object value, Type type)
		{
			if (value == null || value == DBNull.Value)
			{
				return null;
			}
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			return target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target);
		}

		public static ISqlQuery ToInsertQuery<T>(this T item, IDataProvider provider) where T : IActiveRecord
		{
			return SqlQuery.Insert(item, provider);
		}

		public static ISqlQuery ToUpdateQuery<T>(this T item, IDataProvider provider) where T : IActiveRecord
		{
			return SqlQuery.Update(item, provider);
		}

		public static ISqlQuery ToDeleteQuery<T>(this T item, IDataProvider provider) where T : IActiveRecord
		{
			return SqlQuery.Delete(typeof(T).Name, item.KeyName(), item.KeyValue(), provider);
		}
	}

	public static class Database
	{
		/// <summary>
		/// Sets each property named like a column of the reader's current row.
		/// </summary>
		public static void Load<T>(this IDataReader rdr, T item)
		{
			for (int i = 0; i < rdr.FieldCount; i++)
			{
				var property = typeof(T).GetProperty(rdr.GetName(i));
				if (property != null && property.CanWrite)
				{
					property.SetValue(item, rdr.GetValue(i).ChangeTypeTo(property.PropertyType));
				}
			}
		}
	}
}
