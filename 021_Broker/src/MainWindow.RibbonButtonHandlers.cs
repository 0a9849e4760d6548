/*
 * Ribbon click handlers for the table group. One handler opens a modal check-in-from-email dialog
 * seeded with DocCommon. The other two handlers each save the active tab, open a modal document
 * creator for a document id and a type code, and then run the post-creation request once the
 * dialog closes.
 */
using BrokerDataClasses;
using System;
using DevExpress.Xpf.Data;
using DevExpress.Xpf.Grid;
using System.Windows;

namespace Broker
{
    public partial class MainWindow
    {
        #region Таблица

        /// <summary>
        /// Opens the email check-in dialog modally. InitializeData must run before ShowDialog so
        /// the window already has DocCommon when it appears.
        /// </summary>
        private void CreateStatementDtEvent(object sender, EventArgs e)
        {
            var window = new CheckInFromEmailWindow();
            window.InitializeData(DocCommon);
            window.ShowDialog();
        }

        private void BCreateDT85Document_OnItemClick(object sender, EventArgs e)
        {
            // Saves pending edits of the active tab before a new document is created. The
            // null-conditional skips the save when no tab is active.
            FActiveTab?.DataBase_Save();
            var window = new NewDocumentCreatorWindow();
            // Configures the creator with the current document's ID and the "DT85" type code.
            window.SetupSettings(fData.ID, "DT85");
            window.ShowDialog();
            // ShowDialog blocks until the creator closes, so this request always runs after the
            // dialog is closed, whatever its result.
            TryThatRequestMustBeExecutedAfterCreateNewDT();
        }

        private void BtnCreateGtd45DocumentOnItemClick(object sender, EventArgs e)
        {
            FActiveTab?.DataBase_Save();
            var window = new NewDocumentCreatorWindow();
            // Unlike the DT85 handler, this one takes its ID from FDataCommonForMenu rather than
            // fData.
            window.SetupSettings(FDataCommonForMenu.ID, "DT45");
            window.ShowDialog();
            TryThatRequestMustBeExecutedAfterCreateNewDT();
        }

        #endregion

        #region КДТ выход

        #endregion

        #region Таблица <-> XML

        #endregion

        #region EXPORT EL

        #endregion

        #region Вернуть на ревизию

        #endregion

        #region Модификация формы

        #endregion

        #region ШАБЛОНЫ

        #endregion

        #region Калькулятор

        #endregion

        #region Копировать выделенное Graph

        #endregion

        #region Копировать выделенное Goods

        #endregion

        #region SAVE

        #endregion

        #region For s3t3

        #endregion

        #region CALC

        #endregion

        #region PDF

        #endregion

        #region SPEC

        #endregion

        #region Показатели для JSON

        #endregion

        #region Помощь

        #endregion

        #region Письмо в акты/Опись

        #endregion

    }
}
