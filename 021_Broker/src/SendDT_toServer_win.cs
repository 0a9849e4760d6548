using BrokerDataClasses;
using BrokerDataClasses.CashBlock;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Transit;
using CommonControl;
using CommonLib;
using Core;
using DevExpress.Xpf.Editors;
using Microsoft.Win32;
using RepoLibrary;
using XpsToPdf;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Path = System.IO.Path;

namespace Broker
{
    public class SendDT_toServer_win : Window, IComponentConnector, IStyleConnector
    {
        public enum DocTypeEnum
        {
            GTD,
            TD,
            CashBlock
        }

        public enum SendTypeEnum
        {
            Email,
            Sector,
            Buh,
            FreeStore
        }

        private readonly Sector.Core.SaveObject _fData;

        private volatile bool working;

        private volatile bool canseled;

        private SynchronizationContext sync;

        private int _countID;

        private readonly sprParticipantsVED sved = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(20);

        private string filemain;

        private string docpdf;

        private string buhpdf;

        private string kdtpdf;

        private string pgcpdf;

        private readonly string[] docPrefix = new string[3] { "DT", "TD", "ACT" };

        private readonly string[] docPrefixRU = new string[3] { "ДТ", "ТД", "акта" };

        private readonly string[] docExtensions = new string[3] { "xd3", "xt3", "cb3" };

        private ObservableCollection<FileItem> files = new ObservableCollection<FileItem>();

        private ObservableCollection<FileItem> files_cash = new ObservableCollection<FileItem>();

        private TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        private volatile Task<string> _task;

        private readonly bool _autoSendMode;

        private readonly Func<PrintDocument> _documentToPrintMethod;

        private readonly DocTypeEnum docType;

        private SendTypeEnum _sendType;

        private string document_num_id;

        private string _org_name;

        private string org_bin;

        private string document_name;

        private Thread hidePrintThread;

        private readonly string[] prohibitExt = new string[6] { ".exe", ".com", ".dll", ".sys", ".bat", ".js" };

        internal Grid Grid_content;

        internal ComboBoxEdit ComboBoxEdit_OperationType;

        internal ComboBoxEditItem BoxEditItem_other;

        internal ComboBoxEditItem BoxEditItem_sector3;

        internal ComboBoxEditItem BoxEditItem_buh;

        internal ComboBoxEditItem BoxEditItem_freestore;

        internal EMailEdit TextEdit_email;

        internal TextBlock TextBlock_subjectNumDT;

        internal TextEdit TextBlock_subjectNumDT_2;

        internal TextEdit TextEdit_message;

        internal TextEdit TextEdit_sender;

        internal TextEdit TextEdit_phones;

        internal EMailEdit TextEdit_emails;

        internal CheckEdit CheckEdit_buhAutoSend;

        internal ListBoxEdit ListBoxEdit_files;

        internal Button Button_send;

        internal TextBlock PRG_TB_M;

        internal Button btn_cns;

        internal StackPanel StackPanel_wait;

        internal TextBlock TextBlock_progress_file;

        internal StackPanel StackPanel_done;

        internal Rectangle Rectangle_prg_mirror;

        internal Grid Grid_over_automode;

        private bool _contentLoaded;

        public SendDT_toServer_win(Sector.Core.SaveObject fData, DocTypeEnum type_e, SendTypeEnum sendType, Task<string> task, Func<PrintDocument> printMethod, bool AutoSendMode = false)
        {
            docType = type_e;
            _sendType = sendType;
            _documentToPrintMethod = printMethod;
            switch (docType)
            {
                case DocTypeEnum.GTD:
                    _fData = fData as BrokerDataClasses.GTD;
                    break;
                case DocTypeEnum.TD:
                    _fData = fData as TD;
                    break;
                case DocTypeEnum.CashBlock:
                    {
                        ActDoc actDoc = fData as ActDoc;
                        _fData = actDoc;
                        break;
                    }
                default:
                    throw new Exception("Невозможно обработать тип параметра \"" + Enum.GetName(typeof(DocTypeEnum), docType) + "\".");
            }
            _task = task;
            _autoSendMode = AutoSendMode;
            InitializeComponent();
            Grid_over_automode.Visibility = (_autoSendMode ? Visibility.Visible : Visibility.Collapsed);
            int num = 0;
            foreach (ComboBoxEditItem item in (CollectionBase)ComboBoxEdit_OperationType.Items)
            {
                string str = "Отправка " + docPrefixRU[(int)docType];
                int num2 = num;
                num = num2 + 1;
                switch (num2)
                {
                    case 0:
                        str += " по email";
                        break;
                    case 1:
                        str += " команде «Support Desk»";
                        break;
                    case 2:
                        str += " и отчета бухгалтеру";
                        break;
                    case 3:
                        str = "Отправка отчета для «Свободного склада»";
                        break;
                    default:
                        throw new Exception($"Невозможно обработать тип отправки\"{sendType}\".");
                }
                item.Content = str;
            }
            if (docType == DocTypeEnum.TD || docType == DocTypeEnum.CashBlock)
            {
                ComboBoxEdit_OperationType.Items.Remove(BoxEditItem_buh);
                ComboBoxEdit_OperationType.Items.Remove(BoxEditItem_freestore);
            }
            ComboBoxEdit_OperationType.SelectedIndex = (int)_sendType;
            UpdateState();
            if (!working)
            {
                DoFilesRun();
            }
            base.Closing += delegate
            {
                canseled = true;
            };
            base.Closed += delegate
            {
                ThreadPool.QueueUserWorkItem(delegate
                {
                    foreach (FileItem item2 in files.Union(files_cash).Where((FileItem s) => s.type != 0))
                    {
                        try
                        {
                            item2.FileInfo.Delete();
                        }
                        catch
                        {
                        }
                    }
                });
            };
        }

