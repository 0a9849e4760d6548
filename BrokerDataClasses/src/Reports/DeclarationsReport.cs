/*
 * Lists GTD documents of one document type for a period as a data table. DoSelect builds
 * parameterized SQL, fills the table with SqlDataAdapter and then sets column captions from a
 * fixed name-to-caption list. UsersCondition and AddUsers work as a pair over the same list: the
 * first writes the placeholders @u0, @u1... and the second binds values to them. DeclarantsReport
 * reuses both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// Отчёт-перечень документов таблицы GTD одного вида (DocTypeID) за период: дата отчёта ДТ (ReportDate, без неё - дата создания)
    /// в периоде, отбор по пользователям и по состоянию в базе (ReportDTSelection).
    /// </summary>
    public class DeclarationsReport : ReportInfo
    {
        /// <summary>
        /// Captions are matched to result columns by name; any name absent from the result is
        /// skipped.
        /// </summary>
        private static readonly (string Column, string Caption)[] Columns =
        {
            ("NumID", "Номер"),
            ("Num", "Рег. номер"),
            ("GTDDate", "Дата"),
            ("Direction", "Направление"),
            ("Proc", "Процедура"),
            ("forwarder", "Отправитель"),
            ("consignee", "Получатель"),
            ("CountGoody", "Кол-во товаров"),
            ("TotalCustomsCost", "Таможенная стоимость"),
            ("TotalWeightNetto", "Вес нетто"),
            ("TotalWeightBrutto", "Вес брутто"),
            ("Status", "Состояние"),
            ("User", "Пользователь"),
        };

        private readonly int fDocTypeId;

        public DeclarationsReport(ReportID id, int docTypeId, string name, string description)
        {
            ID = id;
            fDocTypeId = docTypeId;
            Name = name;
            Description = description;
        }

        protected override DataTable DoSelect(DateTime from, DateTime toExclusive, IList<Guid> users)
        {
            // Status codes become text in SQL through the @InRegistry and @InWork parameters, and
            // any other status shows as empty. Rows count when ReportDate, or CreateDate if that
            // is null, falls in [@From, @To); @Selection 0 keeps all statuses.
            string sql = @"select gtd.NumID, gtd.Num, gtd.GTDDate, gtd.Direction, gtd.[Proc], gtd.forwarder, gtd.consignee, gtd.CountGoody,
gtd.TotalCustomsCost, gtd.TotalWeightNetto, gtd.TotalWeightBrutto,
case gtd.[Status] when @InRegistry then N'В реестре' when @InWork then N'В работе' else N'' end as [Status], u.name as [User]
from GTD gtd left join users u on u.ID = gtd.UserID
where gtd.DocTypeID = @DocTypeID and gtd.IsDeleted = 0
and isnull(gtd.ReportDate, gtd.CreateDate) >= @From and isnull(gtd.ReportDate, gtd.CreateDate) < @To
and (@Selection = 0 or gtd.[Status] = @Selection)" + UsersCondition(users) + @"
order by gtd.NumID";
            var table = new DataTable(Name);
            using (var cmd = new SqlCommand(sql, MSSQLUtils.Connection))
            {
                cmd.Parameters.AddWithValue("@DocTypeID", fDocTypeId);
                cmd.Parameters.AddWithValue("@From", from);
                cmd.Parameters.AddWithValue("@To", toExclusive);
                cmd.Parameters.AddWithValue("@Selection", ReportDTSelection);
                // Enum values are cast so AddWithValue binds them as integers.
                cmd.Parameters.AddWithValue("@InWork", (int)DocStatusEnum.InWork);
                cmd.Parameters.AddWithValue("@InRegistry", (int)DocStatusEnum.InRegistry);
                AddUsers(cmd, users);
                using (var adapter = new SqlDataAdapter(cmd))
                {
                    adapter.Fill(table);
                }
            }
            foreach (var (column, caption) in Columns)
            {
                if (table.Columns.Contains(column))
                    table.Columns[column].Caption = caption;
            }
            return table;
        }

        /// <summary>
        /// Условие отбора по пользователям с параметрами @u0, @u1...; пустой список - без условия.
        /// </summary>
        internal static string UsersCondition(IList<Guid> users)
        {
            // An empty list adds no condition, so all users are included.
            if (users.Count == 0)
                return string.Empty;
            // Example: three users give " and gtd.UserID in (@u0, @u1, @u2)".
            return " and gtd.UserID in (" + string.Join(", ", users.Select((u, i) => "@u" + i)) + ")";
        }

        internal static void AddUsers(SqlCommand cmd, IList<Guid> users)
        {
            // Names use the same index as UsersCondition, so both calls need the same list in the
            // same order.
            for (int i = 0; i < users.Count; i++)
                cmd.Parameters.AddWithValue("@u" + i, users[i]);
        }
    }
}
