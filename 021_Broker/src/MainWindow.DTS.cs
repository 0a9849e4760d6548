using System;
using System.Data.SqlClient;
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;

namespace Broker
{
    /// <summary>
    /// The declaration's customs value declaration (DTS-1 or DTS-2): loading it with the declaration,
    /// creating it and opening its pages.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Opens the DTS of the open declaration. When none is open, the newest one stored for the
        /// declaration is loaded; when there is none, reopen leaves it at that, otherwise the user
        /// picks the form and method (CreateDTSWindow) and the new DTS is created, saved and opened.
        /// </summary>
        public void OpenDTS(bool reopen = false)
        {
            if (fData == null)
                return;
            if (fDTS == null && fDTS2 == null)
                LoadDTS();
            if (fDTS == null && fDTS2 == null)
            {
                if (reopen)
                    return;
                CreateDTSWindow window = new CreateDTSWindow { Owner = this };
                if (window.ShowDialog() != true)
                    return;
                if (window.FormDTS == 1)
                    CreateDTS1(window.DTSTss);
                else
                    CreateDTS2(window.FormDTS, window.CustomsCostMethodCode, window.BaseMethodCode);
                SaveAndOpenDTS();
                RefreshStateButtons();
                return;
            }
            if (fDTS != null)
            {
                SetReferenceDTS();
                OpenDTS1();
                OpenDTS3();
            }
            else
            {
                OpenDTS2Forms();
            }
        }

        /// <summary>
        /// The newest stored DTS of the saved declaration: method 1 is a DTS-1 (completed with the
        /// declaration's customs values and autosaved), any other method a DTS-2.
        /// </summary>
        private void LoadDTS()
        {
            if (fData.ID == Guid.Empty)
                return;
            Guid id;
            int method;
            using (SqlCommand command = new SqlCommand("select top 1 ID, Method from DTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", Sector.Core.MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@Owner", 1);
                command.Parameters.AddWithValue("@OwnerID", fData.ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return;
                    id = (Guid)reader["ID"];
                    method = reader["Method"] is int value ? value : 0;
                }
            }
            if (method == 1)
            {
                DTS1 dts = new DTS1(fData, 1, false, this, null) { ID = id };
                dts.Load();
                fDTS = dts;
                SetReferenceDTS();
                dts.AssignCustomsValue(fData);
                fDTSAutoSaver.Start(fDTS);
                DoLinkSavingHandlers(fDTS);
            }
            else
            {
                DTSout_CUType dts = new DTSout_CUType(fData) { ID = id, DT = fData };
                dts.Load();
                fDTS2 = dts;
            }
        }

        /// <summary>
        /// A new DTS-1 of the open declaration, filled from it (DTS1.Assign); tss - the "Сд" mark of
        /// the creation window.
        /// </summary>
        private void CreateDTS1(bool tss)
        {
            DTS1 dts = new DTS1(fData, 1, false, this, null)
            {
                Owner = 1,
                OwnerID = fData.ID,
                UserID = AppData.UserID,
                GTDDocumentID = fData.NumID,
                Tss = tss
            };
            dts.Assign(fData);
            fDTS2 = null;
            fDTS = dts;
            fDTSAutoSaver.Start(fDTS);
            DoLinkSavingHandlers(fDTS);
        }

        /// <summary>
        /// A new DTS-2 of the open declaration with the chosen form and method (for method 6 - its
        /// base method): the declaration's rates and a goods row per goods item with its box 45.
        /// </summary>
        private void CreateDTS2(int formDTS, string customsCostMethodCode, string baseMethodCode)
        {
            DTSout_CUType dts = new DTSout_CUType(fData)
            {
                FormDTS = formDTS,
                CustomsCostMethodCode = customsCostMethodCode,
                BaseMethodCode = baseMethodCode,
                DT = fData,
                OwnerID = fData.ID,
                UserID = AppData.UserID,
                GTDDocumentID = fData.NumID,
                DateCalculate = fData.DateCalculate
            };
            dts.CurrencyList.Assign(fData.CurrencyList);
            foreach (GTDGoody goody in fData.Goodys)
            {
                dts.DTSout_CUGoodsCustomsCost.Add(new GoodsCustomsCostType(dts)
                {
                    GTDGoodsNumber = goody.GoodyNum,
                    MethodNumberCode = customsCostMethodCode,
                    BaseMethodNumberCode = baseMethodCode,
                    DT_G45 = goody.g45,
                    NationalDeclaredCustomsCost = goody.g45
                });
            }
            fDTS = null;
            fDTS2 = dts;
        }

        /// <summary>
        /// The DTS-2 pages: the main sheet and the sheet of its method (method 6 - of its base method).
        /// </summary>
        private void OpenDTS2Forms()
        {
            if (fDTS2 == null)
                return;
            OpenDTS2Main();
            switch (BrokerDataClasses.DTS2.TableCosts.MethodKey(fDTS2))
            {
                case "2":
                case "3":
                case "62":
                case "63":
                    OpenDTS236();
                    break;
                case "4":
                case "64":
                    OpenDTS46();
                    break;
                case "5":
                case "65":
                    OpenDTS56();
                    break;
                case "61":
                    OpenDTS61();
                    break;
            }
        }

        /// <summary>
        /// SaveDTS without questions: a DTS of a declaration that was never saved stays unsaved, as
        /// it can't be saved before the declaration.
        /// </summary>
        public void SaveDTS(bool silently, bool allowCloud = true)
        {
            if (silently && fData != null && fData.ID == Guid.Empty
                && ((fDTS != null && fDTS.Owner == 1) || fDTS2 != null))
                return;
            SaveDTS(allowCloud);
        }
    }
}
