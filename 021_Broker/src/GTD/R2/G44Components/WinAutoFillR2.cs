/*
 * View model and window for a dialog that runs one auto-fill operation over a GTD through
 * AutoFillDocFeatureService. The constructor loads the selectable items and defaults to
 * SetDocFeature with the item whose Code is 1. The OK command keeps IsProcessStart true while the
 * chosen operation is awaited, feeds progress reports into ProcessBarValue, and raises
 * RequestCloseEvent with true on success. Cancel raises it with false. The window subscribes to
 * that event to set DialogResult and close, so it must receive the same view model instance it
 * binds to.
 */
using System;
using System.Linq;
using System.Windows;

namespace Broker.GTD.R2.G44Components {
    public class WinAutoFillR2ViewModel : System.ComponentModel.INotifyPropertyChanged {
        #region Поля

        private BrokerDataClasses.GTD _gtd;
        private bool _isProcessStart;
        private double _processBarValue;
        private AutoFillType _operationType;
        private System.Collections.ObjectModel.ObservableCollection<BrokerDataClasses.Spr.sprPriznacModel> _sprPriznacModels;
        private BrokerDataClasses.Spr.sprPriznacModel _selectedPriznac;

        #endregion

        #region Свойства

        public bool IsProcessStart {
            get => _isProcessStart;
            set {
                // Equal values return early so PropertyChanged is raised only on a real change;
                // the other setters follow the same pattern.
                if ( _isProcessStart == value ) {
                    return;
                }

                _isProcessStart = value;
                OnPropertyChanged( nameof( IsProcessStart ) );
            }
        }

        public double ProcessBarValue {
            get => _processBarValue;
            set {
                // Doubles are compared exactly, so any difference in the reported progress raises
                // a notification.
                if ( _processBarValue == value ) {
                    return;
                }

                _processBarValue = value;
                OnPropertyChanged( nameof( ProcessBarValue ) );
            }
        }

        /// <summary> Тип операции </summary>
        public AutoFillType OperationType {
            get => _operationType;
            set {
                if ( _operationType == value ) {
                    return;
                }

                _operationType = value;
                OnPropertyChanged( nameof( OperationType ) );
            }
        }

        /// <summary> Подготовленные (отфильтрованные) для выбора признаки декларации</summary>
        public System.Collections.ObjectModel.ObservableCollection<BrokerDataClasses.Spr.sprPriznacModel> SprPriznacModels {
            get => _sprPriznacModels;
            set {
                if ( _sprPriznacModels == value ) {
                    return;
                }

                _sprPriznacModels = value;
                OnPropertyChanged( nameof( SprPriznacModels ) );
            }
        }

        /// <summary> Признак декларации </summary>
        public BrokerDataClasses.Spr.sprPriznacModel SelectedPriznac {
            get => _selectedPriznac;
            set {
                if ( _selectedPriznac == value ) {
                    return;
                }

                _selectedPriznac = value;
                OnPropertyChanged( nameof( SelectedPriznac ) );
            }
        }

        #endregion

        #region Комманды

        public System.Windows.Input.ICommand OKExecuteCommand { get; }

        public System.Windows.Input.ICommand CancelCommand { get; }

        #endregion

        #region События

        //Событие результата диалога
        public event Action<bool> RequestCloseEvent;

        #endregion

        #region Конструктор

        public WinAutoFillR2ViewModel( BrokerDataClasses.GTD gtd ) {
            // A null gtd throws NullReferenceException here, so no instance without a GTD can
            // exist.
            _gtd = gtd ?? throw new System.NullReferenceException( $"Создание {nameof( WinAutoFillR2ViewModel )} невозможно. GTD is null" );

            SprPriznacModels = new System.Collections.ObjectModel.ObservableCollection<BrokerDataClasses.Spr.sprPriznacModel>(
                BrokerDataClasses.Spr.PriznacModelDictionary.GetSprPriznacWithoutEmpty() );
            OperationType = AutoFillType.SetDocFeature;
            // First throws InvalidOperationException if the filtered list has no item with Code 1,
            // which makes constructing the dialog fail.
            SelectedPriznac = SprPriznacModels.Where( s => s.Code == 1 ).First();

            OKExecuteCommand = new BrokerDataClasses.AsyncRelayCommand( OkExecuteAsync );
            CancelCommand = new BrokerDataClasses.RelayCommand( param => Cancel() );
        }

        #endregion

        private async System.Threading.Tasks.Task OkExecuteAsync() {
            try {
                IsProcessStart = true;

                // Progress<T> captures the synchronization context at construction, so when
                // created on the UI thread the bar update and the Action carried in Result both
                // run on that thread; the handler updates the bar first, then invokes the action.
                var progress = new Progress<BrokerDataClasses.R2.Utility.ProgressInfo<double, Action>>( progressInfo => {
                    ProcessBarValue = progressInfo.State;
                    var progressInfoAction = progressInfo.Result;
                    progressInfoAction();
                } );

                var svc = new BrokerDataClasses.R2.Utility.AutoFillDocFeatureService( _gtd, progress );

                // Only the three listed operation types are handled; any other value throws
                // NotImplementedException, and like an exception from the service it skips the
                // close event, so the dialog stays open while the finally block still resets
                // IsProcessStart.
                switch ( OperationType ) {
                    case AutoFillType.AutoFillDocFeature:
                        await svc.AutoFillDocFeatureAsync();
                        break;
                    case AutoFillType.ClearDocFeature:
                        await svc.AutoClearAsync();
                        break;
                    case AutoFillType.SetDocFeature:
                        // The code of the item selected at OK time is passed, not the constructor
                        // default.
                        await svc.SetDocFeatureAsync( SelectedPriznac.Code );
                        break;
                    default:
                        throw new NotImplementedException( "Для данного типа операции " + OperationType.ToString() + " логика не реализована" );
                }

                // Raised only after the awaited operation completes without throwing.
                RequestCloseEvent?.Invoke( true );
            } finally {
                IsProcessStart = false;
            }
        }

        private void Cancel() {
            RequestCloseEvent?.Invoke( false );
        }

        #region Реализация INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged( string propertyName ) {
            PropertyChanged?.Invoke( this, new System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for WinAutoFill_r2.xaml
    /// </summary>
    public partial class WinAutoFill_r2 {
        public WinAutoFill_r2( WinAutoFillR2ViewModel viewModel ) {
            DataContext = viewModel;

            InitializeComponent();

            // WPF throws when DialogResult is set on a window that was not opened with ShowDialog,
            // so this window must be shown modally for either command to close it.
            viewModel.RequestCloseEvent += ( dialogResult ) => {
                DialogResult = dialogResult;
                Close();
            };
        }
    }
}
