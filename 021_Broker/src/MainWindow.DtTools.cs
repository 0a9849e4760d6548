/*
 * Ribbon handlers for tools on the open declaration: sending it by mail, to accounting or to
 * Sector, writing its printout or the accountant report as pdf, showing its NTR table, and
 * importing an XML file into it or into its KDT. Each handler counts a metric and hands its work
 * to a window or a service. Every handler except the list-goods one does nothing, or shows a
 * message, when the document it needs is not open. Metrics are counted only once the user has
 * chosen a file, except for the send buttons.
 */
using System.IO;
using System.Windows;
using Broker.Services;
using DevExpress.Xpf.Bars;
using Microsoft.Win32;

namespace Broker
{
    public partial class MainWindow
    {
        /// <summary>
        /// The three send buttons differ only in the SendTypeEnum value passed to OpenSendDT_win.
        /// </summary>
        private void bSEND_DT_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_send_dt");
            OpenSendDT_win(SendDT_toServer_win.SendTypeEnum.Email);
        }

        private void bSEND_DT_buh_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_send_dt_buh");
            OpenSendDT_win(SendDT_toServer_win.SendTypeEnum.Buh);
        }

        private void bSEND_DT_sector3_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_send_dt_sector");
            OpenSendDT_win(SendDT_toServer_win.SendTypeEnum.Sector);
        }

        private void bReportPdf_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveReportPdf(false);
        }

        private void bReportBuhPdf_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveReportPdf(true);
        }

        /// <summary>
        /// Writes the declaration's printout (or the accountant report) as a pdf file the user names.
        /// </summary>
        private void SaveReportPdf(bool buh)
        {
            if (fData == null)
                return;
            SaveFocusedElement();
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (.pdf)|*.pdf",
                DefaultExt = ".pdf",
                FileName = (buh ? "Отчёт бухгалтеру " : "ДТ ") + fData.NumID
            };
            // A cancelled dialog returns here, so no metric is counted and no file is created.
            if (dlg.ShowDialog() != true)
                return;
            Metrics.Inc(buh ? "dt_tools_report_buh_pdf" : "dt_tools_report_pdf");
            var service = new ShareService(new DeclarationSyncService(this));
            var pdf = buh ? service.GetGTDBuhReportPDF(fData) : service.GetGTDPDF(fData, false);
            // File.Create overwrites a file of the same name, which the save dialog lets the user
            // pick.
            using (var file = File.Create(dlg.FileName))
            {
                // Stream.CopyTo copies only from the current position, so a stream left at its end
                // after being written would produce an empty file.
                pdf.PdfStream.Position = 0;
                pdf.PdfStream.CopyTo(file);
            }
        }

        private void bNTR_table_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fData == null)
                return;
            Metrics.Inc("dt_tools_ntr_table");
            // The window closes itself in its constructor when the declaration has no goods.
            var win = new Goodys_NTR_table_win(fData) { Owner = this };
            if (win.IsInitialized)
                win.ShowDialog();
        }

        private void b_importXMLfromASTANA_ItemClick(object sender, ItemClickEventArgs e)
        {
            ImportXMLfromASTANA(fData);
        }

        private void b_importXMLfromASTANA_kdt_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fKDT == null && fKdtkts == null)
            {
                MessageBox.Show("Документ КДТ не обнаружен");
                return;
            }
            // When both a KDT and a KDT/KTS are open, the KDT is the one imported into.
            ImportXMLfromASTANA(fKDT != null ? (BrokerDataClasses.GTD)fKDT : fKdtkts);
        }

        private void ImportXMLfromASTANA(BrokerDataClasses.GTD gtd)
        {
            // Reached with null from the declaration button when no declaration is open.
            if (gtd == null)
                return;
            var dlg = new OpenFileDialog { Filter = "XML (.xml)|*.xml", DefaultExt = ".xml" };
            if (dlg.ShowDialog() != true)
                return;
            Metrics.Inc("dt_tools_import_xml_astana");
            new ImportXML_fromASTANA_win(gtd, dlg.FileName) { Owner = this }.ShowDialog();
        }

        private void bModifyList_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The event args are passed as null, so ListGoodsButton_OnItemClick must not read
            // them.
            ListGoodsButton_OnItemClick(sender, null);
        }

        /// <summary>
        /// Opens the send window for the declaration: its file is written from the declaration's
        /// XML under a random name in the temporary folder, its printout is made on demand.
        /// </summary>
        private void OpenSendDT_win(SendDT_toServer_win.SendTypeEnum type)
        {
            if (fData == null)
                return;
            // The file gets a random name with no extension, so repeated sends do not reuse one
            // file name.
            var file = fData.SaveToFileFromXmlProperties(Path.GetRandomFileName(), true);
            var window = new SendDT_toServer_win(fData, SendDT_toServer_win.DocTypeEnum.GTD, type, file, fData.Print)
            {
                Owner = this
            };
            window.ShowDialog();
        }
    }
}
