/*
 * Maps a .NET Type to its ColumnClrType code through a fixed table of eighteen types.
 */
using System;
using System.Collections.Generic;
using Cat.Sync.SDK.Enums;

namespace Cat.Sync.SDK.Helpers
{
	public static class TypeExtensions
	{
		/// <summary>
		/// Keys must match exactly, so Nullable&lt;int&gt;, derived types and any array other than
		/// byte[] are not found.
		/// </summary>
		private static readonly Dictionary<Type, ColumnClrType> _typeToClrType = new Dictionary<Type, ColumnClrType>
		{
			{ typeof(bool), ColumnClrType.Boolean },
			{ typeof(byte), ColumnClrType.Byte },
			{ typeof(short), ColumnClrType.Int16 },
			{ typeof(int), ColumnClrType.Int32 },
			{ typeof(long), ColumnClrType.Int64 },
			{ typeof(sbyte), ColumnClrType.SByte },
			{ typeof(TimeSpan), ColumnClrType.TimeSpan },
			{ typeof(ushort), ColumnClrType.UInt16 },
			{ typeof(uint), ColumnClrType.UInt32 },
			{ typeof(ulong), ColumnClrType.UInt64 },
			{ typeof(char), ColumnClrType.Char },
			{ typeof(DateTime), ColumnClrType.DateTime },
			{ typeof(Guid), ColumnClrType.Guid },
			{ typeof(string), ColumnClrType.String },
			{ typeof(decimal), ColumnClrType.Decimal },
			{ typeof(double), ColumnClrType.Double },
			{ typeof(float), ColumnClrType.Single },
			{ typeof(byte[]), ColumnClrType.ByteArray }
		};

		/// <summary>
		/// For example, typeof(long) gives Int64, value 4. typeof(object) throws
		/// InvalidOperationException naming the type, and a null type makes TryGetValue throw
		/// ArgumentNullException.
		/// </summary>
		public static ColumnClrType ToColumnClrType(this Type @this) => _typeToClrType.TryGetValue(@this, out var clrType)
			? clrType
			: throw new InvalidOperationException($"Не удалось привести {@this.Name} к {nameof(ColumnClrType)}");
	}
}
