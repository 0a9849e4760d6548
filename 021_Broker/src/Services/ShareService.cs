/*
 * Builds the files for a customs document, uploads them to the cloud and creates a share ticket
 * for them, reporting progress through events. ShareGTD and ShareGTDToBuh first save or sync the
 * declaration. Each Share method then starts a background consumer task that takes ShareFileInfo
 * items from a ConcurrentQueue, while the method itself generates the files and enqueues them one
 * by one. For each item the consumer requests an upload URL, uploads the bytes with their SHA-256,
 * disposes the stream and accepts the file. File contents come from two kinds of helper: XML saves
 * go through temporary files into MemoryStreams, and WPF print pages are converted through an
 * in-memory XPS package into a PDF with a PNG preview of the first page. After the producer clears
 * isSending and the consumer has drained the queue, the collected ids go to CreateTicket, and the
 * ticket is either opened on the portal or emailed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using BrokerDataClasses;
using BrokerDataClasses.CashBlock;
using BrokerDataClasses.DocCloud.Helpers;
using BrokerDataClasses.DocCloud.Models;
using BrokerDataClasses.DocCloud.Services;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using BrokerDataClasses.Transit;
using Core;
using PdfSharp.Xps;
using RepoLibrary;
using Sector.Core;
using STS.Info;

namespace Broker.Services
{
    using GTD = BrokerDataClasses.GTD;
    using KDTKTS = BrokerDataClasses.KDTKTS.KDTKTS;
    using PGC = BrokerDataClasses.PaymentGuaranteeCalculation.PGC;

    /// <summary>
    /// Each Share call keeps its queue, file id list, flag and resolved services in locals. State
    /// and PercentCompleted are the only instance members written during a call, and the sync
    /// service is the only injected dependency.
    /// </summary>
    public class ShareService
    {
        /// <summary>
        /// Used only when AppData.IsAuthorized is true. Otherwise the declaration is saved directly
        /// through the scope's ICloudService.
        /// </summary>
        private readonly DeclarationSyncService _declarationSyncService;

        /// <summary>
        /// One file waiting for upload. The producer creates the stream, and ownership passes to
        /// the queue. The consumer disposes the stream after uploading it. Any item still queued
        /// when the upload task ends is disposed by the draining loop in the Share method.
        /// </summary>
        private class ShareFileInfo
        {
            public Stream Stream { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }
            /// <summary>
            /// Raw SHA-256 digest of the stream, from HashHelper.GetSha256. It is sent as hex when
            /// the upload URL is requested and as Base64 together with the upload.
            /// </summary>
            public byte[] SHA256 { get; set; }
        }

        /// <summary>
        /// Label of the latest step. It is set together with PercentCompleted just before
        /// StateChanged fires, so handlers read both properties inside the handler.
        /// </summary>
        public string State { get; private set; }
        /// <summary>
        /// Whole-number percent from CalcPercent, or a literal 100 once the ticket step is
        /// reported.
        /// </summary>
        public int PercentCompleted { get; private set; }

        /// <summary>
        /// Carries empty EventArgs. The progress data lives on State and PercentCompleted, which
        /// are already updated when this fires.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Raised only by ShareGTD and ShareGTDToBuh, right before the declaration is synced or
        /// saved. ShareTransit and ShareAct raise none of the three sync events.
        /// </summary>
        public event EventHandler SyncBegan;
        /// <summary>
        /// Receives the exception thrown while saving the declaration. The Share method then
        /// rethrows it, so no file generation or upload starts.
        /// </summary>
        public event System.IO.ErrorEventHandler SyncFailed;
        /// <summary>
        /// Raised after the save succeeds and before any file is generated, so it does not mean the
        /// upload is done.
        /// </summary>
        public event EventHandler SyncCompleted;

        /// <summary>
        /// Per-call services such as ICloudService and IShareService are not injected here. Each
        /// Share method resolves them from its own container scope.
        /// </summary>
        public ShareService(DeclarationSyncService declarationSyncService)
        {
            _declarationSyncService = declarationSyncService;
        }

        /// <summary>
        /// Syncs the declaration, then produces between seven and nine files while the background
        /// task uploads them. It creates a DT ticket from the uploaded ids and opens the ticket's
        /// portal page. With totalStep 9 and no KDT or PGC record, the steps run 0, 11, 22, 33, 44,
        /// 55, then the info sheet at (int)(100f/9*6)=66, the ticket step at 77, and finally 100. A
        /// KDT or PGC file each add one step in between.
        /// </summary>
        public async System.Threading.Tasks.Task ShareGTD(GTD gtd, DeclarationSyncContext syncContext)
        {
            // Starting at -1 makes the first ++currentStep report step 0, which is 0 percent.
            var totalStep = 9;
            var currentStep = -1;

            // The upload task captures shareService from this scope. It is awaited before the
            // using block ends, so every upload runs while the scope is still open.
            using (var scope = Bootstrap.Container.CreateScope())
            {
                var cloudService = scope.Resolve<ICloudService>();
                var shareService = scope.Resolve<IShareService>();
                
                OnStateChanged("Формирование файлов", CalcPercent(++currentStep, totalStep));

                SyncBegan?.Invoke(this, EventArgs.Empty);

                try
                {
                    // Both paths save with DeclarationSaveAction.Update. The sync service also
                    // gets the caller's syncContext, while the unauthorised path passes only the
                    // declaration.
                    if (AppData.IsAuthorized)
                    {
                        await _declarationSyncService.SyncOverAction(gtd, syncContext, DeclarationSaveAction.Update);
                    }
                    else
                    {
                        await cloudService.SaveDeclaration(gtd, DeclarationSaveAction.Update);
                    }

                    SyncCompleted?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception exception)
                {
                    SyncFailed?.Invoke(this, new ErrorEventArgs(exception));
                    // Rethrowing keeps the original exception. Nothing has been queued or started
                    // at this point, so no streams need disposing.
                    throw;
                }

                // Hand-off between this method (the only producer) and the task below (the only
                // consumer). fileIdList is written only by the consumer and read only after the
                // task has been awaited.
                var queueSendToCloud = new ConcurrentQueue<ShareFileInfo>();
                var fileIdList = new List<Guid>();
                // Cleared after the last Enqueue. The consumer stops only when this is false and
                // the queue is empty, so everything enqueued before the flag drops still gets
                // uploaded.
                var isSending = true;

                // The consumer loop polls the queue and runs the upload sequence for each item,
                // one at a time. Any exception from a service call ends the task, and it surfaces
                // at the await further down.
                var taskSaveToCloud = System.Threading.Tasks.Task.Run(async () =>
                {
                    while (isSending || queueSendToCloud.Count > 0)
                    {
                        // While the producer is still building the next file, the loop waits 100
                        // ms instead of spinning.
                        if (queueSendToCloud.IsEmpty) await System.Threading.Tasks.Task.Delay(100);
                        else
                        {
                            // A false result just sends the loop round again to re-check the flag
                            // and the queue.
                            if (queueSendToCloud.TryDequeue(out var shareFileInfo))
                            {
                                // The request describes the file by name, content type, byte
                                // length and hex digest. Length is read here, before the stream is
                                // disposed below. The returned urlInfo supplies the target Url and
                                // the Id used for the ticket.
                                var urlInfo = await shareService.CreateFileUploadUrl(
                                    new TicketFileUploadInfo
                                    {
                                        FileName = shareFileInfo.FileName, 
                                        ContentType = shareFileInfo.ContentType,
                                        Length = shareFileInfo.Stream.Length,
                                        SHA256 = HashHelper.Sha256ToHex(shareFileInfo.SHA256)
                                    });

                                // The stream is uploaded to the returned Url, with the same digest
                                // passed in Base64 form.
                                await shareService.UploadS3File(urlInfo.Url, shareFileInfo.Stream, HashHelper.Sha256ToBase64(shareFileInfo.SHA256));
                                // With a single consumer, ids are added in enqueue order. This
                                // list becomes the ticket's file list.
                                fileIdList.Add(urlInfo.Id);
                                // The stream is disposed right after its upload, so each file's
                                // memory is released before later files finish.
                                shareFileInfo.Stream.Dispose();

                                // The file is confirmed by its id. The id is already in fileIdList
                                // if this call throws.
                                await shareService.AcceptFile(urlInfo.Id);
                            }
                        }
                    }
                });

                // The first file is the declaration in XD3 form, produced through a temporary
                // file.
                OnStateChanged("Компоновка и сжатие", CalcPercent(++currentStep, totalStep));

                var gtdXD3Stream = await GetGTDXD3Stream(gtd);
                // The name embeds GetNumID and AppData.ShortVERSION, so shares made by different
                // program versions produce different names.
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdXD3Stream, 
                    FileName = $"DT_{gtd.GetNumID()}_version_{AppData.ShortVERSION()}.xd3",
                    ContentType = "gtd/xd3",
                    SHA256 = HashHelper.GetSha256(gtdXD3Stream)
                });

                OnStateChanged("Проверка форматов: CC", CalcPercent(++currentStep, totalStep));

                // Comes from SaveFreeStoreFile, again through a temporary file that is deleted
                // after reading.
                var gtdFreeStoreStream = await GetGTDFreeStoreStream(gtd);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdFreeStoreStream, 
                    FileName = $"Отчет_для_Свободного_склада_{gtd.GetNumID()}.cc",
                    ContentType = "gtd/cc",
                    SHA256 = HashHelper.GetSha256(gtdFreeStoreStream)
                });
                
                OnStateChanged("Проверка форматов: SBUH", CalcPercent(++currentStep, totalStep));

                // The name uses gA.StringValue with every slash replaced by an underscore, because
                // a slash cannot appear in a file name; for example "1/2/3" becomes "1_2_3".
                var gtdSbuhStream = await GetGTDSbuhStream(gtd);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdSbuhStream, 
                    FileName = $"SBUH_отчет_бухгалтеру_DT_{gtd.gA.StringValue.Replace("/", "_")}.sbuh",
                    ContentType = "gtd/sbuh",
                    SHA256 = HashHelper.GetSha256(gtdSbuhStream)
                });
                
                OnStateChanged("Проверка форматов: PDF", CalcPercent(++currentStep, totalStep));

                // includeBuhReport is false here, because the accountant report is uploaded as its
                // own PDF in the next step. Only the PDF stream of this result is queued.
                var gtdPDF = GetGTDPDF(gtd, false);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdPDF.PdfStream, 
                    FileName = $"DT_{gtd.GetNumID()}.pdf",
                    ContentType = "gtd/pdf",
                    SHA256 = HashHelper.GetSha256(gtdPDF.PdfStream)
                });

                OnStateChanged("Проверка форматов: PDF", CalcPercent(++currentStep, totalStep));

                var gtdBuhReportPDF = GetGTDBuhReportPDF(gtd);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdBuhReportPDF.PdfStream, 
                    FileName = $"PDF_отчет_бухгалтеру_DT_{gtd.GetNumID()}.pdf",
                    ContentType = "gtd_buh/pdf",
                    SHA256 = HashHelper.GetSha256(gtdBuhReportPDF.PdfStream)
                });

                // GetKDT yields null when no record exists or loading fails, and then neither the
                // KDT step nor its percent is reported. Errors while printing are logged, and the
                // share continues without the KDT PDF.
                var kdt = await GetKDT(gtd);

                if (kdt != null)
                {
                    try
                    {
                        OnStateChanged("Проверка форматов: PDF", CalcPercent(++currentStep, totalStep));

                        var kdtPDF = GetKDTPDF(kdt);

                        if (kdtPDF != null)
                        {
                            queueSendToCloud.Enqueue(new ShareFileInfo
                            {
                                Stream = kdtPDF.PdfStream, 
                                FileName = $"KDT_{gtd.GetNumID()}.pdf",
                                ContentType = "kdt/pdf",
                                SHA256 = HashHelper.GetSha256(kdtPDF.PdfStream)
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        GTDService.Logger.GetLogger().LogException(ex);
                    }
                }

                // Same pattern as KDT. GetPGCPDF also returns null when the PGC has no print
                // goods, and then the step is reported but no file is queued.
                var pgc = await GetPGC(gtd);

                if (pgc != null)
                {
                    try
                    {
                        OnStateChanged("Проверка форматов: PDF", CalcPercent(++currentStep, totalStep));

                        var pgcPDF = GetPGCPDF(pgc);

                        if (pgcPDF != null)
                        {
                            queueSendToCloud.Enqueue(new ShareFileInfo
                            {
                                Stream = pgcPDF.PdfStream, 
                                FileName = $"PGC_{gtd.GetNumID()}.pdf",
                                ContentType = "pgc/pdf",
                                SHA256 = HashHelper.GetSha256(pgcPDF.PdfStream)
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        GTDService.Logger.GetLogger().LogException(ex);
                    }
                }

                OnStateChanged("Генерация печатной формы, подготовка информационного листа", CalcPercent(++currentStep, totalStep));

                var gtdInfoPDF = GetGTDInfoPDF(gtd);
                // This is the only file in ShareGTD whose PNG preview is also uploaded. The name
                // formats gtd.g12 with "0.###", which keeps at most three decimals, so 12.5000
                // becomes 12.5 and 3.14159 becomes 3.142.
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdInfoPDF.PdfStream, 
                    FileName = $"Информационный_лист_DT_{gtd.GetNumID()}_ТС_{gtd.g12:0.###}.pdf",
                    ContentType = "gtd_info/pdf",
                    SHA256 = HashHelper.GetSha256(gtdInfoPDF.PdfStream)
                });

                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdInfoPDF.PreviewStream, 
                    FileName = $"gtd_info.png",
                    ContentType = "gtd_info/png",
                    SHA256 = HashHelper.GetSha256(gtdInfoPDF.PreviewStream)
                });

                // From here on no more items arrive, so the consumer exits once it has emptied the
                // queue.
                isSending = false;

                try
                {
                    // Rethrows any failure from the upload task, which skips ticket creation.
                    await taskSaveToCloud;
                }
                finally
                {
                    // Runs on both success and failure. After a failure, the items the consumer
                    // never reached are still queued, and their streams are disposed here. After
                    // success the queue is already empty.
                    while (queueSendToCloud.TryDequeue(out var fileInfo))
                    {
                        fileInfo.Stream.Dispose();
                    }
                }

                OnStateChanged("Создание формы отправки", CalcPercent(++currentStep, totalStep));

                // The || chain short-circuits, so the KDT and PGC queries run only while nothing
                // has been found yet. The flag is true if a DTS, KDT or PGC record exists for
                // gtd.ID.
                var areNearby = await IsDTSExists(gtd.ID) || await IsKDTExists(gtd.ID) || await IsPGCExists(gtd.ID);

                // The ticket ties the uploaded ids to the declaration's description, numeric id,
                // ID and DocumentCloudVersion. The ids must all be collected first, which is why
                // this comes after the await above.
                var ticketId = await shareService.CreateTicket(false, gtd.GetDescription(),
                    ShareDocumentType.DT, gtd.GetNumID(), gtd.ID, areNearby, gtd.DocumentCloudVersion, fileIdList.ToArray());

                // Forces 100 whatever number of optional steps ran.
                OnStateChanged("Создание формы отправки", 100);

                // Builds the ticket's page address under Urls.PortalUrl and passes it to
                // Process.Start.
                var ticket = $"{Urls.PortalUrl}/share/v2/{ticketId}";
                System.Diagnostics.Process.Start(ticket);
            }
        }

        /// <summary>
        /// Works like ShareGTD, with the same sync and the same events, but uploads only the SBUH
        /// file, the DT PDF, the accountant PDF and the info sheet with its preview. The ticket is
        /// then emailed through SendTicketToBuh instead of being opened. Since totalStep is 5 and
        /// every step is fixed, progress runs 0, 20, 40, 60, 80 and then 100.
        /// </summary>
        public async System.Threading.Tasks.Task ShareGTDToBuh(GTD gtd, DeclarationSyncContext syncContext, string email)
        {
            var totalStep = 5;
            var currentStep = -1;

            using (var scope = Bootstrap.Container.CreateScope())
            {
                var cloudService = scope.Resolve<ICloudService>();
                var shareService = scope.Resolve<IShareService>();   
                
                OnStateChanged("Формирование файлов", CalcPercent(++currentStep, totalStep));

                SyncBegan?.Invoke(this, EventArgs.Empty);

                try
                {
                    if (AppData.IsAuthorized)
                    {
                        await _declarationSyncService.SyncOverAction(gtd, syncContext, DeclarationSaveAction.Update);
                    }
                    else
                    {
                        await cloudService.SaveDeclaration(gtd, DeclarationSaveAction.Update);
                    }

                    SyncCompleted?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception exception)
                {
                    SyncFailed?.Invoke(this, new ErrorEventArgs(exception));
                    throw;
                }

                // Same queue, id list and flag scheme as in ShareGTD. The consumer below is an
                // identical upload loop.
                var queueSendToCloud = new ConcurrentQueue<ShareFileInfo>();
                var fileIdList = new List<Guid>();
                var isSending = true;

                var taskSaveToCloud = System.Threading.Tasks.Task.Run(async () =>
                {
                    while (isSending || queueSendToCloud.Count > 0)
                    {
                        if (queueSendToCloud.IsEmpty) await System.Threading.Tasks.Task.Delay(100);
                        else
                        {
                            if (queueSendToCloud.TryDequeue(out var shareFileInfo))
                            {
                                var urlInfo = await shareService.CreateFileUploadUrl(
                                    new TicketFileUploadInfo
                                    {
                                        FileName = shareFileInfo.FileName, 
                                        ContentType = shareFileInfo.ContentType,
                                        Length = shareFileInfo.Stream.Length,
                                        SHA256 = HashHelper.Sha256ToHex(shareFileInfo.SHA256)
                                    });

                                await shareService.UploadS3File(urlInfo.Url, shareFileInfo.Stream, HashHelper.Sha256ToBase64(shareFileInfo.SHA256));
                                fileIdList.Add(urlInfo.Id);
                                shareFileInfo.Stream.Dispose();

                                await shareService.AcceptFile(urlInfo.Id);
                            }
                        }
                    }
                });

                OnStateChanged("Проверка форматов: SBUH", CalcPercent(++currentStep, totalStep));
                var gtdSbuhStream = await GetGTDSbuhStream(gtd);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdSbuhStream, 
                    FileName = $"SBUH_отчет_бухгалтеру_DT_{gtd.gA.StringValue.Replace("/", "_")}.sbuh",
                    ContentType = "gtd/sbuh",
                    SHA256 = HashHelper.GetSha256(gtdSbuhStream)
                });
                
                OnStateChanged("Проверка форматов: PDF", CalcPercent(++currentStep, totalStep));
                var gtdPDF = GetGTDPDF(gtd, false);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdPDF.PdfStream, 
                    FileName = $"DT_{gtd.GetNumID()}.pdf",
                    ContentType = "gtd/pdf",
                    SHA256 = HashHelper.GetSha256(gtdPDF.PdfStream)
                });

                OnStateChanged("Проверка форматов: PDF", CalcPercent(++currentStep, totalStep));
                var gtdBuhReportPDF = GetGTDBuhReportPDF(gtd);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdBuhReportPDF.PdfStream, 
                    FileName = $"PDF_отчет_бухгалтеру_DT_{gtd.GetNumID()}.pdf",
                    ContentType = "gtd_buh/pdf",
                    SHA256 = HashHelper.GetSha256(gtdBuhReportPDF.PdfStream)
                });

                OnStateChanged("Генерация печатной формы, подготовка информационного листа", CalcPercent(++currentStep, totalStep));
                var gtdInfoPDF = GetGTDInfoPDF(gtd);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdInfoPDF.PdfStream, 
                    FileName = $"Информационный_лист_DT_{gtd.GetNumID()}_ТС_{gtd.g12:0.###}.pdf",
                    ContentType = "gtd_info/pdf",
                    SHA256 = HashHelper.GetSha256(gtdInfoPDF.PdfStream)
                });
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = gtdInfoPDF.PreviewStream, 
                    FileName = $"gtd_info.png",
                    ContentType = "gtd_info/png",
                    SHA256 = HashHelper.GetSha256(gtdInfoPDF.PreviewStream)
                });
                
                // Lets the consumer finish after the remaining items.
                isSending = false;
                
                try
                {
                    await taskSaveToCloud;
                }
                finally
                {
                    // Disposes whatever the consumer left behind when the upload task failed.
                    while (queueSendToCloud.TryDequeue(out var fileInfo))
                    {
                        fileInfo.Stream.Dispose();
                    }
                }

                // No existence check is made for this ticket: the areNearby argument is simply
                // false.
                var ticketId = await shareService.CreateTicket(false, gtd.GetDescription(),
                    ShareDocumentType.DT, gtd.GetNumID(), gtd.ID, false, gtd.DocumentCloudVersion, fileIdList.ToArray());

                OnStateChanged("Создание формы отправки", 100);
                
                // Runs only after the ticket exists. The 100 percent state has already been
                // reported at this point, so an email failure arrives after the progress is
                // complete.
                await shareService.SendTicketToBuh(ticketId, email);
            }
        }
        
        /// <summary>
        /// Shares a transit document without any save or sync, so none of the sync events fire. The
        /// PDF comes from the caller's printDocument rather than a fresh print. With totalStep 2,
        /// progress shows 0 for the XT3 file, 50 for the PDF, and CalcPercent(2,2)=100 at the
        /// ticket step.
        /// </summary>
        public async System.Threading.Tasks.Task ShareTransit(TD td, PrintDocument printDocument)
        {
            var totalStep = 2;
            var currentStep = -1;

            using (var scope = Bootstrap.Container.CreateScope())
            {
                var shareService = scope.Resolve<IShareService>();
                var queueSendToCloud = new ConcurrentQueue<ShareFileInfo>();
                var fileIdList = new List<Guid>();
                var isSending = true;

                // Upload consumer identical to the one in ShareGTD, scoped to this call's queue
                // and id list.
                var taskSaveToCloud = System.Threading.Tasks.Task.Run(async () =>
                {
                    while (isSending || queueSendToCloud.Count > 0)
                    {
                        if (queueSendToCloud.IsEmpty) await System.Threading.Tasks.Task.Delay(100);
                        else
                        {
                            if (queueSendToCloud.TryDequeue(out var shareFileInfo))
                            {
                                var urlInfo = await shareService.CreateFileUploadUrl(
                                    new TicketFileUploadInfo
                                    {
                                        FileName = shareFileInfo.FileName, 
                                        ContentType = shareFileInfo.ContentType,
                                        Length = shareFileInfo.Stream.Length,
                                        SHA256 = HashHelper.Sha256ToHex(shareFileInfo.SHA256)
                                    });

                                await shareService.UploadS3File(urlInfo.Url, shareFileInfo.Stream, HashHelper.Sha256ToBase64(shareFileInfo.SHA256));
                                fileIdList.Add(urlInfo.Id);
                                shareFileInfo.Stream.Dispose();

                                await shareService.AcceptFile(urlInfo.Id);
                            }
                        }
                    }
                });

                OnStateChanged("Компоновка и сжатие", CalcPercent(++currentStep, totalStep));
                var stream = await GetTransitXT3Stream(td);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = stream, 
                    FileName = $"TD_{td.GetNumID()}_version_{AppData.ShortVERSION()}.xt3",
                    ContentType = "td/xt3",
                    SHA256 = HashHelper.GetSha256(stream)
                });

                // The PDF and its PNG preview come from the same CreatePdf call, and both are
                // queued.
                OnStateChanged("Проверка форматов: PDF", CalcPercent(++currentStep, totalStep));
                var tdPdf = GetTransitPDF(printDocument);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = tdPdf.PdfStream, 
                    FileName = $"TD_{td.GetNumID()}.pdf",
                    ContentType = "td/pdf",
                    SHA256 = HashHelper.GetSha256(tdPdf.PdfStream)
                });
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = tdPdf.PreviewStream, 
                    FileName = $"td.png",
                    ContentType = "td/png",
                    SHA256 = HashHelper.GetSha256(tdPdf.PreviewStream)
                });

                // Ends production so the consumer can drain the queue and stop.
                isSending = false;
                
                try
                {
                    await taskSaveToCloud;
                }
                finally
                {
                    // Disposes any items left after a failed upload.
                    while (queueSendToCloud.TryDequeue(out var fileInfo))
                    {
                        fileInfo.Stream.Dispose();
                    }
                }

                OnStateChanged("Создание формы отправки", CalcPercent(++currentStep,totalStep));

                // Transit tickets carry no owner ID and use document version 0.
                var ticketId = await shareService.CreateTicket(false, td.GetDescription(), ShareDocumentType.TD, td.GetNumID(), null,
                    false, 0, fileIdList.ToArray());

                OnStateChanged("Создание формы отправки", 100);

                var ticket = $"{Urls.PortalUrl}/share/v2/{ticketId}";
                System.Diagnostics.Process.Start(ticket);
            }
        }

        /// <summary>
        /// Shares an act without any save or sync. The ESF and AWP XML files are optional. With
        /// totalStep 4, progress shows 0 for CB3 and 25 for the PDF. ESF and AWP each add a step
        /// when present. The ticket step then reports 100 with both, 75 with one and 50 with none.
        /// </summary>
        public async System.Threading.Tasks.Task ShareAct(ActDoc act)
        {
            var totalStep = 4;
            var currentStep = -1;

            using (var scope = Bootstrap.Container.CreateScope())
            {
                var shareService = scope.Resolve<IShareService>();
                var queueSendToCloud = new ConcurrentQueue<ShareFileInfo>();
                var fileIdList = new List<Guid>();
                var isSending = true;

                // Same upload consumer as the other Share methods.
                var taskSaveToCloud = System.Threading.Tasks.Task.Run(async () =>
                {
                    while (isSending || queueSendToCloud.Count > 0)
                    {
                        if (queueSendToCloud.IsEmpty) await System.Threading.Tasks.Task.Delay(100);
                        else
                        {
                            if (queueSendToCloud.TryDequeue(out var shareFileInfo))
                            {
                                var urlInfo = await shareService.CreateFileUploadUrl(
                                    new TicketFileUploadInfo
                                    {
                                        FileName = shareFileInfo.FileName,
                                        ContentType = shareFileInfo.ContentType,
                                        Length = shareFileInfo.Stream.Length,
                                        SHA256 = HashHelper.Sha256ToHex(shareFileInfo.SHA256)
                                    });

                                await shareService.UploadS3File(urlInfo.Url, shareFileInfo.Stream, HashHelper.Sha256ToBase64(shareFileInfo.SHA256));
                                fileIdList.Add(urlInfo.Id);
                                shareFileInfo.Stream.Dispose();

                                await shareService.AcceptFile(urlInfo.Id);
                            }
                        }
                    }
                });

                // The first file is the act saved in CB3 form through a temporary file.
                OnStateChanged("Компоновка и сжатие", CalcPercent(++currentStep, totalStep));
                var stream = await GetActCB3Stream(act);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = stream, 
                    FileName = $"Акт_{act.GetNumID()}_версия_ПО_{AppData.ShortVERSION()}.cb3",
                    ContentType = "act/cb3",
                    SHA256 = HashHelper.GetSha256(stream)
                });

                OnStateChanged("Проверка форматов: PDF", CalcPercent(++currentStep, totalStep));
                var actPDF = GetActPDF(act);
                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = actPDF.PdfStream, 
                    FileName = $"Акт_{act.GetNumID()}.pdf",
                    ContentType = "act/pdf",
                    SHA256 = HashHelper.GetSha256(actPDF.PdfStream)
                });

                queueSendToCloud.Enqueue(new ShareFileInfo
                {
                    Stream = actPDF.PreviewStream, 
                    FileName = $"act.png",
                    ContentType = "act/png",
                    SHA256 = HashHelper.GetSha256(actPDF.PreviewStream)
                });
                
                // GetActEsfStream logs any failure and returns null. In that case the file and its
                // progress step are both skipped.
                var actESF = GetActEsfStream(act);
                if (actESF != null)
                {
                    OnStateChanged("Проверка форматов: XML", CalcPercent(++currentStep, totalStep));

                    queueSendToCloud.Enqueue(new ShareFileInfo
                    {
                        Stream = actESF,
                        FileName = $"ЭСФ_{act.GetNumID()}.xml",
                        ContentType = "act/sf",
                        SHA256 = HashHelper.GetSha256(actESF)
                    });
                }

                // The AWP export parses the act's XML again, independently of the ESF export, and
                // is skipped the same way when it returns null.
                var actAwp = GetActAwpStream(act);
                if (actAwp != null)
                {
                    OnStateChanged("Проверка форматов: XML", CalcPercent(++currentStep, totalStep));

                    queueSendToCloud.Enqueue(new ShareFileInfo
                    {
                        Stream = actAwp,
                        FileName = $"АВР_{act.GetNumID()}.xml",
                        ContentType = "act/awp",
                        SHA256 = HashHelper.GetSha256(actAwp)
                    });
                }

                // All optional files have been decided by now, so production ends.
                isSending = false;

                try
                {
                    await taskSaveToCloud;
                }
                finally
                {
                    // Disposes any items left after a failed upload.
                    while (queueSendToCloud.TryDequeue(out var fileInfo))
                    {
                        fileInfo.Stream.Dispose();
                    }
                }

                OnStateChanged("Создание формы отправки", CalcPercent(++currentStep, totalStep));

                // Act tickets pass a null description, no owner ID and version 0.
                var ticketId = await shareService.CreateTicket(false, null, ShareDocumentType.Act, act.GetNumID(), null,
                    false, 0, fileIdList.ToArray());

                OnStateChanged("Создание формы отправки", 100);

                var ticket = $"{Urls.PortalUrl}/share/v2/{ticketId}";
                System.Diagnostics.Process.Start(ticket);
            }
        }

        /// <summary>
        /// Saves into a fresh temporary file name. The path returned by SaveToFileFromXmlProperties
        /// is read into memory and the file is deleted, so the caller gets a rewound MemoryStream.
        /// </summary>
        public async System.Threading.Tasks.Task<Stream> GetGTDXD3Stream(GTD gtd)
        {
            var xd3FileName = await gtd.SaveToFileFromXmlProperties(System.IO.Path.GetTempFileName(), true);
            return await GetMemoryStreamAndDeleteFile(xd3FileName);
        }

        /// <summary>
        /// Same temp-file round trip as the XD3 export, using SaveFreeStoreFile.
        /// </summary>
        public async System.Threading.Tasks.Task<Stream> GetGTDFreeStoreStream(GTD gtd)
        {
            var freeStoreFile = await gtd.SaveFreeStoreFile(System.IO.Path.GetTempFileName());
            return await GetMemoryStreamAndDeleteFile(freeStoreFile);
        }

        /// <summary>
        /// Runs the generation on the thread pool. The template is looked up under Templates next
        /// to the executing assembly, and ElDocSave writes the report into a temporary file, which
        /// is then read into memory and deleted.
        /// </summary>
        public async System.Threading.Tasks.Task<Stream> GetGTDSbuhStream(GTD gtd)
        {
            return await System.Threading.Tasks.Task.Run(async () =>
            {
                var file = System.Reflection.Assembly.GetExecutingAssembly().Location;
                var dirBroker = System.IO.Path.GetDirectoryName(file) + @"\";
                var templatePath = (dirBroker + @"Templates\dt_buh_otchet.xml");
                var sbuhFileName = System.IO.Path.GetTempFileName();

                var generator = new ElDocSave();
                generator.XMLTemplate = templatePath;

                var objs = new List<SaveObject> {gtd};

                // The flag is set on the declaration only for the duration of the report build.
                // The finally clears it even when CreateDocument throws.
                gtd.El_IsMakingBuhReportElCopy = true;

                try
                {
                    // The export scope wraps only CreateDocument, and it is disposed as soon as
                    // the document is written.
                    using (GTDGoody.SbuhMarkingExportScope.Begin(objs))
                        generator.CreateDocument(objs, sbuhFileName, false, 1, false, false, false);
                }
                finally
                {
                    gtd.El_IsMakingBuhReportElCopy = false;
                }
                
                return await GetMemoryStreamAndDeleteFile(sbuhFileName);
            });
        }

        /// <summary>
        /// Collects the pages of every visual template from gtd.Print(). When includeBuhReport is
        /// true, the BuhReport pages are appended after them in the same PDF. The result is null
        /// when no pages exist at all.
        /// </summary>
        public PdfAndPreview GetGTDPDF(GTD gtd, bool includeBuhReport)
        {
            var gtdPrintDocument = gtd.Print();
            var pages = gtdPrintDocument.VisualTemplates.SelectMany(x => x.Pages).ToList();

            if (includeBuhReport)
            {
                var buhReport = new BuhReport(gtd);
                var buhReportPrintDocument = buhReport.GetDocument();
                var buhReportPages = buhReportPrintDocument.VisualTemplates.SelectMany(s => s.Pages).ToList();
                pages.AddRange(buhReportPages);
            }

            return CreatePdf(pages);
        }

        /// <summary>
        /// Prints only the BuhReport pages. The result is null if the report has no pages.
        /// </summary>
        public PdfAndPreview GetGTDBuhReportPDF(GTD gtd)
        {
            var buhReport = new BuhReport(gtd);
            var buhReportPrintDocument = buhReport.GetDocument();
            var buhReportPages = buhReportPrintDocument.VisualTemplates.SelectMany(s => s.Pages).ToList();
            return CreatePdf(buhReportPages);
        }

        /// <summary>
        /// Prints the PrintGtd_DeclarantInfo document. Its PreviewStream is what ShareGTD uploads
        /// as the PNG preview.
        /// </summary>
        public PdfAndPreview GetGTDInfoPDF(GTD gtd)
        {
            var info = new PrintGtd_DeclarantInfo(gtd);
            var printDocument = info.GetDocument();
            var pages = printDocument.VisualTemplates.SelectMany(x => x.Pages).ToList();
            return CreatePdf(pages);
        }

        /// <summary>
        /// Converts the KDT's own print output. Exceptions propagate to the caller, which logs
        /// them.
        /// </summary>
        public PdfAndPreview GetKDTPDF(KDTKTS kdt)
        {
            var printDocument = kdt.Print();
            var pages = printDocument.VisualTemplates.SelectMany(x => x.Pages).ToList();
            return CreatePdf(pages);
        }
        
        /// <summary>
        /// Returns null without printing when GetPrintGoodys yields nothing. Callers treat null as
        /// "no PGC file".
        /// </summary>
        public PdfAndPreview GetPGCPDF(PGC pgc)
        {
            if (pgc.GetPrintGoodys().Any())
            {
                var printDocument = pgc.Print();
                var pages = printDocument.VisualTemplates.SelectMany(x => x.Pages).ToList();
                return CreatePdf(pages);
            }

            return null;
        }

        /// <summary>
        /// Same temp-file round trip as the XD3 export, applied to a transit document.
        /// </summary>
        public async System.Threading.Tasks.Task<Stream> GetTransitXT3Stream(TD td)
        {
            var xt3FileName = await td.SaveToFileFromXmlProperties(System.IO.Path.GetTempFileName(), true);
            return await GetMemoryStreamAndDeleteFile(xt3FileName);
        }

        /// <summary>
        /// Uses the caller's already built print document. Its pages are placed into new canvases
        /// by GetFixedDocumet.
        /// </summary>
        public PdfAndPreview GetTransitPDF(PrintDocument printDocument)
        {
            var pages = printDocument.VisualTemplates.SelectMany(x => x.Pages).ToList();
            return CreatePdf(pages);
        }

        /// <summary>
        /// Same temp-file round trip as the XD3 export, applied to an act.
        /// </summary>
        public async System.Threading.Tasks.Task<Stream> GetActCB3Stream(ActDoc act)
        {
            var cb3FileName = await act.SaveToFileFromXmlProperties(System.IO.Path.GetTempFileName(), true);
            return await GetMemoryStreamAndDeleteFile(cb3FileName);
        }

        /// <summary>
        /// The act's XMLProperties are wrapped in a Root element so LoadAct gets a single XML
        /// document. Any exception is logged and null is returned, which makes the ESF file
        /// optional. The caller owns the returned stream.
        /// </summary>
        public Stream GetActEsfStream(ActDoc act)
        {
            try
            {
                var import = new ImportSFtoXML();
                var xDocumentXml = $"<Root>{act.XMLProperties}</Root>";
                var actLoader = import.LoadAct(xDocumentXml);
                return import.GetESF_V2_Stream(actLoader, false);
            }
            catch (Exception ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Parses the act separately from GetActEsfStream, with the same Root wrapping and the same
        /// log-and-return-null handling.
        /// </summary>
        public Stream GetActAwpStream(ActDoc act)
        {
            try
            {
                var import = new ImportSFtoXML();
                var xDocumentXml = $"<Root>{act.XMLProperties}</Root>";
                var actLoader = import.LoadAct(xDocumentXml);
                return import.GetAwpStream(actLoader, false);
            }
            catch (Exception ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Prints the act and converts all of its template pages to PDF, together with a preview.
        /// </summary>
        public PdfAndPreview GetActPDF(ActDoc act)
        {
            var printDocument = act.Print();
            var pages = printDocument.VisualTemplates.SelectMany(x => x.Pages).ToList();
            return CreatePdf(pages);
        }
        
        /// <summary>
        /// Copies the whole file into a MemoryStream and then deletes the file. If opening or
        /// copying throws, the exception propagates before the delete and the file remains on disk.
        /// A failed delete is only logged. The caller owns the returned stream.
        /// </summary>
        private async System.Threading.Tasks.Task<Stream> GetMemoryStreamAndDeleteFile(string file)
        {
            var memoryStream = new MemoryStream();

            using (var fileStream = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                await fileStream.CopyToAsync(memoryStream);
            }

            // Rewinds the stream so hashing and uploading read from the first byte.
            memoryStream.Position = 0;

            try
            {
                System.IO.File.Delete(file);
            }
            catch (Exception ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
            }

            return memoryStream;
        }

        /// <summary>
        /// Returns null for a null or empty page list, and every other path here depends on that:
        /// CreatePreview reads page 0. The pages are laid out as a FixedDocument, written as XPS
        /// into memory and converted to PDF. A PNG of the first page is rendered from the same
        /// document.
        /// </summary>
        private PdfAndPreview CreatePdf(List<VisualPage> pages)
        {
            if (pages == null || pages.Count == 0) return null;
            var pdfStream = new MemoryStream();
            var document = GetFixedDocumet(pages);

            using (var xpsStream = new MemoryStream())
            {
                // FileMode.Create starts an empty package inside the MemoryStream. Both usings end
                // before the conversion, because disposing the package flushes its parts into
                // xpsStream.
                using (var xpsPackage = System.IO.Packaging.Package.Open(xpsStream, FileMode.Create))
                using (var xpsDocument = new XpsDocument(xpsPackage))
                {
                    var xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                    // Writes every page through the document's paginator into the XPS package.
                    xpsWriter.Write(document.DocumentPaginator);
                }

                // Converts the finished XPS bytes to PDF and writes them into pdfStream. The XPS
                // stream is discarded once the using ends.
                XpsConverter.Convert(xpsStream, pdfStream, false);
            }

            // Rewinds so the hash and upload start at the beginning of the PDF.
            pdfStream.Position = 0;

            var previewStream = CreatePreview(document);
            return new PdfAndPreview {PdfStream = pdfStream, PreviewStream = previewStream};
        }

        /// <summary>
        /// Renders only the first page to a PNG. The bitmap size is the page size truncated to int,
        /// at 96 DPI so one pixel equals one WPF unit; a 793.7 x 1122.5 page gives a 793 x 1122
        /// bitmap. Pbgra32 keeps an alpha channel. The encoded PNG goes into a MemoryStream that is
        /// rewound before return.
        /// </summary>
        private Stream CreatePreview(FixedDocument fixedDocument)
        {
            var stream = new MemoryStream();
            var paginator = fixedDocument.DocumentPaginator;
            var page = paginator.GetPage(0);
            
            var rtb = new RenderTargetBitmap(
                (int)page.Size.Width,
                (int)page.Size.Height,
                96d,
                96d,
                System.Windows.Media.PixelFormats.Pbgra32);

            rtb.Render(page.Visual);
            var image = new PngBitmapEncoder();
            image.Frames.Add(BitmapFrame.Create(rtb));
            image.Save(stream);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Wraps each VisualPage in its own FixedPage, sized to the VisualPage's Width and Height,
        /// with the page placed on a Canvas at left 20 and top 20. Each VisualPage becomes a child
        /// of the new Canvas. A WPF element can have only one parent, so pages already hosted in
        /// another container would make Children.Add throw.
        /// </summary>
        private FixedDocument GetFixedDocumet(List<VisualPage> pages)
        {
            var document = new FixedDocument();
            // Default page size for the paginator. Each FixedPage below still takes its own Width
            // and Height from its VisualPage.
            document.DocumentPaginator.PageSize = new System.Windows.Size(794, 1122);

            foreach (var page in pages)
            {
                var fixedPage = new FixedPage();
                fixedPage.Width = page.Width;
                fixedPage.Height = page.Height;

                var canvas = new Canvas();
                var pg = page;
                // Called before the page is added to the canvas.
                pg.UpdateHandlers();
                canvas.Children.Add(pg);
                
                Canvas.SetLeft(page, 20);
                Canvas.SetTop(page, 20);

                fixedPage.Children.Add(canvas);
                // PageContent receives its FixedPage through IAddChild, which is how its child is
                // set in code.
                var pageContent = new PageContent();
                ((IAddChild)pageContent).AddChild(fixedPage);
                document.Pages.Add(pageContent);
            }

            return document;
        }

        /// <summary>
        /// Finds the newest non-deleted KDT row owned by this declaration (OwnerType 1, DocTypeID
        /// 10, ordered by CreateDate descending) and loads it as a KDTKTS of type KDT1005. New GA
        /// and G54 objects are filled from gtd.gA and gtd.g50_g54 through Assign and attached to
        /// it. Any exception, from the query or the load, is logged and yields null, as does the
        /// case where no row is found.
        /// </summary>
        private async System.Threading.Tasks.Task<KDTKTS> GetKDT(GTD gtd)
        {
            try
            {
                var kdtId = Guid.Empty;
                var kdtExists = false;

                // The command runs on the shared MSSQLUtils connection, and gtd.ID is passed as
                // the OwnerID parameter.
                using (var command = MSSQLUtils.Connection.CreateCommand())
                {
                    command.CommandText = "select ID, IsDeleted, DocTypeID from KDT where OwnerType=1 and OwnerID=@OwnerID and IsDeleted=0 and DocTypeID=10 order by CreateDate desc";
                    command.Parameters.AddWithValue("OwnerID", gtd.ID);

                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        // Only the first row is read, and the ORDER BY makes it the most recent
                        // one.
                        if (reader.HasRows)
                        {
                            await reader.ReadAsync();
                            kdtId = (Guid) reader["ID"];
                            kdtExists = true;
                        }
                    }
                }

                if (kdtExists)
                {
                    var kdt = new KDTKTS(null, KDTType.KDT1005);
                    kdt.DT = gtd;
                    kdt.ID = kdtId;
                    // IsDataLoading stays true through Load, CalcResultListGb and the field
                    // assignments, and is cleared just before return. If anything throws in
                    // between, the object is dropped and null is returned.
                    kdt.IsDataLoading = true;
                    kdt.Load();
                    kdt.CalcResultListGb();

                    var ga = new GA();
                    ga.Assign(gtd.gA);
                    kdt.ElGADT = ga;

                    var g50G54 = new G54();
                    g50G54.Assign(gtd.g50_g54);
                    kdt.g50_g54_el = g50G54;

                    kdt.IsDataLoading = false;
                    return kdt;
                }
            }
            catch (Exception ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                return null;
            }

            return null;
        }
        
        /// <summary>
        /// Same lookup and load as GetKDT, but on the PGC table and without a DocTypeID filter. It
        /// is constructed with KDTType.KDT1005 and also receives copies filled from gA and g50_g54.
        /// Errors are logged and yield null.
        /// </summary>
        private async System.Threading.Tasks.Task<PGC> GetPGC(GTD gtd)
        {
            try
            {
                var pgcId = Guid.Empty;
                var pgcExists = false;

                using (var command = MSSQLUtils.Connection.CreateCommand())
                {
                    command.CommandText = "select ID, IsDeleted from PGC where OwnerType=1 and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc";
                    command.Parameters.AddWithValue("OwnerID", gtd.ID);

                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        // Only the first, newest row is used.
                        if (reader.HasRows)
                        {
                            await reader.ReadAsync();
                            pgcId = (Guid) reader["ID"];
                            pgcExists = true;
                        }
                    }
                }

                if (pgcExists)
                {
                    var pgc = new PGC(null, KDTType.KDT1005);
                    pgc.DT = gtd;
                    pgc.ID = pgcId;
                    // Loading flag held through Load and the assignments, as in GetKDT.
                    pgc.IsDataLoading = true;
                    pgc.Load();
                    pgc.CalcResultListGb();

                    var ga = new GA();
                    ga.Assign(gtd.gA);
                    pgc.ElGADT = ga;

                    var g50G54 = new G54();
                    g50G54.Assign(gtd.g50_g54);
                    pgc.g50_g54_el = g50G54;

                    pgc.IsDataLoading = false;
                    return pgc;
                }
            }
            catch (Exception ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
                return null;
            }

            return null;
        }

        public static async System.Threading.Tasks.Task<bool> IsDTSExists(Guid gtdId)
        {
            var parameters = new Dictionary<string,object>
            {
                {"@Owner", 1},
                {"@OwnerID", gtdId}
            };
            
            var id = await MSSQLUtils.GetSingleValueAsync("select ID from DTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", parameters);
            return id != null;
        }

        /// <summary>
        /// Returns null when no DTS row matches. Otherwise it writes an opening Root tag, the
        /// query's XMLProperties output as written by WriteCmdResult, and a closing Root tag into a
        /// UTF-8 MemoryStream, and returns what ZipUtils.ZipStream produces from it. The source
        /// stream and writer are disposed only after ZipStream has returned.
        /// </summary>
        public static async System.Threading.Tasks.Task<MemoryStream> GetDTSZipStream(Guid gtdId)
        {
            var parameters = new Dictionary<string,object>
            {
                {"@Owner", 1},
                {"@OwnerID", gtdId}
            };
            
            // The existence check here is synchronous, unlike IsDTSExists.
            var id = MSSQLUtils.GetSingleValue("select ID from DTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", parameters);

            if (id != null)
            {
                using (var stream = new MemoryStream())
                using (var writer = new StreamWriter(stream, System.Text.Encoding.UTF8))
                {
                    writer.Write("<Root>\r\n");
                    MSSQLUtils.WriteCmdResult("select XMLProperties from DTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", writer, parameters);
                    writer.Write("\r\n</Root>");
                    // StreamWriter buffers text, so without this flush ZipStream could read only
                    // part of the XML.
                    await writer.FlushAsync();

                    var zipStream = await ZipUtils.ZipStream(stream);
                    return zipStream;
                }
            }

            return null;
        }

        /// <summary>
        /// Same check as IsDTSExists against the KDT table, using OwnerType. Unlike GetKDT it
        /// applies no DocTypeID filter.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> IsKDTExists(Guid gtdId)
        {
            var parameters = new Dictionary<string,object>
            {
                {"@Owner", 1},
                {"@OwnerID", gtdId}
            };
            
            var id = await MSSQLUtils.GetSingleValueAsync("select ID from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", parameters);
            return id != null;
        }

        /// <summary>
        /// Same Root-wrapped, flushed and zipped export as GetDTSZipStream, built from KDT rows.
        /// Returns null when none match.
        /// </summary>
        public static async System.Threading.Tasks.Task<MemoryStream> GetKDTZipStream(Guid gtdId)
        {
            var parameters = new Dictionary<string,object>
            {
                {"@Owner", 1},
                {"@OwnerID", gtdId}
            };
            
            var id = MSSQLUtils.GetSingleValue("select ID from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", parameters);

            if (id != null)
            {
                using (var stream = new MemoryStream())
                using (var writer = new StreamWriter(stream, System.Text.Encoding.UTF8))
                {
                    writer.Write("<Root>\r\n");
                    MSSQLUtils.WriteCmdResult("select XMLProperties from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", writer, parameters);
                    writer.Write("\r\n</Root>");

                    // The flush ensures every written character is in the MemoryStream before
                    // zipping.
                    await writer.FlushAsync();

                    var zipStream = await ZipUtils.ZipStream(stream);
                    return zipStream;
                }
            }

            return null;
        }

        /// <summary>
        /// Same check as IsKDTExists against the PGC table.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> IsPGCExists(Guid gtdId)
        {
            var parameters = new Dictionary<string,object>
            {
                {"@Owner", 1},
                {"@OwnerID", gtdId}
            };
            
            var id = await MSSQLUtils.GetSingleValueAsync("select ID from PGC where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", parameters);
            return id != null;
        }

        /// <summary>
        /// Same Root-wrapped, flushed and zipped export as GetDTSZipStream, built from PGC rows.
        /// Returns null when none match.
        /// </summary>
        public static async System.Threading.Tasks.Task<MemoryStream> GetPGCZipStream(Guid gtdId)
        {
            var parameters = new Dictionary<string,object>
            {
                {"@Owner", 1},
                {"@OwnerID", gtdId}
            };
            
            var id = MSSQLUtils.GetSingleValue("select ID from PGC where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", parameters);

            if (id != null)
            {
                using (var stream = new MemoryStream())
                using (var writer = new StreamWriter(stream, System.Text.Encoding.UTF8))
                {
                    writer.Write("<Root>\r\n");
                    MSSQLUtils.WriteCmdResult("select XMLProperties from PGC where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", writer, parameters);
                    writer.Write("\r\n</Root>");

                    // The flush puts the buffered closing tag into the stream before zipping.
                    await writer.FlushAsync();

                    var zipStream = await ZipUtils.ZipStream(stream);
                    return zipStream;
                }
            }

            return null;
        }

        /// <summary>
        /// Computes 100f / totalStep * currentStep in float and truncates it toward zero with the
        /// int cast. For totalStep 9, step 1 gives 11.11, reported as 11, and step 3 gives 33. For
        /// totalStep 4, step 3 gives exactly 75.
        /// </summary>
        private int CalcPercent(int currentStep, int totalStep)
        {
            var step = (int) (100f / totalStep * currentStep);
            return step;
        }

        /// <summary>
        /// Overload that takes a step pair and converts it through CalcPercent.
        /// </summary>
        private void OnStateChanged(string state, int currentStep, int totalStep)
        {
            OnStateChanged(state, CalcPercent(currentStep, totalStep));
        }

        /// <summary>
        /// Updates State, then PercentCompleted, and then raises StateChanged synchronously. Every
        /// caller is in a Share method body and none is inside an upload loop, so progress is never
        /// reported from the consumer task.
        /// </summary>
        private void OnStateChanged(string state, int percentCompleted)
        {
            State = state;
            PercentCompleted = percentCompleted;
            StateChanged?.Invoke(this, new EventArgs());
        }
    }
}
