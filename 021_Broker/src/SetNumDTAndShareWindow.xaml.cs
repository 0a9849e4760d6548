/*
 * Dialog that assigns the declaration number, built from TO, Date and Num, and can send the
 * declaration to an accountant's email. The constructor copies the gA fields and the participant's
 * auto-send settings into private snapshots and into the public properties the form edits.
 * bOK_Click checks the number for uniqueness, writes it back, saves with Status 2 and may open
 * ShareWindow. bClear_Click lets the owner revert Status to 1. On every close, Window_Closed
 * writes the auto-send settings back to the participant record and, when a number was newly
 * assigned, offers KgdSurveyWindow.
 */
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.Spr;
using CommonControl;
using Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Broker
{
    public partial class SetNumDTAndShareWindow : Window
    {
        private readonly BrokerDataClasses.GTD _gtd;

        /// <summary>
        /// Original values captured at construction. IsChanged compares the edited properties
        /// against them.
        /// </summary>
        private string _to;
        private DateTime _date;
        private string _num;
        private bool _autoSend;
        private string _email;
        /// <summary>
        /// Set only when bOK_Click moves a declaration into Status 2 from another status;
        /// Window_Closed reads it.
        /// </summary>
        private bool _isNumAssigned;

        public SetNumDTAndShareWindow(BrokerDataClasses.GTD gtd)
        {
            _gtd = gtd;
            _to = gtd.gA.TO;
            TO = _to;
            _date = gtd.gA.Date;
            Date = _date;
            _num = gtd.gA.Num;
            Num = _num;
            
            // The participant is looked up in dictionary 20 by the BIN from g14. If there is no
            // BIN, no non-empty list or no match, AutoSend stays false and Email stays null.
            if (!string.IsNullOrWhiteSpace(gtd.g14.BIN))
            {
                var participantsDic = (sprParticipantsVED) AppData.Dictionarys.GetDictionary(20);
                if (participantsDic?.List.Count > 0)
                {
                    var participant = participantsDic.List.Cast<sprParticipantsVEDRec>().FirstOrDefault(s => s.BIN == gtd.g14.BIN);
                    _autoSend = participant?.BuhAutoSend ?? false;
                    AutoSend = _autoSend;

                    _email = participant?.Address?.Contacts?.Contact_buh_EmailsStr;
                    Email = _email;
                }
            }

            // The properties are filled before InitializeComponent, so they already hold their
            // values when the markup loads.
            InitializeComponent();
            eEmail.Visibility = AutoSend ? Visibility.Visible : Visibility.Collapsed;

            gtd.gA.ReCalcStringValue();

            // Status 2 marks a declaration that is already numbered. In that case the current
            // number string is shown and the button saves instead of assigning.
            if (gtd.Status == 2)
            {
                txtCompleted.Visibility = Visibility.Visible;
                RegNum.Text = gtd.gA.StringValue;
                txtOK.Text = "Сохранить";
            }
            else
            {
                txtCompleted.Visibility = Visibility.Collapsed;
                txtOK.Text = "Присвоить";
            }
        }

        public string TO { get; set; }
        public DateTime Date { get; set; }
        public string Num { get; set; }

        public bool AutoSend { get; set; }
        public string Email { get; set; }

        private bool IsOwner()
        {
            return _gtd.UserID.Equals(AppData.UserID);
        }

        private bool IsChanged()
        {
            // Any edit to a number part, the auto-send flag or the email counts as a change.
            return _to != TO || _date != Date || _num != Num || _autoSend != AutoSend || _email != Email;
        }

        private void UpdateVed()
        {
            if (!string.IsNullOrWhiteSpace(_gtd.g14.BIN))
            {
                var participantsDic = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(20);
                if (participantsDic?.List.Count > 0)
                {
                    var participant = participantsDic.List.Cast<sprParticipantsVEDRec>().FirstOrDefault(s => s.BIN == _gtd.g14.BIN);
                    if (participant != null)
                    {
                        // Auto-send is stored only together with a non-blank email. The email is
                        // cleared whenever auto-send ends up off.
                        participant.BuhAutoSend = AutoSend && !string.IsNullOrWhiteSpace(Email);
                        participant.Address.Contacts.Contact_buh_EmailsStr = participant.BuhAutoSend ? Email : "";

                        participant.BeginSave();
                        participant.Save();
                        participant.EndSave();
                    }
                }
            }
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:                    
					((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));					
                    e.Handled = true;
                    break;
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(gA1.Text) || string.IsNullOrEmpty(gA3.Text))
            {
                MessageBox.Show(this, "Не указан номер ДТ", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                // The full number joins TO, the date as ddMMyy and Num with slashes. Uniqueness is
                // checked on this string before anything is written.
                string num = $"{TO}/{Date.ToString("ddMMyy")}/{Num}";
                if (BrokerDataClasses.GTD.CheckNumUnique(num))
                {
                    // Captured before Status is overwritten, so a first assignment can be told
                    // apart from re-saving an existing number.
                    bool wasCompleted = _gtd.Status == 2;

                    _gtd.gA.TO = TO;
                    // The date is set inside an ambient QuasiTypeId slot with
                    // IsSetDateFromSetNumDT raised. The finally block lowers the flag even if the
                    // setter throws.
                    using (Ambient.Slot<QuasiTypeId>.Begin(new QuasiTypeId()))
                    {
                        try
                        {
                            _gtd.gA.IsSetDateFromSetNumDT = true;
                            _gtd.gA.Date = Date;
                        }
                        finally
                        {
                            _gtd.gA.IsSetDateFromSetNumDT = false;
                        }
                    }
                    _gtd.gA.Num = Num;
                    _gtd.Status = 2;
                    _gtd.BuildXmlProperties();
                    _gtd.Save();
                    _gtd.IsReadOnly = true;

                    _isNumAssigned = !wasCompleted;

                    if (AutoSend && !string.IsNullOrWhiteSpace(Email))
                    {
                        // The accountant copy is sent on a first assignment, or on a re-save only
                        // if something differs from the constructor's snapshot. It is never sent
                        // when Num is blank.
                        if (!wasCompleted || IsChanged())
                        {
                            if (!string.IsNullOrWhiteSpace(Num))
                            {
                                ShareWindow shareWindow = new ShareWindow { Owner = this };
                                shareWindow.ShareGTDToBuh(_gtd, DeclarationSyncContext.NoContext, Email);

                                // Shown modally, so this dialog closes only after the share window
                                // does.
                                shareWindow.ShowDialog();
                            }
                        }
                    }

                    DialogResult = true;
                    Close();
                }
                else
                {
                    MessageBox.Show(this, "В базе данных уже содержится декларация с указанным номером!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void bClear_Click(object sender, RoutedEventArgs e)
        {
            // Clearing applies only to Status 2 and only for the user whose ID matches the
            // declaration's UserID. After a confirmed clear, the declaration returns to Status 1
            // and becomes editable. Every path ends by closing without setting DialogResult.
            if (_gtd.Status == 2)
            {
                if (!IsOwner())
                {
                    MessageBox.Show(this, "Документ создан другим пользователем, очистить статус невозможно. При необходимости создайте копию.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    if (MessageBox.Show(this, "Вы действительно хотите очистить статус данной декларации?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        _gtd.Status = 1;
                        _gtd.BuildXmlProperties();
                        _gtd.Save();
                        _gtd.IsReadOnly = false;
                    }
                }
            }
            Close();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The null check covers a call that arrives before eEmail has been created.
            if (eEmail != null)
                eEmail.Visibility = AutoSend ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs on every close, including Cancel and Clear, so the participant's auto-send
            // settings are saved from whatever the form holds.
            UpdateVed();
            if (_isNumAssigned)
                KgdSurveyWindow.ShowIfNeeded(this.Owner);
        }
    }
}
