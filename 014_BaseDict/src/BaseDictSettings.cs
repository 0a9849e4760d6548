/*
 * Process-wide settings: the owner window for dictionary dialogs and an optional data provider
 * that Load tries before SQL.
 */
using System.Data.SqlClient;
using System.Windows;
using Sector.Core;

namespace BaseDict
{
	public static class BaseDictSettings
	{
		public static Window Owner { get; set; }
		public static ILegacyDataProvider DataProvider { get; set; }
	}
}
