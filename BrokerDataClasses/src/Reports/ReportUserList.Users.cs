using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.Reports
{
    public partial class ReportUserList : INotifyPropertyChanged
    {
        /// <summary>
        /// Пользователи базы (таблица users), все отмечены; без подключения к базе список пуст.
        /// </summary>
        public ReportUserList()
        {
            ListChanged += (s, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StringValue)));
            if (MSSQLUtils.Connection == null)
                return;
            using (var cmd = new SqlCommand("select ID, name from users order by name", MSSQLUtils.Connection))
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    Add(new ReportUser
                    {
                        ID = reader.GetGuid(0),
                        Name = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                        Checked = true
                    });
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Выбор для поля окна отчёта: «Все пользователи» или имена отмеченных через запятую.
        /// </summary>
        public string StringValue
        {
            get
            {
                if (this.All(u => u.Checked))
                    return "Все пользователи";
                return string.Join(", ", this.Where(u => u.Checked).Select(u => u.Name));
            }
        }

        /// <summary>
        /// ID отмеченных пользователей для отбора отчёта: 'id1','id2'; пустая строка (отмечены все) - без отбора по пользователям.
        /// </summary>
        public string GetUserString()
        {
            if (this.All(u => u.Checked))
                return string.Empty;
            return string.Join(",", this.Where(u => u.Checked).Select(u => "'" + u.ID + "'"));
        }

        /// <summary>
        /// Заменяет список копиями пользователей source (с их отметками).
        /// </summary>
        public void Assign(ReportUserList source)
        {
            RaiseListChangedEvents = false;
            try
            {
                Clear();
                foreach (ReportUser u in source)
                    Add(new ReportUser { ID = u.ID, Name = u.Name, Checked = u.Checked });
            }
            finally
            {
                RaiseListChangedEvents = true;
            }
            ResetBindings();
        }
    }
}
