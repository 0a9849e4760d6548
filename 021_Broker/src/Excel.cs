/*
 * Exports chosen documents to an Excel workbook and loads the document list from SQL Server into
 * DocData objects with one query. The public Save loads the document list through GTDDataShow,
 * sets up the catalog columns on a new GridControl, and keeps only the documents whose IDs were
 * passed in. The private Save then uses each grid column's Header, Width and FieldName for the
 * header row and the data cells, and SetValue converts each value by its type. GTDDocDataLoader
 * finds column positions by name once for each result set and maps every row through Map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using BrokerDataClasses;
using Sector.Core;
using ClosedXML.Excel;
using DevExpress.Xpf.Grid;

namespace Broker
{
	/// <summary>
	/// Выгрузка таблицы реестра ДТ в формат Excel.
	/// </summary>
	public static class DocCatalogExcelExport
	{
		/// <summary>
		/// Number format given to date cells in SetValue.
		/// </summary>
		private const string DateFormat = "dd.MM.yyyy";

		/// <summary>
		/// Duplicate IDs collapse in the HashSet. Rows come out in DocList order, not in the order
		/// of documentIds.
		/// </summary>
		public static void Save(string file, IEnumerable<Guid> documentIds)
		{
			var ids = new HashSet<Guid>(documentIds);
			var gtdDataShow = new GTDDataShow(null);
			// This runs before DocList is read below, so the ID filter works on the list it fills.
			gtdDataShow.FillDocDataList();
			var grid = new GridControl();
			gtdDataShow.SetupDocumentsCatalogGridColumns(grid);
			Save(file,
				grid.Columns.ToList(),
				gtdDataShow.DocList.Where(d => ids.Contains(d.ID)).ToList());
		}

		/// <summary>
		/// Row 1 holds the headers and document r goes to row r + 2. ClosedXML rows and columns
		/// start at 1, which is why c + 1 is used.
		/// </summary>
		private static void Save(string file, IList<GridColumn> columns, IList<DocData> documents)
		{
			using (var wb = new XLWorkbook())
			{
				var ws = wb.Worksheets.Add("Список ДТ");
				// header
				for (int c = 0; c < columns.Count; c++)
				{
					var cell = ws.Cell(1, c + 1);
					cell.SetValue(Convert.ToString(columns[c].Header));
					cell.Style.Font.Bold = true;
					cell.Style.Alignment.WrapText = true;
					cell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
					// respect a numeric width when set
					if (!double.IsNaN(columns[c].Width) && columns[c].Width > 0)
					{
						// For example, a 140 px column becomes width 20. A NaN or zero width keeps
						// the default column width.
						ws.Column(c + 1).Width = columns[c].Width / 7d; // px -> chars heuristic
					}
				}

				for (int r = 0; r < documents.Count; r++)
				{
					var d = documents[r];
					// Cells are filled by looking up each column's FieldName among the document's
					// properties. A name with no matching property gives null through ?., and the
					// cell stays empty.
					var props = TypeDescriptor.GetProperties(d);
					for (int c = 0; c < columns.Count; c++)
					{
						SetValue(ws.Cell(r + 2, c + 1), props[columns[c].FieldName]?.GetValue(d));
					}
				}

				// The range covers the header plus every data row. With zero documents it is only
				// the header row, and the filter and borders still apply to it.
				var dataRange = ws.Range(1, 1, documents.Count + 1, columns.Count);
				dataRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
				dataRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
				dataRange.SetAutoFilter();
				// Freezing row 1 keeps the headers in view while scrolling.
				ws.SheetView.FreezeRows(1);
				wb.SaveAs(file);
			}
		}

		/// <summary>
		/// A null value leaves the cell empty. A true bool becomes "Да" and a false one becomes an
		/// empty string. Decimals and ints stay numeric, so Excel can sort and sum them. Any other
		/// value is written as trimmed text.
		/// </summary>
		private static void SetValue(IXLCell cell, object value)
		{
			if (value == null)
			{
				return;
			}
			switch (value)
			{
				case bool b:
					cell.SetValue(b ? "Да" : "");
					break;
				case DateTime dt:
					// DateTime.MinValue is treated as "no date" and leaves the cell blank, not
					// showing 01.01.0001.
					if (dt != DateTime.MinValue)
					{
						cell.SetValue(dt);
						cell.Style.NumberFormat.Format = DateFormat;
					}
					break;
				case decimal dec:
					cell.SetValue(dec);
					break;
				case int i:
					cell.SetValue(i);
					break;
				default:
					// Text is trimmed, so " ABC " is written as "ABC".
					cell.SetValue(Convert.ToString(value).Trim());
					break;
			}
		}
	}

	/// <summary>
	/// Загрузка списка ДТ из БД одним запросом.
	/// </summary>
	public static class GTDDocDataLoader
	{
		/// <summary>
		/// Columns are read by name through Ordinals, so their order in the select list does not
		/// matter. This query does not select IsUserRemote, so its ordinal is -1 and Map skips it.
		/// </summary>
		private const string Sql = @"select gtd.ID,gtd.NumID,VTO_sign,gtd.Comment,gtd.CreateDate,gtd.ReportDate,gtd.Direction,gtd.[Proc],
gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.KDTReport, gtd.GTDDate,gtd.KeyNum,gtd.Num,gtd.DopInfo,
gtd.UserID,gtd.DTuslovnijvipusk,u.Name as [User], gtd.[Status], gtd.[GoodDescription],
gtd.[TotalCustomsCost], gtd.[TotalWeightNetto], gtd.[TotalWeightBrutto], gtd.g37,  g7_str, G9_STR , DT_Anylirovana, IIN, gtd.[ContainersDescription],
                    DTSExists, KDTExists, PGCExists, gtd.Resolution
                from gtd left join users u on u.id=gtd.UserID
                where gtd.DocTypeID = 2 and IsDeleted = 0 and gtd.IsCloudOnly = 0
                order by NumID Desc";

		/// <summary>
		/// ExecuteReader needs the caller's connection to be open. The command is disposed here,
		/// but the connection is not.
		/// </summary>
		public static List<DocData> LoadAll(SqlConnection connection)
		{
			using (var cmd = new SqlCommand(Sql, connection))
			{
				return Load(cmd);
			}
		}

		/// <summary>
		/// Accepts any command whose result has the columns Map reads. postProcess runs for each
		/// row after mapping, while the reader is still on that row, so it can read extra columns
		/// into the same DocData. 4096 is only the starting capacity.
		/// </summary>
		public static List<DocData> Load(SqlCommand cmd, Action<SqlDataReader, DocData> postProcess = null)
		{
			var data = new List<DocData>(4096);
			using (var r = cmd.ExecuteReader())
			{
				// Ordinals are looked up once, before the first Read, not once per row.
				var o = new Ordinals(r);
				while (r.Read())
				{
					var d = Map(r, o);
					postProcess?.Invoke(r, d);
					data.Add(d);
				}
			}
			return data;
		}

		private static DocData Map(SqlDataReader r, Ordinals o)
		{
			var d = new DocData();
			var dtsExists = r.GetBoolean(o.DTSExists);
			var kdtExists = r.GetBoolean(o.KDTExists);
			var pgcExists = r.GetBoolean(o.PGCExists);
			// Reserve5 is built as a comma-joined list in a fixed order. For example, KDTExists
			// and PGCExists both true gives "КДТ, Расчет обеспечения".
			if (kdtExists) d.Reserve5 = "КДТ";
			if (dtsExists) d.Reserve5 = string.IsNullOrEmpty(d.Reserve5) ? "ДТС" : d.Reserve5 + ", ДТС";
			if (pgcExists) d.Reserve5 = string.IsNullOrEmpty(d.Reserve5) ? "Расчет обеспечения" : d.Reserve5 + ", Расчет обеспечения";

			if (!r.IsDBNull(o.Comment)) d.Comment = r.GetString(o.Comment);

			if (!r.IsDBNull(o.CreateDate)) d.CreateDate = r.GetDateTime(o.CreateDate);
			// .Date drops the time, so 14:30 on a day becomes midnight of that day.
			if (!r.IsDBNull(o.ReportDate)) d.ReportDate = r.GetDateTime(o.ReportDate).Date;
			// Only the value 1 gives true. Both 0 and 2 give false.
			if (!r.IsDBNull(o.KDTReport)) d.KDTReport = r.GetInt32(o.KDTReport) == 1;

			if (!r.IsDBNull(o.NumID)) d.NumID = r.GetString(o.NumID);
			if (!r.IsDBNull(o.Direction)) d.Direction = r.GetString(o.Direction);
			if (!r.IsDBNull(o.Proc)) d.Proc = r.GetString(o.Proc);
			if (!r.IsDBNull(o.forwarder)) d.forwarder = r.GetString(o.forwarder);
			if (!r.IsDBNull(o.consignee)) d.consignee = r.GetString(o.consignee);
			// Convert.ToInt32 on GetValue accepts whatever numeric SQL type the column returns.
			if (!r.IsDBNull(o.CountGoody)) d.CountGoody = Convert.ToInt32(r.GetValue(o.CountGoody));
			if (!r.IsDBNull(o.GTDDate)) d.GTDDate = r.GetDateTime(o.GTDDate);
			if (!r.IsDBNull(o.KeyNum)) d.KeyNum = r.GetString(o.KeyNum);
			if (!r.IsDBNull(o.Num)) d.Num = r.GetString(o.Num);
			if (!r.IsDBNull(o.User)) d.User = r.GetString(o.User);
			if (!r.IsDBNull(o.DopInfo)) d.DopInfo = r.GetString(o.DopInfo);
			if (!r.IsDBNull(o.UserID)) d.UserID = r.GetGuid(o.UserID);
			// IsUserRemote is read only when the result has that column, since a missing column
			// has ordinal -1.
			if (o.IsUserRemote >= 0 && !r.IsDBNull(o.IsUserRemote)) d.IsUserRemote = r.GetBoolean(o.IsUserRemote);
			if (!r.IsDBNull(o.GoodDescription)) d.GoodDescription = r.GetString(o.GoodDescription);
			if (!r.IsDBNull(o.TotalCustomsCost)) d.TotalCustomsCost = r.GetDecimal(o.TotalCustomsCost).Normalize();
			if (!r.IsDBNull(o.TotalWeightNetto)) d.TotalWeightNetto = r.GetDecimal(o.TotalWeightNetto).Normalize();
			if (!r.IsDBNull(o.TotalWeightBrutto)) d.TotalWeightBrutto = r.GetDecimal(o.TotalWeightBrutto).Normalize();
			if (!r.IsDBNull(o.Status)) d.Status = r.GetInt32(o.Status);
			if (!r.IsDBNull(o.DTuslovnijvipusk)) d.UslVipusk = r.GetInt32(o.DTuslovnijvipusk) == 1;

			if (!r.IsDBNull(o.VTO_sign)) d.IsVTO = r.GetBoolean(o.VTO_sign);

			d.ID = r.GetGuid(o.ID);
			if (!r.IsDBNull(o.g37)) d.g37 = r.GetString(o.g37);
			// Line breaks become spaces so the text stays on one line. "a\r\nb" becomes "a  b",
			// with two spaces.
			if (!r.IsDBNull(o.G9_STR)) d.G9_STR = r.GetString(o.G9_STR)?.Replace("\n", " ")?.Replace("\r", " ") ?? "";
			if (!r.IsDBNull(o.G7_STR)) d.G7_STR = r.GetString(o.G7_STR);

			if (!r.IsDBNull(o.IIN)) d.IIN = r.GetString(o.IIN);
			if (!r.IsDBNull(o.DT_Anylirovana)) d.DT_Anylirovana = r.GetBoolean(o.DT_Anylirovana);

			if (!r.IsDBNull(o.ContainersDescription)) d.ContainersDescription = r.GetString(o.ContainersDescription);
			if (!r.IsDBNull(o.Resolution)) d.Resolution = (DtResolution)r.GetInt32(o.Resolution);

			return d;
		}

		/// <summary>Field ordinals resolved once by name (case-insensitive), independent of select-list position.</summary>
		private sealed class Ordinals
		{
			/// <summary>
			/// Each field holds the reader's column index for the matching name, or -1 when the
			/// result has no such column.
			/// </summary>
			public readonly int ID, NumID, VTO_sign, Comment, CreateDate, ReportDate, Direction, Proc,
				forwarder, consignee, CountGoody, KDTReport, GTDDate, KeyNum, Num, DopInfo, UserID,
				DTuslovnijvipusk, User, Status, GoodDescription, TotalCustomsCost, TotalWeightNetto,
				TotalWeightBrutto, g37, G7_STR, G9_STR, DT_Anylirovana, IIN, ContainersDescription,
				DTSExists, KDTExists, PGCExists, Resolution, IsUserRemote;

			public Ordinals(SqlDataReader r)
			{
				// The lookup ignores case, so "g7_str" finds the column however it is spelled. If
				// a name appears twice, the first index is kept.
				var map = new Dictionary<string, int>(r.FieldCount, StringComparer.OrdinalIgnoreCase);
				for (int i = 0; i < r.FieldCount; i++)
				{
					var n = r.GetName(i);
					if (!map.ContainsKey(n)) map[n] = i;
				}

				ID = Ord(map, "ID");
				NumID = Ord(map, "NumID");
				VTO_sign = Ord(map, "VTO_sign");
				Comment = Ord(map, "Comment");
				CreateDate = Ord(map, "CreateDate");
				ReportDate = Ord(map, "ReportDate");
				Direction = Ord(map, "Direction");
				Proc = Ord(map, "Proc");
				forwarder = Ord(map, "forwarder");
				consignee = Ord(map, "consignee");
				CountGoody = Ord(map, "CountGoody");
				KDTReport = Ord(map, "KDTReport");
				GTDDate = Ord(map, "GTDDate");
				KeyNum = Ord(map, "KeyNum");
				Num = Ord(map, "Num");
				DopInfo = Ord(map, "DopInfo");
				UserID = Ord(map, "UserID");
				DTuslovnijvipusk = Ord(map, "DTuslovnijvipusk");
				User = Ord(map, "User");
				Status = Ord(map, "Status");
				GoodDescription = Ord(map, "GoodDescription");
				TotalCustomsCost = Ord(map, "TotalCustomsCost");
				TotalWeightNetto = Ord(map, "TotalWeightNetto");
				TotalWeightBrutto = Ord(map, "TotalWeightBrutto");
				g37 = Ord(map, "g37");
				G7_STR = Ord(map, "g7_str");
				G9_STR = Ord(map, "G9_STR");
				DT_Anylirovana = Ord(map, "DT_Anylirovana");
				IIN = Ord(map, "IIN");
				ContainersDescription = Ord(map, "ContainersDescription");
				DTSExists = Ord(map, "DTSExists");
				KDTExists = Ord(map, "KDTExists");
				PGCExists = Ord(map, "PGCExists");
				Resolution = Ord(map, "Resolution");
				IsUserRemote = Ord(map, "IsUserRemote");
			}

			/// <summary>
			/// Returns -1 when the name is missing, not throwing an exception.
			/// </summary>
			private static int Ord(Dictionary<string, int> map, string name) => map.TryGetValue(name, out var v) ? v : -1;
		}
	}
}
