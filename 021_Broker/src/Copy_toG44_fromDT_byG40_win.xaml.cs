/*
 * Copies group 44 document entries into the goods of the open declaration from the earlier
 * declarations that its group 40 rows point to. The window gathers the group 40 rows of every good
 * and groups them by a key made from customs code, date and number. For each key it reads that
 * declaration's XML from the GTD table and finds the referenced good by number. It parses that
 * good into a temporary GTDGoody and appends copies of its group 44 documents, filtered by the
 * codes in the model, to each target good. The model holds the filter, overwrite flag, log text,
 * progress and status that the window binds to, and DoProgressBar updates them as the loop runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BrokerDataClasses;
using Sector.Core;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;


namespace Broker
{

    /// <summary>
    /// Логика взаимодействия для Copy_toG44_fromDT_byG40_win.xaml
    /// </summary>
    public partial class Copy_toG44_fromDT_byG40_win : Window
    {
        /// <summary>
        /// Bound as DataContext in the constructor, so every Log, Progress and Status change
        /// reaches the window through PropertyChanged.
        /// </summary>
        private Copy_toG44_fromDT_byG40_win_Model Model = new Copy_toG44_fromDT_byG40_win_Model();
        readonly BrokerDataClasses.GTD _gtd;
        public Copy_toG44_fromDT_byG40_win(BrokerDataClasses.GTD gtd)
        {
            _gtd = gtd;
            InitializeComponent();
            base.DataContext = Model;
            Model.IsWorking = false;

        }

        private void StartImport_click(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.LogClear();
                Model.IsWorking = true;
                double percStart = 0;
                DoProgressBar("старт обработки ...", percStart);

                // Keeps rows whose GoodNumber is filled or that report IsEmpty(), pairs each with
                // its owning good's number and groups them by dtnum, built as code/ddMMyy/number,
                // for example "10005000/010321/0001234".
                List<IGrouping<string, G40RowByPrecedingDt<int, string, DocG40>>> list3 = (
                        from s in _gtd.Goodys.SelectMany(d => d.g40.List.Where(v => !string.IsNullOrEmpty(v.GoodNumber ) || v.IsEmpty()), (s, code) => new { num = s.GoodyNum, code = code })
                        select new G40RowByPrecedingDt<int, string, DocG40>(s.num, $"{s.code.CodeCustom}/{s.code.DocDate:ddMMyy}/{s.code.DocNumber}", s.code) into sl
                        group sl by sl.dtnum).ToList();
                // With no non-empty group the run logs that group 40 holds no suitable data and
                // returns, so the divisor below is at least one.
                List<IGrouping<string, G40RowByPrecedingDt<int, string, DocG40>>> lgrps = (from s in list3 where s.Any() select s).ToList();
                if (lgrps.Count == 0)
                {
                    if (lgrps.All(s => !s.Any()))
                    {
                        DoProgressBar("завершение обработки ...", 100.0);
                        Model.IsWorking = false;
                        Model.Log("Подходящие данные в гр 40 отсутствуют");
                        return;
                    }
                }

                // Each collected row is worth an equal share of 100 percent, for example 4 rows
                // give 25 per row.
                double percStep = 100.0/lgrps.Sum(s => s.Count());

                foreach (var sl in lgrps)
                {
                    // Rows with an empty key name no declaration; their share is added to the
                    // progress and they are skipped.
                    if (string.IsNullOrEmpty(sl.Key))
                    {
                        percStart += sl.Count()*percStep;
                        continue;

                    }
            
                    Model.Log("\u0008обработка предшествующей ДТ " + sl.Key + "\u0008");
                    DoProgressBar("обработка предшествующей ДТ " + sl.Key, percStart);
                
                    TextReader tr = null;

                    // The key is passed as a parameter and matched against NUM; the 600 second
                    // timeout covers large XmlProperties values.
                    var cmd = new System.Data.SqlClient.SqlCommand("select [XmlProperties] from GTD where NUM = @num", BrokerDataClasses.AppData.Connection);
                    cmd.Parameters.AddWithValue("@num", sl.Key);
                    cmd.CommandTimeout = 600;
                    using (var dr = cmd.ExecuteReader())
                    {
                        if (!dr.HasRows)
                        {
                            percStart += sl.Count() * percStep;
                            Model.Log("\tДТ " + sl.Key + "\u0008  не найдена в каталоге деклараций");
                            DoProgressBar("обработка предшествующей ДТ " + sl.Key, percStart);
                            continue;
                        }

                        // Only the first returned row is used; later rows with the same NUM are
                        // ignored.
                        while (dr.Read())
                        { 
                            // The stored value is wrapped in a Root element so that several
                            // top-level elements still parse as one document.
                            tr = new StringReader("<Root>" + (string)dr["XmlProperties"] + "</Root>");
                            break;
                        }
                    }

                    if (tr == null)
                    {
                        percStart += sl.Count() * percStep;
                        Model.Log("\tДТ " + sl.Key + "\u0008  - невозможно прочитать из Базы данных");
                        DoProgressBar("обработка предшествующей ДТ " + sl.Key, percStart);
                        continue;
                    }

                    var xe = XDocument.Load(tr).Root;
                    
                    var goodys = xe.Element("Goodys");

                    if (goodys == null)
                    {
                        percStart += sl.Count() * percStep;
                        Model.Log("\tДТ " + sl.Key + "\u0008  - отсутствую товары");
                        DoProgressBar("обработка предшествующей ДТ " + sl.Key, percStart);
                        continue;
                    }
                    
                    // Rows of this declaration are regrouped by the referenced good number in
                    // ascending order, so each earlier good is looked up and parsed once.
                    foreach (IGrouping<string, G40RowByPrecedingDt<int, string, DocG40>> key in from l in sl
                        group l by l.g40.GoodNumber
                        into s
                        orderby s.Key
                        select s)
                    {
                        DoProgressBar("обработка ДТ " + sl.Key + " товар " + key.Key, percStart);
                        // Finds the Item whose GoodyNum child text equals the good number; a
                        // missing item is logged and the run moves to the next number.
                        var xesl = goodys.XPathSelectElement($"./Item[ GoodyNum= '{key.Key}' ]");
                        if (xesl == null)
                        {
                            percStart += sl.Count() * percStep;
                            Model.Log("\tв предшествующей  ДТ " + sl.Key + "\u0008  - не найден товар № " + key.Key);
                            DoProgressBar("обработка предшествующей ДТ " + sl.Key, percStart);
                            continue;
                        }

                        // The element is written to a temp file and reloaded as an XmlDocument;
                        // XElement.Save writes an XML declaration first, so ChildNodes[1] is the
                        // Item element whose children go to Desialize.
                        var fn = Path.GetTempFileName();
                        var gg = new GTDGoody(null);
                        using (var fs = new FileStream(fn, FileMode.Create, FileAccess.ReadWrite))
                        {
                            xesl.Save(fs);
                            fs.Position = 0;
                            var xd = new XmlDocument();
                            xd.Load(fs);
                            gg.Desialize(xd.ChildNodes[1].ChildNodes);
                            fs.Close();
                        }

                        // A null code list means no filter, so every group 44 entry of the earlier
                        // good is taken; Distinct relies on G44_Data equality.
                        var codes = Model.GetFilterCodes();
                        var atdep = gg.g44.List.Where(s => codes == null || codes.Contains(s.DocumentCode)).Distinct().ToList();
                        // Rows are grouped by target good number so each target good gets the
                        // documents once even if several of its rows point to this earlier good.
                        foreach (IGrouping<int, G40RowByPrecedingDt<int, string, DocG40>> j in from b in key
                            group b by b.gnum)
                        {
                            // Good numbers are 1-based, so good 3 is index 2 in Goodys.
                            var gtdg44 = _gtd.Goodys[j.Key - 1];
                            foreach (BrokerDataClasses.G44_Data item in atdep)
                            {
                                // Each copy is created with the target good as its owner and then
                                // filled from the source entry, so the source good is not shared.
                                var datum = new BrokerDataClasses.G44_Data(gtdg44);
                                datum.Assign(item);
                                
                                var rep = false;
                                // With overwrite on, the first equal entry is removed and the new
                                // one appended, so a replaced document moves to the end of the
                                // list; with it off an equal entry is added as a duplicate.
                                if (Model.IsOveride && gtdg44.g44.List.Any(s => s.Equals(datum)))
                                {
                                    rep = true;
                                    gtdg44.g44.List.Remove(gtdg44.g44.List.First(s => s.Equals(datum)));
                                }
                                gtdg44.g44.List.Add(datum);
                                Model.Log(string.Format("\tдля товара {0} {1} документ в гр44 - {2}", j.Key,
                                    rep ? "перезаписан" : "добавлен", datum));
                            }
                            if (AppData.Properties.G47.AutoCalc)
                                gtdg44.GetNDSRates(true);

                            // Progress grows by one step per target good, while the step was sized
                            // per row.
                            percStart += percStep;
                            DoProgressBar("обработка предшествующей ДТ " + sl.Key + " товар №" + key.Key, percStart);
                        }
                        
                        // The temporary good is detached and its temp file removed once all target
                        // goods have been updated.
                        gg.UnregisterEventHandlers();
                        if(File.Exists(fn))
                        File.Delete(fn);

                    }
                    

                }

                // Reached only when the loop ends without an exception; the dialog result is set
                // to true.
                this.DialogResult = new bool?(true);
                this.Model.IsWorking = false;
                DoProgressBar("завершено", 0.0);
            }
            catch (Exception eh)
            {
                this.Model.IsWorking = false;
                Model.Log("ошибка обработки: " + eh.Message);
                DoProgressBar("завершено", 0.0);
            }
        }

        /// <summary>
        /// Pushes status text and percentage into the bound model and then calls DoEvents, once per
        /// progress change.
        /// </summary>
        public void DoProgressBar(string statustext, double percentage = 0.0)
        {
            this.Model.Progress = percentage;
            this.Model.Status = statustext;
            this.DoEvents();
        }

        /// <summary>
        /// Sends an empty delegate to the application dispatcher at Send priority; the
        /// null-conditional skips the call when Dispatcher is null.
        /// </summary>
        private void DoEvents()
        {
            Application.Current.Dispatcher?.Invoke(DispatcherPriority.Send, new ThreadStart(delegate()
            {
            }));
        }







        /// <summary>
        /// When the log view is already scrolled to the bottom, it stays pinned there as new lines
        /// extend the content.
        /// </summary>
        private void ScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer) sender;
            if ((double)scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight)
            {
                scrollViewer.ScrollToBottom();
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    class Copy_toG44_fromDT_byG40_win_Model : INotifyPropertyChanged
    {
        private StringBuilder _logStr;
        private bool _isWorking;
        private double _progress;
        private string _status;
        private string _filterStr;
        /// <summary>
        /// Overwrite of equal group 44 entries is on by default.
        /// </summary>
        private bool _isOveride = true;

        public Copy_toG44_fromDT_byG40_win_Model()
        {
            // Starts with room for 2000 characters; Log and LogClear mutate this one builder
            // rather than replacing it.
            LogStr = new StringBuilder(2000);

            // The saved code list is normalised to space-separated five-digit codes, for example
            // "01011,02015;x" becomes "01011 02015"; if no code is found the raw text is kept.
            if (!string.IsNullOrEmpty(AppData.Properties.G44Property.G44_CodesToCopy))
            {
                FilterStr = AppData.Properties.G44Property.G44_CodesToCopy;
                FilterStr = GetFilterCodes()?.Aggregate((s,e) => s + " " + e) ?? FilterStr;
            }

        }


        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                _isWorking = value;
                // Only IsProgressVisible is announced, because the view binds to the derived
                // visibility rather than to IsWorking.
                OnPropertyChanged("IsProgressVisible");

            }
        }
        public Visibility IsProgressVisible => IsWorking ? Visibility.Visible : Visibility.Collapsed;


        /// <summary>
        /// Splits the filter text into runs of five digits; matches do not overlap, so "1234567890"
        /// yields "12345" and "67890" and "123456" yields only "12345". Returns null when the text
        /// is empty or holds no such run, which callers treat as no filter.
        /// </summary>
        internal string[] GetFilterCodes()
        {
            if (string.IsNullOrEmpty(FilterStr))
                return null;

            var rgx = new Regex("[\\d]{5}");

            var mtches = rgx.Matches(FilterStr);

            if (mtches.Count > 0)
            {
                var ss = new string[mtches.Count];
                for (var index = 0; index < mtches.Count; index++)
                {
                    ss[index] = mtches[index].Value;
                }

                return ss;
            }

            return null;
        }
        public string FilterStr
        {
            get { return _filterStr; }
            set
            {
                _filterStr = value; 
                OnPropertyChanged("FilterStr");
            }
        }
        public bool IsOveride
        {
            get { return _isOveride; }
            set
            {
                _isOveride = value; 
                OnPropertyChanged("IsOveride");
            }
        }

        public StringBuilder LogStr
        {
            get { return _logStr; }
            set
            {
                _logStr = value;
                OnPropertyChanged("LogStr");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Appending to the StringBuilder raises no notification by itself, so LogStr is announced
        /// after each line and the bound log view updates.
        /// </summary>
        internal void Log(string str)
        {
            LogStr.AppendLine(str);
            OnPropertyChanged("LogStr");
        }

        public void LogClear()
        {
            LogStr.Clear();
            OnPropertyChanged("LogStr");
        }
    }
}
