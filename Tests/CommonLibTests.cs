/*
 * Unit tests for the sign-in side of the program: the settings-import choice model driven by fake
 * profile syncs and a recording dialog service, one-shot parsing of restart data, recognising a
 * local database name, request/response and unsolicited messages over a pair of named pipes,
 * opening the catalogues on a freshly built SQLite image, and password checks for stored users.
 * Several tests change process-wide state, such as the Bootstrap container, the
 * PipeCommunicationService pipe names and handlers, and the AppData catalogue fields. Pipe and
 * catalogue state is stopped or reset in finally blocks, so those setup and cleanup steps have to
 * stay paired when a test is edited.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.Dialogs;
using Cat.Desktop.PipeCommunication;
using Cat.Desktop.SDK;
using CommonLib;
using CommonLib.NewLogin.Components;
using Microsoft.Data.Sqlite;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Unity;

namespace Tests
{
    [TestClass]
    public class CommonLibTests
    {
        /// <summary>
        /// Scriptable profile sync: a test sets IsChoicePending, fills Sources and flips
        /// FailTransfer, then reads Kept and Transferred to see whether the view model kept the
        /// current settings or transferred a source, and how many times.
        /// </summary>
        private sealed class ProfileSync : ISettingsProfileSync
        {
            /// <summary>
            /// Defaults to true, so a new instance counts as pending unless a test turns it off, as
            /// the first case does.
            /// </summary>
            public bool IsChoicePending { get; set; } = true;
            public SettingsSources Sources = new SettingsSources();
            public int Kept;
            public List<SettingsSource> Transferred = new List<SettingsSource>();
            /// <summary>
            /// When true, Transfer throws before recording the source, so Transferred only holds
            /// sources whose transfer succeeded.
            /// </summary>
            public bool FailTransfer;

            /// <summary>
            /// Hands out the same Sources instance every time, so sources added to it after
            /// construction are what the view model sees.
            /// </summary>
            public Task<SettingsSources> GetSources() => Task.FromResult(Sources);

            public void KeepCurrentSettings() => Kept++;

            public Task Transfer(SettingsSource source)
            {
                if (FailTransfer)
                    throw new IOException("нет доступа");
                Transferred.Add(source);
                return Task.CompletedTask;
            }

            /// <summary>
            /// Sign-in always succeeds; none of these tests depend on it.
            /// </summary>
            public Task<bool> SignIn(Guid userId, string bin, bool isFirstSignIn, bool isOffline) => Task.FromResult(true);
        }

        /// <summary>
        /// Dialog service that records the text of every message and info message. ShowMessage
        /// answers Ok, both option pickers return default, and Confirm always refuses, so any path
        /// that waits for a confirmation takes the negative branch.
        /// </summary>
        private sealed class Dialogs : IDialogService
        {
            public List<string> Messages = new List<string>();

            public DialogResult ShowMessage(string message, string title, DialogButtons buttons, DialogIcon icon)
            {
                Messages.Add(message);
                return DialogResult.Ok;
            }

            public void ShowCustomInfoMessage(string title, string message, DialogIcon icon = DialogIcon.Warning) => Messages.Add(message);

            public T ShowOptions<T>(string title, string message, params DialogOption<T>[] options) => default;

            public T ShowOptions<T>(string title, string message, DialogOptionsSettings settings, params DialogOption<T>[] options) => default;

            public bool Confirm(string title, string message, bool isDestructive = false) => false;
        }

        [TestMethod]
        public async Task SettingsImportAppliesExactlyOneChoice()
        {
            var dialogs = new Dialogs();
            // The recording dialogs are registered before any view model is created; the
            // failed-transfer message checked below arrives through this instance.
            Bootstrap.RegisterDependecies(c => c.RegisterInstance<IDialogService>(dialogs));

            // Nothing pending: no window and nothing kept.
            var sync = new ProfileSync { IsChoicePending = false };
            // When no choice is pending, ForPendingChoice returns null and does not keep or
            // transfer anything.
            Assert.IsNull(await ImportUserSettingsViewModel.ForPendingChoice(sync, "ivanov"));
            Assert.AreEqual(0, sync.Kept);

            // Pending but nowhere to import from: current settings are kept without asking.
            sync = new ProfileSync();
            // Sources is still empty here, so every group is empty and the current settings are
            // kept once.
            Assert.IsNull(await ImportUserSettingsViewModel.ForPendingChoice(sync, "ivanov"));
            Assert.AreEqual(1, sync.Kept);

            // Only the non-empty group is offered; the legacy user who signed in last is marked.
            sync = new ProfileSync();
            var legacy = new SettingsSource { Name = "ivanov", Description = "Старая форма входа", IsLegacyUser = true };
            sync.Sources.ComputerUsers.Add(legacy);
            sync.Sources.ComputerUsers.Add(new SettingsSource { Name = "petrov", Description = "Петров" });
            // Both sources go into the computer-users group, and the empty group is dropped, which
            // leaves one group. Tiles keep the order in which the sources were added: the legacy
            // entry whose name matches the last signed-in user comes first with its description
            // extended, and the other keeps its own description unchanged.
            var model = await ImportUserSettingsViewModel.ForPendingChoice(sync, "ivanov");
            Assert.AreEqual(1, model.Groups.Count);
            Assert.AreEqual("Старая форма входа, последний вход на этом компьютере", model.Groups[0].Tiles[0].Description);
            Assert.AreEqual("Петров", model.Groups[0].Tiles[1].Description);

            // Apply without a choice does nothing; a failed transfer is reported and leaves the choice open.
            Assert.IsFalse(model.ApplyCommand.CanExecute(null));
            // With no tile selected, Apply returns without completing and without calling
            // Transfer.
            await model.Apply();
            Assert.IsFalse(model.IsCompleted);
            // Selecting a tile through its IsSelected flag is what sets the model's SelectedTile.
            model.Groups[0].Tiles[0].IsSelected = true;
            Assert.AreSame(model.Groups[0].Tiles[0], model.SelectedTile);
            sync.FailTransfer = true;
            // The failed transfer produces exactly one dialog message that contains the source
            // name. IsCompleted stays false, so the same selection can be applied again.
            await model.Apply();
            Assert.IsFalse(model.IsCompleted);
            Assert.AreEqual(1, dialogs.Messages.Count);
            StringAssert.Contains(dialogs.Messages[0], "ivanov");

            // A successful transfer completes and closes; closing afterwards keeps nothing more.
            sync.FailTransfer = false;
            bool closed = false;
            // The handler is attached before the successful Apply, so the close request raised by
            // that call is caught.
            model.RequestClose += (s, e) => closed = true;
            await model.Apply();
            Assert.IsTrue(model.IsCompleted && closed);
            // Only the legacy source appears, so the failed attempt left no record and the retry
            // used the tile that was already selected.
            CollectionAssert.AreEqual(new[] { legacy }, sync.Transferred);
            // Declining after a completed transfer keeps nothing. Kept is 0 because this sync
            // object was created after the earlier keep.
            model.Decline();
            Assert.AreEqual(0, sync.Kept);

            // Closing without a choice keeps the current settings once.
            var declined = await ImportUserSettingsViewModel.ForPendingChoice(sync, null);
            declined.Decline();
            // A second Decline is a no-op, so Kept stays at 1.
            declined.Decline();
            Assert.AreEqual(1, sync.Kept);
        }

        [TestMethod]
        public void RestartDataIsReadOnce()
        {
            string file = Path.GetTempFileName();
            // The document type is written as its integer value, so the file holds the numeric
            // form of the enum.
            File.WriteAllText(file, "{\"Workplace\":\"7\",\"UserId\":\"5f0c6a52-2a4e-4f43-9c1a-2c1d2b7f0a11\",\"InitiatorProcessId\":42,"
                + "\"OpenDocuments\":[{\"Type\":" + (int)DocumentType.MDP + ",\"Id\":\"doc-1\"}]}");

            // ParseRestartData reads the file and then deletes it, which the assertions below
            // confirm.
            RestartData data = AppRestarter.ParseRestartData(file);

            Assert.AreEqual("7", data.Workplace);
            Assert.AreEqual(new Guid("5f0c6a52-2a4e-4f43-9c1a-2c1d2b7f0a11"), data.UserId);
            Assert.AreEqual(42, data.InitiatorProcessId);
            Assert.AreEqual(DocumentType.MDP, data.OpenDocuments.Single().Type);
            Assert.AreEqual("doc-1", data.OpenDocuments.Single().Id);
            // The file is used once.
            Assert.IsFalse(File.Exists(file));
            // Once the file is gone, the parse returns null instead of throwing.
            Assert.IsNull(AppRestarter.ParseRestartData(file));

            // Unreadable data is logged and gives null.
            File.WriteAllText(file, "{ broken");
            // The same path is written again because the earlier parse deleted it; the malformed
            // JSON yields null.
            Assert.IsNull(AppRestarter.ParseRestartData(file));
        }

        [TestMethod]
        public void IsLocalDBRecognisesThisMachine()
        {
            // A dot, "localhost" in any letter case, the loopback address and this machine's name
            // in upper case all count as local, with or without a backslash instance suffix;
            // another host name does not.
            Assert.IsTrue(CommonLib.TorlaTor.Utils.IsLocalDB(@".\SQLEXPRESS"));
            Assert.IsTrue(CommonLib.TorlaTor.Utils.IsLocalDB(@"LOCALHOST\SQL2019"));
            Assert.IsTrue(CommonLib.TorlaTor.Utils.IsLocalDB("127.0.0.1"));
            Assert.IsTrue(CommonLib.TorlaTor.Utils.IsLocalDB(Environment.MachineName.ToUpper() + @"\SQLEXPRESS"));
            Assert.IsFalse(CommonLib.TorlaTor.Utils.IsLocalDB(@"db-server\SQLEXPRESS"));
        }

        [TestMethod]
        public async Task PipeMessagesReachTheOtherProgram()
        {
            // A fresh suffix keeps the pipe names from clashing with a running program or with
            // another test run.
            string suffix = Guid.NewGuid().ToString("N");
            // Both pipe names are assigned before Initialize is called.
            PipeCommunicationService.ListenPipeName = "test.ToSTS." + suffix;
            PipeCommunicationService.SendPipeName = "test.ToGTM." + suffix;
            // The first unsolicited message completes this task; TrySetResult ignores any later
            // ones.
            var received = new TaskCompletionSource<MessageWrapper>();
            Action<MessageWrapper> onMessage = w => received.TrySetResult(w);
            Action onDisconnected = () => { };
            // The handlers are kept in variables so that Stop in the finally block gets the same
            // delegate instances that Initialize was given.
            PipeCommunicationService.Initialize(onMessage, onDisconnected);
            try
            {
                // No other program: the request gets no answer.
                Assert.IsNull(await PipeCommunicationService.SendAndWaitForResponse<IsCatalogsUpdating.Response>(new IsCatalogsUpdating.Request(3)));

                // The other program answers the request by its correlation id.
                using (var peerIn = new NamedPipeServerStream(PipeCommunicationService.SendPipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    // The send is started but not awaited, so it can connect to the peer while the
                    // test waits for the connection.
                    var ask = PipeCommunicationService.SendAndWaitForResponse<IsCatalogsUpdating.Response>(new IsCatalogsUpdating.Request(3));
                    await peerIn.WaitForConnectionAsync();
                    // The peer reads one line, which holds one serialized MessageWrapper.
                    var request = (MessageWrapper)MessageSerializer.Deserialize(await new StreamReader(peerIn).ReadLineAsync());
                    // A StructVersion of 3 shows that the constructor argument survived
                    // serialization.
                    Assert.AreEqual(3, ((IsCatalogsUpdating.Request)request.Message).StructVersion);

                    // The peer answers on the service's listening pipe, which is separate from the
                    // pipe the request arrived on.
                    using (var peerOut = new NamedPipeClientStream(".", PipeCommunicationService.ListenPipeName, PipeDirection.Out))
                    {
                        // Connect gives up after 2000 ms instead of hanging the test.
                        peerOut.Connect(2000);
                        // UTF-8 without a byte-order mark keeps the first line free of a BOM, and
                        // AutoFlush sends each line as soon as it is written.
                        var writer = new StreamWriter(peerOut, new UTF8Encoding(false)) { AutoFlush = true };
                        // Because IsResponse is set and the request's CorrelationId is copied,
                        // this message completes the pending send instead of reaching the handler.
                        await writer.WriteLineAsync(MessageSerializer.Serialize(new MessageWrapper
                        {
                            IsResponse = true,
                            CorrelationId = request.CorrelationId,
                            Message = new IsCatalogsUpdating.Response(true, false)
                        }));
                        var response = await ask;
                        Assert.IsTrue(response.InProcess);
                        Assert.IsFalse(response.InProcessDifferentStructVersion);

                        // A message that answers nothing goes to the handler.
                        await writer.WriteLineAsync(MessageSerializer.Serialize(new MessageWrapper { Message = new CatalogsUpdatingProgress(40, "Проверка", 3) }));
                        // This wrapper has no IsResponse flag and no correlation id, so it goes to
                        // onMessage and completes the received task.
                        var progress = (CatalogsUpdatingProgress)(await received.Task).Message;
                        Assert.AreEqual(40, progress.PercentCompleted);
                    }
                }
            }
            finally
            {
                // Stop runs even when an assertion fails, so a later test does not find the pipes
                // still open.
                PipeCommunicationService.Stop(onMessage, onDisconnected);
            }
        }

        /// <summary>
        /// The local sign-in (MainLoginWindowViewModel.SignIn, whose login needs SQL Server) builds the catalogue services on
        /// the image in use, which find the non-tariff measures of a code on a date; choosing the newest kept image needs
        /// SQL Server (SqliteDbStructVer) and is logged here.
        /// </summary>
        [TestMethod]
        public async Task LocalSignInOpensTheCatalogues()
        {
            // A uniquely named temp file keeps each run's catalogue image separate.
            string path = Path.Combine(Path.GetTempPath(), "cat_" + Guid.NewGuid().ToString("N") + ".db");
            using (var connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                SqliteCommand cmd = connection.CreateCommand();
                // Builds the three measure tables. Code '010121' has measure A1, valid from
                // 2023-01-01 to 2024-12-31, and code '0102' has measure A2 with no end date. Both
                // belong to category 'b'.
                cmd.CommandText =
                    "create table KEDEN_NTMTAR(TAR_COD text, NTM_COD text, B37 text, NTM_CAT text, VALID_FROM text, VALID_TO text);" +
                    "create table KEDEN_NTMTAB(NTM_COD text, VALID_FROM text, VALID_TO text, NTM_CAT text, NTM_NAM text, NTM_NAM1 text, NTM_NAM2 text, NTM_FNAM1 text, NTM_FNAM2 text, NTM_FNAM3 text, MODIFY_TIME text, FLG_REM integer, NTM_MUL integer, FNAME_PR text);" +
                    "create table KEDEN_NTMCAT(NTM_CAT text, VALID_FROM text, VALID_TO text, CAT_NAM text, CAT_NAM1 text, CAT_NAM2 text, CAT_FNAM1 text, CAT_FNAM2 text, CAT_FNAM3 text, MODIFY_TIME text, FLG_REM integer);" +
                    "insert into KEDEN_NTMTAR values ('010121', 'A1', '40', 'b', '2023-01-01', '2024-12-31'), ('0102', 'A2', '40', 'b', '2023-01-01', null);" +
                    "insert into KEDEN_NTMTAB (NTM_COD, VALID_FROM, NTM_CAT, NTM_NAM, NTM_MUL) values ('A1', '2020-01-01', 'b', 'Ветеринарный сертификат', 1), ('A2', '2020-01-01', 'b', 'Другая мера', 0);" +
                    "insert into KEDEN_NTMCAT (NTM_CAT, VALID_FROM, CAT_NAM) values ('b', '2020-01-01', 'Разрешительные');";
                cmd.ExecuteNonQuery();
            }
            // The facade is cleared so that a non-null facade after the call shows that
            // OpenCatalogs built it from this image.
            AppData.CatalogsImageFullPath = path;
            AppData.CatalogsFacade = null;
            try
            {
                // OpenCatalogs is a private static method, so it is called through reflection with
                // no arguments.
                typeof(CommonLib.NewLogin.MainLoginWindowViewModel).GetMethod("OpenCatalogs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .Invoke(null, null);

                Assert.IsNotNull(AppData.CatalogsFacade);
                // The measures of the code's groups valid on the date.
                var found = (await AppData.CatalogsFacade.Kzntm.GetFilteredData("0101210000", new DateTime(2024, 6, 1))).ToList();
                // Code 0101210000 begins with 010121 but not with 0102, and 2024-06-01 lies inside
                // A1's validity, so only A1 is found, joined with its measure row and its category
                // row.
                Assert.AreEqual(1, found.Count);
                Assert.AreEqual("A1", found[0].tar.NTM_COD);
                Assert.AreEqual("40", found[0].tar.B37);
                Assert.AreEqual("Ветеринарный сертификат", found[0].tab.NTM_NAM);
                Assert.AreEqual(1, found[0].tab.NTM_MUL);
                Assert.AreEqual("Разрешительные", found[0].cat.CAT_NAM);
                // 2025-01-01 is after A1's end date of 2024-12-31, so nothing matches.
                Assert.AreEqual(0, (await AppData.CatalogsFacade.Kzntm.GetFilteredData("0101210000", new DateTime(2025, 1, 1))).Count());
            }
            finally
            {
                AppData.DestroyContext();
                AppData.CatalogsImageFullPath = null;
                // Clearing the SQLite connection pools releases the pooled handle on the file, so
                // File.Delete can remove it.
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }

        /// <summary>
        /// Sign-in (FindUser) checks a users row through UserPassword: a user the users manager
        /// adds (031's AddUser encodes the password before its insert, which fails here without SQL
        /// Server) signs in with that password only, one without a password with an empty one, and
        /// a blocked user is refused with its own message.
        /// </summary>
        [TestMethod]
        public void UserOfUsersManagerSignsInWithItsPasswordUnlessBlocked()
        {
            var added = new UsersMGR.ViewModels.NewUserViewModel();
            added.user.Password = "Пароль1";
            // AddUser throws, but the password stored on the user has already been encoded by
            // then, and the next line reads that encoded value.
            Assert.ThrowsException<InvalidOperationException>(() => added.AddUser());
            string stored = added.user.Password;

            // A null result means the check passed.
            Assert.IsNull(CommonLib.NewLogin.UserPassword.Check(stored, false, "Пароль1"));
            // The check is case-sensitive: the same password with a lower-case first letter is
            // rejected.
            Assert.AreEqual(CommonLib.NewLogin.UserPassword.WrongPassword, CommonLib.NewLogin.UserPassword.Check(stored, false, "пароль1"));
            Assert.AreEqual(CommonLib.NewLogin.UserPassword.WrongPassword, CommonLib.NewLogin.UserPassword.Check(stored, false, ""));
            // A blocked user with the right password gets Blocked, but with a wrong password gets
            // WrongPassword, so the password is checked before the block.
            Assert.AreEqual(CommonLib.NewLogin.UserPassword.Blocked, CommonLib.NewLogin.UserPassword.Check(stored, true, "Пароль1"));
            Assert.AreEqual(CommonLib.NewLogin.UserPassword.WrongPassword, CommonLib.NewLogin.UserPassword.Check(stored, true, "x"));

            // With no stored password, only an empty entry is accepted.
            Assert.IsNull(CommonLib.NewLogin.UserPassword.Check(null, false, ""));
            Assert.AreEqual(CommonLib.NewLogin.UserPassword.WrongPassword, CommonLib.NewLogin.UserPassword.Check(null, false, "Пароль1"));
        }

        /// <summary>
        /// Sync whose transfer finishes only when the test completes Done. It is always pending and
        /// offers a single computer-user source.
        /// </summary>
        private sealed class SlowTransferSync : ISettingsProfileSync
        {
            public readonly TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>();
            public int Kept;

            public bool IsChoicePending => true;

            public Task<SettingsSources> GetSources() => Task.FromResult(new SettingsSources { ComputerUsers = { new SettingsSource { Name = "petrov" } } });

            public void KeepCurrentSettings() => Kept++;

            public Task Transfer(SettingsSource source) => Done.Task;

            public Task<bool> SignIn(Guid userId, string bin, bool isFirstSignIn, bool isOffline) => Task.FromResult(true);
        }

        [TestMethod]
        public async Task SettingsImportClosedDuringTransferKeepsOnlyTheTransfer()
        {
            Bootstrap.RegisterDependecies(c => c.RegisterInstance<IDialogService>(new Dialogs()));
            var sync = new SlowTransferSync();
            var model = await ImportUserSettingsViewModel.ForPendingChoice(sync, null);
            model.Groups[0].Tiles[0].IsSelected = true;
            // Apply is started but not awaited, so the transfer is still in flight when Decline
            // runs.
            Task apply = model.Apply();

            model.Decline();
            sync.Done.SetResult(true);
            await apply;

            // A Decline during the transfer keeps nothing, and the model still completes once the
            // transfer finishes.
            Assert.AreEqual(0, sync.Kept);
            Assert.IsTrue(model.IsCompleted);
        }
    }
}
