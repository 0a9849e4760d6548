using System;
using System.ComponentModel;
using System.Linq;
using Broker.GTD.R2.G33Components.Models;

namespace Broker.GTD.R2.G33Components.ViewModels
{
    /// <summary>
    /// Backs the box 33.3 panel of resolution 2: the GTIN and the NTIN codes (one a line) of the marking, the import
    /// from a spreadsheet, and saving the edited marking back through the callback.
    /// </summary>
    public class G33_3_R2ViewModel : INotifyPropertyChanged
    {
        private readonly G33_3Marking fMarking;
        private readonly IG33_3ExcelImportService fImportService;
        private readonly Action<G33_3Marking> fSave;

        public G33_3_R2ViewModel(G33_3Marking marking, IG33_3ExcelImportService importService, Action<G33_3Marking> save)
        {
            fMarking = marking;
            fImportService = importService;
            fSave = save;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Gtin
        {
            get { return fMarking.Gtin; }
            set
            {
                fMarking.Gtin = value;
                OnPropertyChanged(nameof(Gtin));
            }
        }

        /// <summary>
        /// The NTIN codes, one a line.
        /// </summary>
        public string NtinsText
        {
            get { return string.Join(Environment.NewLine, fMarking.GetNtinTokens()); }
            set
            {
                fMarking.ReplaceNtins((value ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Select(s => s.Trim()).Where(s => s.Length != 0));
                OnPropertyChanged(nameof(NtinsText));
            }
        }

        public void Import()
        {
            fImportService.ImportAndSet(fMarking);
            OnPropertyChanged(nameof(Gtin));
            OnPropertyChanged(nameof(NtinsText));
        }

        public void Save()
        {
            fSave?.Invoke(fMarking);
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