        private void UpdateState()
        {
            _sendType = (SendTypeEnum)ComboBoxEdit_OperationType.SelectedIndex;
            TextEdit_email.Visibility = ((_sendType != SendTypeEnum.Sector) ? Visibility.Visible : Visibility.Hidden);
            ListBoxEdit_files.ItemsSource = files;
            CheckEdit_buhAutoSend.Visibility = ((_sendType == SendTypeEnum.Buh) ? Visibility.Visible : Visibility.Collapsed);
            string text = null;
            string text2 = null;
            string text3 = null;
            string text4 = null;
            string text5 = null;
            string text6 = null;
            string text7 = null;
            string text8 = null;
            string text9 = null;
            string text10 = null;
            string text11;
            string text12;
            if (docType == DocTypeEnum.GTD)
            {
                BrokerDataClasses.GTD obj = _fData as BrokerDataClasses.GTD;
                text = obj?.g14.BIN;
                text2 = "DT#" + obj.GetNumID();
                text3 = obj?.g50_g54.GetFillerContactPhone();
                text4 = obj?.g50_g54.FillerName;
                text5 = obj?.g50_g54.FillerSurname;
                text6 = obj?.g14.OrgName;
                text7 = " декларация на товары " + text6;
                text8 = obj?.GetDescription();
                text9 = obj?.g14.Address?.Contacts?.ContactEmailsStr;
                text10 = obj?.g14.Address?.Contacts?.Contact_buh_EmailsStr;
                document_num_id = obj.GetNumID();
                org_bin = text;
                _org_name = text6;
            }
            else if (docType == DocTypeEnum.TD)
            {
                TD tD = _fData as TD;
                text = tD?.g2.BIN;
                text2 = "TD#" + tD?.GetNumID();
                text3 = (text5 = (text4 = ""));
                text6 = tD?.g2.OrgName;
                text7 = " транзитная декларация " + text6;
                text8 = tD?.GetDescription();
                text9 = tD?.g2.Address?.Contacts?.ContactEmailsStr;
                text10 = tD?.g2.Address?.Contacts?.Contact_buh_EmailsStr;
                document_num_id = tD?.GetNumID();
                org_bin = text;
                _org_name = text6;
            }
            else if (docType == DocTypeEnum.CashBlock)
            {
                ActDoc actDoc = _fData as ActDoc;
                text = actDoc?.Supplier.BIN;
                text2 = "ACT#" + actDoc?.GetNumID();
                text8 = (text5 = (text10 = (text3 = "")));
                text4 = actDoc?.Supplier.AgentName;
                text6 = actDoc?.Supplier.OrganizationName;
                text7 = " акт выполненных работ (оказанных услуг) " + text6;
                sprParticipantsVEDRec sprParticipantsVEDRec = sved.GetDictionaryRecord(actDoc?.Buyer) as sprParticipantsVEDRec;
                if (sprParticipantsVEDRec != null)
                {
                    XDocument xDocument = XDocument.Parse(sprParticipantsVEDRec.ContactsXML);
                    XElement root = xDocument.Root;
                    XElement xElement = root?.Element("EmailBuhStr");
                    if (xElement != null)
                    {
                        text9 = xElement.Value;
                    }
                }
                document_num_id = actDoc?.GetNumID();
                org_bin = text;
                _org_name = text6;
            }
            document_name = "_" + document_num_id.Replace("/", "");
            if (docType == DocTypeEnum.GTD && sved.List.Count > 0 && !string.IsNullOrEmpty(text))
            {
                sprParticipantsVEDRec sprParticipantsVEDRec = sved.List.Cast<sprParticipantsVEDRec>().FirstOrDefault((sprParticipantsVEDRec s) => s.BIN == text);
                ContactsClass contactsClass = sprParticipantsVEDRec?.Address?.Contacts;
                CheckEdit_buhAutoSend.IsChecked = sprParticipantsVEDRec?.BuhAutoSend ?? false;
                if (contactsClass != null)
                {
                    switch (_sendType)
                    {
                        case SendTypeEnum.Buh:
                            if (!string.IsNullOrEmpty(contactsClass.Contact_buh_EmailsStr))
                            {
                                TextEdit_email.Text = contactsClass.Contact_buh_EmailsStr;
                            }
                            else if (!string.IsNullOrEmpty(contactsClass.ContactEmailsStr))
                            {
                                TextEdit_email.Text = contactsClass.ContactEmailsStr;
                            }
                            break;
                        case SendTypeEnum.Email:
                        case SendTypeEnum.FreeStore:
                            if (!string.IsNullOrEmpty(contactsClass.ContactEmailsStr))
                            {
                                TextEdit_email.Text = contactsClass.ContactEmailsStr;
                            }
                            break;
                    }
                }
            }
            TextBlock_subjectNumDT.Text = text2;
            if (_sendType == SendTypeEnum.Sector)
            {
                TextEdit_message.Text = "";
                TextBlock_subjectNumDT_2.Text = "";
                TextBlock_subjectNumDT_2.Visibility = Visibility.Collapsed;
            }
            else
            {
                TextEdit_phones.Text = text3;
                TextEdit_sender.Text = text4 + " " + text5;
                TextBlock_subjectNumDT_2.Text = text7;
                TextBlock_subjectNumDT_2.Visibility = Visibility.Visible;
                TextEdit_message.Text = text8;
            }
            text11 = text9;
            text12 = text10;
            switch (_sendType)
            {
                case SendTypeEnum.Sector:
                    TextEdit_message.Focus();
                    break;
                case SendTypeEnum.Buh:
                    if (!string.IsNullOrEmpty(text12) && !string.IsNullOrEmpty(text12.Split(',')[0].Replace(" ", "")))
                    {
                        TextEdit_email.Text = text12.Split(',')[0].Replace(" ", "");
                    }
                    else if (!string.IsNullOrEmpty(text11) && !string.IsNullOrEmpty(text11.Split(',')[0].Replace(" ", "")))
                    {
                        TextEdit_email.Text = text11.Split(',')[0].Replace(" ", "");
                    }
                    break;
                case SendTypeEnum.Email:
                case SendTypeEnum.FreeStore:
                    if (!string.IsNullOrEmpty(text11) && !string.IsNullOrEmpty(text11.Split(',')[0].Replace(" ", "")))
                    {
                        TextEdit_email.Text = text11.Split(',')[0].Replace(" ", "");
                    }
                    break;
            }
        }

