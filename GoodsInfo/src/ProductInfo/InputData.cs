/*
 * Holds the parameters of one product report for a bound form and for ProductInfoBuilder. The four
 * backed properties here raise PropertyChanged on every set, whether or not the value changed; the
 * auto-properties below raise nothing, so a form bound to them sees no changes. The builder reads
 * Tnved trimmed and takes today for a null Date.
 */
using System;
using System.ComponentModel;
using GoodsInfo.Domain;

namespace GoodsInfo.ProductInfo
{
    /// <summary>
    /// Параметры справки по товару. Поля, привязанные к форме, сообщают об изменении.
    /// </summary>
    public partial class InputData : INotifyPropertyChanged
    {
        private GtdDirectionEnum direction;
        private string tnved;
        private DateTime? date;
        private bool isShowHistory;

        public event PropertyChangedEventHandler PropertyChanged;

        public GtdDirectionEnum Direction
        {
            get { return direction; }
            set { direction = value; OnPropertyChanged("Direction"); }
        }

        public string Tnved
        {
            get { return tnved; }
            set { tnved = value; OnPropertyChanged("Tnved"); }
        }

        public DateTime? Date
        {
            get { return date; }
            set { date = value; OnPropertyChanged("Date"); }
        }

        public bool IsShowHistory
        {
            get { return isShowHistory; }
            set { isShowHistory = value; OnPropertyChanged("IsShowHistory"); }
        }

        public string Regime { get; set; }

        public string TnvedName { get; set; }

        public string CodeLat2 { get; set; }

        public string AppName { get; set; }

        public string AppVer { get; set; }

        public int SpravVer { get; set; }

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied first so that a subscriber leaving between the null check and
            // the call cannot make the call fail.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