        private void DoFilesRun()
        {
            if (working)
            {
                canseled = true;
            }
            if (files.Any())
            {
                foreach (FileItem item in files)
                {
                    if (!files_cash.Contains(item))
                    {
                        files_cash.Add(item);
                    }
                }
            }
            files.Clear();
            bool flag = true;
            if (files_cash.Any())
            {
                flag = false;
                switch (_sendType)
                {
                    case SendTypeEnum.Sector:
                        {
                            FileItem fileItem3 = files_cash.FirstOrDefault((FileItem s) => s.type == 1);
                            if (fileItem3 != null)
                            {
                                files.Add(fileItem3);
                            }
                            else
                            {
                                flag = true;
                            }
                            FileItem fileItem4 = files_cash.FirstOrDefault((FileItem s) => s.type == 2 && s.IsMainDocPdf);
                            if (fileItem4 != null)
                            {
                                files.Add(fileItem4);
                            }
                            else
                            {
                                flag = true;
                            }
                            break;
                        }
                    case SendTypeEnum.Buh:
                        {
                            FileItem fileItem5 = files_cash.FirstOrDefault((FileItem s) => s.type == 2 && s.IsMainDocPdf);
                            if (fileItem5 != null)
                            {
                                files.Add(fileItem5);
                            }
                            else
                            {
                                flag = true;
                            }
                            FileItem fileItem6 = files_cash.FirstOrDefault((FileItem s) => s.type == 3);
                            if (fileItem6 != null)
                            {
                                files.Add(fileItem6);
                            }
                            else
                            {
                                flag = true;
                            }
                            FileItem fileItem7 = files_cash.FirstOrDefault((FileItem s) => s.type == 4);
                            if (fileItem7 != null)
                            {
                                files.Add(fileItem7);
                            }
                            else
                            {
                                flag = true;
                            }
                            break;
                        }
                    case SendTypeEnum.Email:
                        {
                            FileItem fileItem = files_cash.FirstOrDefault((FileItem s) => s.type == 1);
                            if (fileItem != null)
                            {
                                files.Add(fileItem);
                            }
                            else
                            {
                                flag = true;
                            }
                            IEnumerable<FileItem> enumerable = files_cash.Where((FileItem s) => s.type == 2);
                            if (enumerable.Any())
                            {
                                enumerable.ForEach(delegate (FileItem s)
                                {
                                    files.Add(s);
                                });
                            }
                            else
                            {
                                flag = true;
                            }
                            FileItem fileItem2 = files_cash.FirstOrDefault((FileItem s) => s.type == 5);
                            if (fileItem2 != null)
                            {
                                files.Add(fileItem2);
                            }
                            else
                            {
                                flag = true;
                            }
                            break;
                        }
                    case SendTypeEnum.FreeStore:
                        {
                            FileItem fileItem8 = files_cash.FirstOrDefault((FileItem s) => s.type == 2 && s.IsMainDocPdf);
                            if (fileItem8 != null)
                            {
                                files.Add(fileItem8);
                            }
                            else
                            {
                                flag = true;
                            }
                            FileItem fileItem9 = files_cash.FirstOrDefault((FileItem s) => s.type == 6);
                            if (fileItem9 != null)
                            {
                                files.Add(fileItem9);
                            }
                            else
                            {
                                flag = true;
                            }
                            break;
                        }
                }
            }
            if (flag)
            {
                StackPanel_wait.Visibility = Visibility.Visible;
                Button_send.IsEnabled = false;
                if (working)
                {
                    canseled = true;
                    hidePrintThread.Join(1000);
                    if (hidePrintThread.IsAlive)
                    {
                        try
                        {
                            hidePrintThread.Abort();
                        }
                        catch
                        {
                        }
                    }
                    working = false;
                }
                sync = SynchronizationContext.Current;
                try
                {
                    hidePrintThread = new Thread(DoFiles);
                    hidePrintThread.SetApartmentState(ApartmentState.STA);
                    hidePrintThread.IsBackground = true;
                    working = true;
                    canseled = false;
                    hidePrintThread.Start();
                }
                catch (Exception ex)
                {
                    StackPanel_wait.Visibility = Visibility.Hidden;
                    Button_send.IsEnabled = true;
                    working = false;
                    canseled = false;
                    SendErrorWindow.ShowError("При формировании файлов возникли ошибки", ex, this);
                }
            }
            else if (working)
            {
                canseled = true;
                hidePrintThread.Join(1000);
                if (hidePrintThread.IsAlive)
                {
                    try
                    {
                        hidePrintThread.Abort();
                    }
                    catch
                    {
                    }
                }
                working = false;
                StackPanel_wait.Visibility = Visibility.Hidden;
                Button_send.IsEnabled = true;
            }
        }

        public static void DoPdf(List<VisualPage> visualPages, string file, IProgress<double> progress = null)
        {
            PdfBuilder.Save(visualPages, file, progress);
        }

        private void CreateMainDocument(object document)
        {
            Func<PrintDocument> printMethod = _documentToPrintMethod;
            List<VisualPage> list = printMethod().VisualTemplates.SelectMany((VisualTemplate s) => s.Pages).ToList();
            if (docType == DocTypeEnum.GTD)
            {
                if (document == null)
                {
                    throw new Exception("Ошибка данных документа типа \"" + Enum.GetName(typeof(DocTypeEnum), docType) + "\" и способа отправки \"" + Enum.GetName(typeof(SendTypeEnum), _sendType) + "\"\nДанные ссылаются на null.");
                }
                BuhReport buhReport = new BuhReport(document as BrokerDataClasses.GTD);
                List<VisualPage> collection = buhReport.GetDocument().VisualTemplates.SelectMany((VisualTemplate s) => s.Pages).ToList();
                list.AddRange(collection);
            }
            docpdf = Path.GetTempFileName();
            DoPdf(list, docpdf);
            sync.Post(delegate
            {
                if (files != null)
                {
                    files.Add(new FileItem(2)
                    {
                        ID = _countID++,
                        FileName = docPrefix[(int)docType] + document_name + ".pdf",
                        FileInfo = new FileInfo(docpdf),
                        CanDelete = false,
                        IsMainDocPdf = true
                    });
                }
            }, null);
            if (docType == DocTypeEnum.GTD)
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    string text = FileUtils.ReadXD3(filemain);
                    GC.Collect();
                    if (string.IsNullOrEmpty(text))
                    {
                        xmlDocument.Load(filemain);
                    }
                    else
                    {
                        xmlDocument.LoadXml(text);
                    }
                    GC.Collect();
                    XmlNode xmlNode = xmlDocument.SelectSingleNode("/Root/RelationsDocuments/KDT");
                    if (xmlNode != null)
                    {
                        bool flag = false;
                        for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
                        {
                            if (xmlNode.ChildNodes[i].Name == "DocTypeID")
                            {
                                flag = xmlNode.ChildNodes[i].InnerXml == "10";
                                break;
                            }
                        }
                        if (flag)
                        {
                            BrokerDataClasses.KDTKTS.KDTKTS kDTKTS = new BrokerDataClasses.KDTKTS.KDTKTS();
                            kDTKTS.LoadFromXmlNode(xmlNode);
                            kDTKTS.ID = Guid.Empty;
                            list = kDTKTS.Print().VisualTemplates.SelectMany((VisualTemplate s) => s.Pages).ToList();
                            kdtpdf = Path.GetTempFileName();
                            DoPdf(list, kdtpdf);
                            sync.Post(delegate
                            {
                                if (files != null)
                                {
                                    FileItem item = new FileItem(2)
                                    {
                                        ID = _countID++,
                                        FileName = "KDT_" + document_num_id.Replace("/", "") + ".pdf",
                                        FileInfo = new FileInfo(kdtpdf),
                                        CanDelete = true
                                    };
                                    if (_sendType == SendTypeEnum.Email)
                                    {
                                        files.Add(item);
                                    }
                                    else if (!files_cash.Contains(item))
                                    {
                                        files_cash.Add(item);
                                    }
                                }
                            }, null);
                        }
                        else
                        {
                            BrokerDataClasses.KDT.KDT kDT = new BrokerDataClasses.KDT.KDT();
                            kDT.LoadFromXmlNode(xmlNode);
                            kDT.ID = Guid.Empty;
                            list = kDT.Print().VisualTemplates.SelectMany((VisualTemplate s) => s.Pages).ToList();
                            kdtpdf = Path.GetTempFileName();
                            DoPdf(list, kdtpdf);
                            sync.Post(delegate
                            {
                                if (files != null)
                                {
                                    FileItem item2 = new FileItem(2)
                                    {
                                        ID = _countID++,
                                        FileName = "KDT_" + document_num_id.Replace("/", "") + ".pdf",
                                        FileInfo = new FileInfo(kdtpdf),
                                        CanDelete = true
                                    };
                                    if (_sendType == SendTypeEnum.Email)
                                    {
                                        files.Add(item2);
                                    }
                                    else if (!files_cash.Contains(item2))
                                    {
                                        files_cash.Add(item2);
                                    }
                                }
                            }, null);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            if (docType == DocTypeEnum.GTD)
            {
                try
                {
                    XmlDocument xmlDocument2 = new XmlDocument();
                    string text2 = FileUtils.ReadXD3(filemain);
                    GC.Collect();
                    if (string.IsNullOrEmpty(text2))
                    {
                        xmlDocument2.Load(filemain);
                    }
                    else
                    {
                        xmlDocument2.LoadXml(text2);
                    }
                    GC.Collect();
                    XmlNode xmlNode2 = xmlDocument2.SelectSingleNode("/Root/RelationsDocuments/PGC");
                    if (xmlNode2 != null)
                    {
                        BrokerDataClasses.PaymentGuaranteeCalculation.PGC pGC = new BrokerDataClasses.PaymentGuaranteeCalculation.PGC();
                        pGC.LoadFromXmlNode(xmlNode2);
                        pGC.ID = Guid.Empty;
                        if (pGC.GetPrintGoodys().Any())
                        {
                            list = pGC.Print().VisualTemplates.SelectMany((VisualTemplate s) => s.Pages).ToList();
                            pgcpdf = Path.GetTempFileName();
                            DoPdf(list, pgcpdf);
                            sync.Post(delegate
                            {
                                if (files != null)
                                {
                                    FileItem item3 = new FileItem(2)
                                    {
                                        ID = _countID++,
                                        FileName = "PGC_" + document_num_id.Replace("/", "") + ".pdf",
                                        FileInfo = new FileInfo(pgcpdf),
                                        CanDelete = true
                                    };
                                    if (_sendType == SendTypeEnum.Email)
                                    {
                                        files.Add(item3);
                                    }
                                    else if (!files_cash.Contains(item3))
                                    {
                                        files_cash.Add(item3);
                                    }
                                }
                            }, null);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void DoFiles()
        {
            if (canseled)
            {
                return;
            }
            try
            {
                object document = null;
                if (files_cash.All((FileItem s) => s.type != 1))
                {
                    sync.Post(delegate
                    {
                        TextBlock_progress_file.Text = "Сохранение " + docPrefixRU[(int)docType] + " в " + docExtensions[(int)docType].ToUpper();
                    }, null);
                    if (!_task.Wait(200000))
                    {
                        throw new Exception("Не удается сформировать документ (превышено время на создание файла).\n Добавление файлов прервано.\n Попробуйте перезагрузить компьютер.");
                    }
                    filemain = _task.Result;
                    if (_sendType != SendTypeEnum.Buh && _sendType != SendTypeEnum.FreeStore)
                    {
                        sync.Post(delegate
                        {
                            if (files != null && !string.IsNullOrEmpty(filemain))
                            {
                                files.Add(new FileItem(1)
                                {
                                    ID = _countID++,
                                    FileName = $"{docPrefix[(int)docType]}{document_name}_версия_ПО_{AppData.ShortVERSION()}.{docExtensions[(int)docType]}",
                                    FileInfo = new FileInfo(filemain)
                                });
                            }
                        }, null);
                    }
                }
                
                if (canseled)
                {
                    return;
                }

                if (docType == DocTypeEnum.GTD)
                {
                    BrokerDataClasses.GTD gTD = new BrokerDataClasses.GTD();
                    gTD.IsDataLoading = true;
                    gTD.IsLoadCurrencyList = false;
                    gTD.LoadFromFile(filemain);
                    gTD.IsDataLoading = false;
                    document = gTD;
                }
                else if (DocTypeEnum.TD == docType)
                {
                    TD obj = new TD();
                    obj.IsDataLoading = true;
                    obj.LoadFromFile(filemain);
                    obj.IsDataLoading = false;
                    document = obj;
                }
                else if (DocTypeEnum.CashBlock == docType)
                {
                    ActDoc actDoc = new ActDoc();
                    actDoc.IsDataLoading = true;
                    actDoc.LoadFromFile(filemain);
                    actDoc.IsDataLoading = false;
                    document = actDoc;
                }
                if (canseled)
                {
                    return;
                }
                if (files_cash.All((FileItem s) => s.type != 2))
                {
                    sync.Post(delegate
                    {
                        TextBlock_progress_file.Text = "Печатная форма " + docPrefixRU[(int)docType] + " в PDF";
                    }, null);
                    if (docType != DocTypeEnum.GTD)
                    {
                        Dispatcher.Invoke(delegate
                        {
                            CreateMainDocument(document);
                        });
                    }
                    else
                    {
                        CreateMainDocument(document);
                    }
                }
                GC.Collect();
                if (docType == DocTypeEnum.GTD && SendTypeEnum.Buh == _sendType)
                {
                    sync.Post(delegate
                    {
                        TextBlock_progress_file.Text = "отчет бухгалтера pdf";
                    }, null);
                    if (files_cash.All((FileItem s) => s.type != 4))
                    {
                        BuhReport buhReport = new BuhReport(document as BrokerDataClasses.GTD);
                        List<VisualPage> list = buhReport.GetDocument().VisualTemplates.SelectMany((VisualTemplate s) => s.Pages).ToList();
                        buhpdf = Path.GetTempFileName();
                        DoPdf(list, buhpdf);
                        sync.Post(delegate
                        {
                            if (files != null)
                            {
                                files.Add(new FileItem(4)
                                {
                                    ID = _countID++,
                                    FileName = $"PDF отчет бухгалтеру DT {document_num_id.Replace("/", "")} ТС-{(_fData as BrokerDataClasses.GTD)?.g12:0.###}.pdf",
                                    FileInfo = new FileInfo(buhpdf),
                                    CanDelete = false
                                });
                            }
                        }, null);
                    }
                }
                if (canseled)
                {
                    return;
                }

                if (docType == DocTypeEnum.GTD && _sendType == SendTypeEnum.Email)
                {
                    if (files_cash.All((FileItem s) => s.type != 5))
                    {
                        sync.Post(delegate
                        {
                            TextBlock_progress_file.Text = "Информационный лист pdf";
                        }, null);
                        PrintGtd_DeclarantInfo printGtd_DeclarantInfo = new PrintGtd_DeclarantInfo(document as BrokerDataClasses.GTD);
                        string infopagepdf = Path.GetTempFileName();
                        DoPdf(printGtd_DeclarantInfo.GetDocument().VisualTemplates.SelectMany((VisualTemplate s) => s.Pages).ToList(), infopagepdf);
                        sync.Post(delegate
                        {
                            if (files != null)
                            {
                                files.Add(new FileItem(5)
                                {
                                    ID = _countID++,
                                    FileName = "информационный_лист_DT_" + document_num_id.Replace("/", "") + ".pdf",
                                    FileInfo = new FileInfo(infopagepdf),
                                    CanDelete = true
                                });
                            }
                        }, null);
                    }
                }
                if (canseled)
                {
                    return;
                }
                GC.Collect();
                if (docType == DocTypeEnum.GTD && SendTypeEnum.Buh == _sendType)
                {
                    if (files_cash.All((FileItem s) => s.type != 3))
                    {
                        sync.Post(delegate
                        {
                            TextBlock_progress_file.Text = "отчет бухгалтеру sbuh";
                        }, null);
                        Assembly executingAssembly = Assembly.GetExecutingAssembly();
                        string location = executingAssembly.Location;
                        string directoryName = Path.GetDirectoryName(location) + "\\";
                        string xMLTemplate = directoryName + "Templates\\dt_buh_otchet.xml";
                        string tempfile = Path.GetTempFileName();
                        ElDocSave elDocSave = new ElDocSave();
                        elDocSave.XMLTemplate = xMLTemplate;
                        BrokerDataClasses.GTD gTD = document as BrokerDataClasses.GTD;
                        if (gTD != null)
                        {
                            gTD.El_IsMakingBuhReportElCopy = true;
                            List<Sector.Core.SaveObject> saveObjects = new List<Sector.Core.SaveObject>() { gTD };
                            try
                            {
                                using (GTDGoody.SbuhMarkingExportScope.Begin(saveObjects))
                                {
                                    elDocSave.CreateDocument(saveObjects, tempfile, false, 1);
                                }
                            }
                            finally
                            {
                                gTD.El_IsMakingBuhReportElCopy = false;
                            }
                        }
                        sync.Post(delegate
                        {
                            if (files != null)
                            {
                                files.Add(new FileItem(3)
                                {
                                    ID = _countID++,
                                    FileName = "SBUH отчет бухгалтеру DT " + (_fData as BrokerDataClasses.GTD)?.gA.StringValue.Replace("/", "-") + ".sbuh",
                                    FileInfo = new FileInfo(tempfile),
                                    CanDelete = false
                                });
                            }
                        }, null);
                    }
                }
                if (docType == DocTypeEnum.GTD && SendTypeEnum.FreeStore == _sendType)
                {
                    if (files_cash.All((FileItem s) => s.type != 6))
                    {
                        sync.Post(delegate
                        {
                            TextBlock_progress_file.Text = "Отчет для Свободного склада";
                        }, null);
                        string tempfile2 = Path.GetTempFileName();
                        if (_fData is BrokerDataClasses.GTD gTD2)
                        {
                            if (!gTD2.SaveFreeStoreFile(tempfile2).Wait(200000))
                            {
                                throw new Exception("Не удается сформировать документ (превышено время на создание файла).\n Добавление файлов прервано.\n Попробуйте перезагрузить компьютер.");
                            }
                        }
                        sync.Post(delegate
                        {
                            if (files != null)
                            {
                                files.Add(new FileItem(6)
                                {
                                    ID = _countID++,
                                    FileName = "Отчет для Свободного склада " + (_fData as BrokerDataClasses.GTD)?.GetNumID() + ".cc",
                                    FileInfo = new FileInfo(tempfile2),
                                    CanDelete = false
                                });
                            }
                        }, null);
                    }
                }
            }
            catch (Exception ex)
            {
                sync.Post(delegate
                {
                    System.Windows.MessageBox.Show("При формировании файлов возникли ошибки: " + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }, null);
            }
            finally
            {
                if (!canseled)
                {
                    sync.Post(delegate
                    {
                        working = false;
                        if (StackPanel_wait != null)
                        {
                            StackPanel_wait.Visibility = Visibility.Hidden;
                        }
                        if (Button_send != null)
                        {
                            Button_send.IsEnabled = true;
                        }
                        WorkFinish();
                    }, null);
                }
            }
        }

        private void WorkFinish()
        {
            if (_autoSendMode)
            {
                ButtonSend_click(Button_send, null);
            }
        }

        private async void ButtonSend_click(object sender, RoutedEventArgs e)
        {
            List<FileItem> flist = files.Where((FileItem s) => s.FileInfo.Length < 20100000).ToList();
            if (!flist.Any())
            {
                System.Windows.MessageBox.Show("Отсутствуют файлы подходящего размера (менее 20 МБ) для отправки", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                if (_autoSendMode)
                {
                    Close();
                    return;
                }
                return;
            }
            TextEdit_phones.DoValidate();
            TextEdit_emails.DoValidate();
            TextEdit_email.DoValidate();
            TextEdit_message.DoValidate();
            if (!_autoSendMode && (TextEdit_email.ValidationError?.ErrorType == DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical || TextEdit_message.ValidationError?.ErrorType == DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical || TextEdit_phones.ValidationError?.ErrorType == DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical || TextEdit_emails.ValidationError?.ErrorType == DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical))
            {
                return;
            }
            if (sender is Button)
            {
                ((Button)sender).IsEnabled = false;
            }
            btn_cns.IsEnabled = false;
            DoEvents();
            SaveContacts();
            string item = TextEdit_sender.Text + "  тел. " + TextEdit_phones.Text + " email " + TextEdit_emails.Text;
            List<string> msg = new List<string> { TextEdit_message.Text, item };
            bool isforsupport = _sendType == SendTypeEnum.Sector;
            string sendemail = (isforsupport ? "support@vendor.example" : TextEdit_email.Text);
            string text;
            if (isforsupport)
            {
                string message = (string.IsNullOrEmpty(TextEdit_message.Text) || TextEdit_message.Text.Length <= 200) ? (TextEdit_message.Text ?? "") : TextEdit_message.Text.Substring(0, 200);
                text = TextBlock_subjectNumDT.Text + " " + message;
            }
            else
            {
                text = TextBlock_subjectNumDT.Text + TextBlock_subjectNumDT_2.Text;
            }
            string replyto_email = TextEdit_emails.Text;
            string reply_name = TextEdit_sender.Text;
            if (string.IsNullOrEmpty(replyto_email))
            {
                replyto_email = "support@vendor.example";
                reply_name = "Команда Support Desk";
            }
            Storyboard animation_rotate_msg = (Storyboard)Resources["Storyboard_msgrotate"];
            Storyboard storyboard_move = (Storyboard)Resources["Storyboard_Rect_move_to_button"];
            bool isErrorDuringSend = false;
            string documentId = "";
            string documentRef = "";
            await Task.Factory.StartNew(delegate
            {
                try
                {
                    BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogText("entering 'Task.Factory.StartNew'");
                    Sender.Client.ShareClient shareClient = new Sender.Client.ShareClient("https://share.vendor.example/", AppData.ActiveKeyNum, document_num_id, isforsupport);
                    if (shareClient.Login("<share-login>", "<share-password>"))
                    {
                        BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogText("authentication successfull");
                        foreach (FileItem item2 in flist)
                        {
                            shareClient.AddAttacheFileWithName(item2.FileInfo, item2.FileName, "application/octet-stream");
                        }
                        BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogText("attempting to send mail...");
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        bool flag = shareClient.SendPackage(sendemail, _org_name, text, msg, documentId, documentRef, replyto_email, reply_name);
                        sw.Stop();
                        if (flag)
                        {
                            BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogText("... mail has been sent (took: '" + sw.ElapsedMilliseconds.ToString() + "' ms)");
                        }
                        else
                        {
                            BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogText("attempt failed... status code other than 200 was returned (took: '" + sw.ElapsedMilliseconds.ToString() + "'");
                            isErrorDuringSend = true;
                            return new Exception("Не удалось отправить пакет.");
                        }
                    }
                    else
                    {
                        isErrorDuringSend = true;
                        return new Exception("Не удалось выполнить вход на сервер отправки.");
                    }
                }
                catch (Exception ex)
                {
                    isErrorDuringSend = true;
                    return ex;
                }
                return null;
            }).ContinueWith(delegate (Task<Exception> task)
            {
                btn_cns.IsEnabled = true;
                animation_rotate_msg?.Stop();
                if (task.Result != null)
                {
                    SendErrorWindow.ShowError("Ошибка отправки", task.Result, this);
                    if (sender is Button)
                    {
                        ((Button)sender).IsEnabled = true;
                    }
                }
                else
                {
                    StackPanel_done.Visibility = Visibility.Visible;
                    if (docType == DocTypeEnum.CashBlock && _sendType == SendTypeEnum.Email)
                    {
                        CashBlockMetricsService.Action("send", "email");
                    }
                }
                string text2 = string.Empty;
                if (isErrorDuringSend)
                {
                    text2 = "_share_exception";
                }
                else
                {
                    switch (_sendType)
                    {
                        case SendTypeEnum.Sector:
                            text2 += "SendDTtoSector3";
                            break;
                        case SendTypeEnum.Buh:
                            text2 += "SendDTtoBuh";
                            break;
                        case SendTypeEnum.Email:
                            text2 += "SendDTtoEmail";
                            break;
                        case SendTypeEnum.FreeStore:
                            text2 += "SendFreeStoretoEmail";
                            break;
                    }
                }
                CommonLib.Services.Metrics.Inc(text2);
                if (_autoSendMode)
                {
                    Close();
                }
            }, uiScheduler);
            animation_rotate_msg?.Begin();
            if (!_autoSendMode)
            {
                storyboard_move?.Begin();
            }
        }

        private void SaveContacts()
        {
            DoEvents();
            try
            {
                if (!string.IsNullOrEmpty(org_bin) && sved.List.Count > 0)
                {
                    sprParticipantsVEDRec sprParticipantsVEDRec = sved.List.Cast<sprParticipantsVEDRec>().FirstOrDefault((sprParticipantsVEDRec s) => s.BIN == org_bin);
                    if (sprParticipantsVEDRec != null)
                    {
                        switch (_sendType)
                        {
                            case SendTypeEnum.Buh:
                                if (string.IsNullOrEmpty(sprParticipantsVEDRec.Address.Contacts.Contact_buh_EmailsStr))
                                {
                                    sprParticipantsVEDRec.Address.Contacts.Contact_buh_EmailsStr = TextEdit_email.Text;
                                    sprParticipantsVEDRec.Save();
                                }
                                break;
                            case SendTypeEnum.Email:
                            case SendTypeEnum.FreeStore:
                                if (string.IsNullOrEmpty(sprParticipantsVEDRec.Address.Contacts.ContactEmailsStr))
                                {
                                    sprParticipantsVEDRec.Address.Contacts.ContactEmailsStr = TextEdit_email.Text;
                                    sprParticipantsVEDRec.Save();
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Не удалось обновить справочник участников ВЭД. \nОшибка: " + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void LookUpEditBase_OnSelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            UpdateState();
            TextEdit_phones.DoValidate();
            TextEdit_emails.DoValidate();
            TextEdit_email.DoValidate();
            TextEdit_message.DoValidate();
            TextEdit_email.Visibility = ((_sendType != SendTypeEnum.Sector) ? Visibility.Visible : Visibility.Hidden);
            ResetDoneState();
            DoFilesRun();
            if (_sendType == SendTypeEnum.Sector)
            {
                TextEdit_message.Focus();
            }
        }

        private void ResetDoneState()
        {
            if (!working)
            {
                Button_send.IsEnabled = true;
            }
            StackPanel_done.Visibility = Visibility.Hidden;
        }

        private void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate
            {
            });
        }

        private void Hyperlink_itemDelete_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink hyperlink && hyperlink.Tag is FileItem item)
            {
                files.Remove(item);
            }
        }

        private void Hyperlink_AddFile_OnClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
                if (fileInfo.Length > 20100000)
                {
                    System.Windows.MessageBox.Show("Прикрепить можно только файл размером не более 20МБ", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (prohibitExt.Contains(fileInfo.Extension.ToLower()))
                {
                    System.Windows.MessageBox.Show("Файл данного типа нельзя прикрепить к письму", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    files.Add(new FileItem(0)
                    {
                        ID = _countID++,
                        FileName = openFileDialog.SafeFileName,
                        FileInfo = fileInfo
                    });
                }
            }
        }

        private void TextEdit_email_OnValidate(object sender, ValidationEventArgs e)
        {
            if (_sendType != SendTypeEnum.Sector && !(e.Value?.ToString().Length > 4))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Поле обязательно для заполнения";
            }
        }

        private void TextEdit_message_OnValidate(object sender, ValidationEventArgs e)
        {
            if (_sendType == SendTypeEnum.Sector && !(e.Value?.ToString().Length > 4))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Поле обязательно для заполнения, опишите проблему";
            }
        }

        private void TextEdit_phones_OnValidate(object sender, ValidationEventArgs e)
        {
            if (_sendType == SendTypeEnum.Sector && !(e.Value?.ToString().Length > 3) && TextEdit_emails.Text.Length <= 3)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Телефон или email должны быть указаны";
                return;
            }
            if (TextEdit_emails.ValidationError?.ErrorType == DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical)
            {
                TextEdit_emails.DoValidate();
            }
        }

        private void TextEdit_emails_OnValidate(object sender, ValidationEventArgs e)
        {
            if (_sendType == SendTypeEnum.Sector && !(e.Value?.ToString().Length > 3) && TextEdit_phones.Text.Length <= 3)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Телефон или email должны быть указаны";
            }
        }

        private void TextEdit_email_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            ResetDoneState();
        }

        private void TextBlock_subjectNumDT_2_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            ResetDoneState();
        }

        private void TextEdit_message_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            ResetDoneState();
        }

        private void TextEdit_sender_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            ResetDoneState();
        }

        private void TextEdit_sender_OnValidate(object sender, ValidationEventArgs e)
        {
            if (_sendType == SendTypeEnum.Sector && !(e.Value?.ToString().Length > 4))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Поле обязательно для заполнения";
            }
        }

        private void CheckEdit_buhAutoSend_OnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                sprParticipantsVEDRec sprParticipantsVEDRec = sved.List.Cast<sprParticipantsVEDRec>().FirstOrDefault((sprParticipantsVEDRec s) => s.BIN == org_bin);
                if (sprParticipantsVEDRec != null)
                {
                    if (sprParticipantsVEDRec.BuhAutoSend != CheckEdit_buhAutoSend.IsChecked)
                    {
                        sprParticipantsVEDRec.BuhAutoSend = CheckEdit_buhAutoSend.IsChecked == true;
                        sprParticipantsVEDRec.Save();
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("В справочнике Участников ВЭД не найдена запись по БИН гр " + ((docType == DocTypeEnum.GTD) ? "14" : "2") + ".\nВначале необходимо добавить участника в справочник!", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    CheckEdit_buhAutoSend.EditValue = false;
                }
            }
            catch (Exception)
            {
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!_contentLoaded)
            {
                _contentLoaded = true;
                Uri resourceLocator = new Uri("/Broker;component/senddt_toserver_win.xaml", UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    Grid_content = (Grid)target;
                    break;
                case 2:
                    ComboBoxEdit_OperationType = (ComboBoxEdit)target;
                    ComboBoxEdit_OperationType.SelectedIndexChanged += LookUpEditBase_OnSelectedIndexChanged;
                    break;
                case 3:
                    BoxEditItem_other = (ComboBoxEditItem)target;
                    break;
                case 4:
                    BoxEditItem_sector3 = (ComboBoxEditItem)target;
                    break;
                case 5:
                    BoxEditItem_buh = (ComboBoxEditItem)target;
                    break;
                case 6:
                    BoxEditItem_freestore = (ComboBoxEditItem)target;
                    break;
                case 7:
                    TextEdit_email = (EMailEdit)target;
                    TextEdit_email.Validate += TextEdit_email_OnValidate;
                    TextEdit_email.EditValueChanged += TextEdit_email_OnEditValueChanged;
                    break;
                case 8:
                    TextBlock_subjectNumDT = (TextBlock)target;
                    break;
                case 9:
                    TextBlock_subjectNumDT_2 = (TextEdit)target;
                    TextBlock_subjectNumDT_2.EditValueChanged += TextBlock_subjectNumDT_2_OnEditValueChanged;
                    break;
                case 10:
                    TextEdit_message = (TextEdit)target;
                    TextEdit_message.Validate += TextEdit_message_OnValidate;
                    TextEdit_message.EditValueChanged += TextEdit_message_OnEditValueChanged;
                    break;
                case 11:
                    TextEdit_sender = (TextEdit)target;
                    TextEdit_sender.EditValueChanged += TextEdit_sender_OnEditValueChanged;
                    TextEdit_sender.Validate += TextEdit_sender_OnValidate;
                    break;
                case 12:
                    TextEdit_phones = (TextEdit)target;
                    TextEdit_phones.Validate += TextEdit_phones_OnValidate;
                    break;
                case 13:
                    TextEdit_emails = (EMailEdit)target;
                    TextEdit_emails.Validate += TextEdit_emails_OnValidate;
                    break;
                case 14:
                    CheckEdit_buhAutoSend = (CheckEdit)target;
                    CheckEdit_buhAutoSend.EditValueChanged += CheckEdit_buhAutoSend_OnChecked;
                    break;
                case 15:
                    ListBoxEdit_files = (ListBoxEdit)target;
                    break;
                case 17:
                    ((Hyperlink)target).Click += Hyperlink_AddFile_OnClick;
                    break;
                case 18:
                    Button_send = (Button)target;
                    Button_send.Click += ButtonSend_click;
                    break;
                case 19:
                    PRG_TB_M = (TextBlock)target;
                    break;
                case 20:
                    btn_cns = (Button)target;
                    break;
                case 21:
                    StackPanel_wait = (StackPanel)target;
                    break;
                case 22:
                    TextBlock_progress_file = (TextBlock)target;
                    break;
                case 23:
                    StackPanel_done = (StackPanel)target;
                    break;
                case 24:
                    Rectangle_prg_mirror = (Rectangle)target;
                    break;
                case 25:
                    Grid_over_automode = (Grid)target;
                    break;
                default:
                    _contentLoaded = true;
                    break;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IStyleConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 16)
            {
                ((Hyperlink)target).Click += Hyperlink_itemDelete_OnClick;
            }
        }
    }
}
