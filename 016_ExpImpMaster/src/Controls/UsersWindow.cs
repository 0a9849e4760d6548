#pragma warning disable 1591

namespace ExpImpMaster.Controls
{
    using Core;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Editors;
    using static Isdoc_lib.ExClasses;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// UsersWindow
    /// </summary>
    public class UsersWindow : DevExpress.Xpf.Core.DXWindow, System.Windows.Markup.IComponentConnector
    {
        
        internal System.Windows.Controls.Grid xMainContainer;
        
        internal DevExpress.Xpf.Editors.CheckEdit needRewrite;
        
        internal System.Windows.Controls.Expander xExpander;
        
        internal System.Windows.Controls.StackPanel UserList;
        
        internal System.Windows.Controls.Button BtnSave;
        
        public bool needRestartDSector;

        public bool DialogResult;

        private readonly bool _banAddNewUser;

        private readonly System.Collections.Generic.List<IUsersExtendedModel> remoteExUsers =
            new System.Collections.Generic.List<IUsersExtendedModel>();

        private readonly System.Collections.Generic.List<IUsers> remoteUsers =
            new System.Collections.Generic.List<IUsers>();

        public System.Collections.Generic.List<IUsersExtendedModel> rExUsers =
            new System.Collections.Generic.List<IUsersExtendedModel>();

        public System.Collections.Generic.List<IUsers> rUsers = new System.Collections.Generic.List<IUsers>();
        
        private bool _contentLoaded;
        
        public UsersWindow(
          System.Tuple<System.Collections.Generic.List<IUsersExtendedModel>, 
          System.Collections.Generic.List<IUsers>> usersTuple)
        {
          var exUsersList = new System.Collections.Generic.List<IUsersExtendedModel>();
          var usersList = new System.Collections.Generic.List<IUsers>();
          if (usersTuple != null)
          {
            exUsersList = usersTuple.Item1;

            remoteExUsers = usersTuple.Item1.Where(p => p.IsRemote).ToList();
            usersList = usersTuple.Item2;
            remoteUsers = usersTuple.Item2.Where(p => p.IsRemote).ToList();
          }

          _banAddNewUser = SdocConnector.BanAddNewUser();

          InitializeComponent();

          BtnSave.Click += async (o, e) =>
          {
            if (EnvironmentProvider.Base.DSectorUtils.IsRunning())
            {
              DXMessageBox.Show(this, $@"Для успешного выполнения импорта программа D-Sector TS будет перезапущена",
                  @"Импорт данных", MessageBoxButton.OK, MessageBoxImage.Asterisk);

              try
              {
                Mouse.OverrideCursor = Cursors.Wait;
                var killed = await EnvironmentProvider.Base.DSectorUtils
                    .KillProcessAndWaitForExitAsync("Manager", timeOut: 10000);
                if (!killed)
                  DXMessageBox.Show(this, $@"Не удалось завершить работу D-Sector TS, вам нужно закрыть программу вручную (НЕ закрывая данное окно).",
                      @"Импорт данных", MessageBoxButton.OK, MessageBoxImage.Exclamation);
              }
              finally
              {
                Mouse.OverrideCursor = null;
              }

              needRestartDSector = true;
            }


            DialogResult = true;
            rExUsers.Clear();
            rUsers.Clear();

            foreach (var item in UserList.Children.Cast<UserItemControl>())
            {
              item.exUser.SqlUserName = item.selectedUser.Name;
              item.exUser.NewId = item.selectedUser.Id;

              rExUsers.Add(item.exUser);
              rUsers.Add(item.selectedUser);
            }

            foreach (var exUser in remoteExUsers)
            {
              var u = SdocConnector.InitializeExtendedUser();
              u.Name = exUser.Name;
              u.SqlUserName = exUser.Name;
              u.Password = null;
              u.Parameters = exUser.Parameters;
              u.Id = exUser.Id;
              u.NewId = exUser.Id;
              u.Login = exUser.Login;
              u.Blocked = exUser.Blocked;
              u.Version = exUser.Version;
              u.RoleId = exUser.RoleId;
              u.Comment = exUser.Comment;
              u.IsRemote = true;
              rExUsers.Add(u);
            }

            foreach (var user in remoteUsers) rUsers.Add(user);

            Close();
          };

          foreach (var exuser in exUsersList.Where(p => !p.IsRemote))
          {
            var uc = new UserItemControl
            {
              JsonUser =
              {
                  Text = exuser.Name
              },
              SqlUser =
              {
                  ItemsSource = null
              },
              exUser = exuser,
              oldUserName = exuser.Name
            };
            usersList.ForEach(s =>
            {
              if (s.IsRemote) return;
              var t = new TextBlock
              {
                Text = s.Name,
                ToolTip = "Выбрать пользователя из базы данных"
              };
              uc.SqlUser.Items.Add(t);
            });


            if (_banAddNewUser)
            {
              uc.JsonUser.IsReadOnly = true;
              uc.JsonUser.Cursor = Cursors.Arrow;
              uc.JsonUser.SelectionOpacity = 1;
              uc.SqlUser.SelectionChanged += (o, e) =>
              {
                var t = (TextBlock)uc.SqlUser.SelectedItem;
                uc.selectedUser = usersList.First(s => s.Name == t.Text);
              };
            }
            else
            {
              uc.JsonUser.PreviewMouseLeftButtonDown += (o, e) =>
              {
              };
              uc.OkBtn.MouseEnter += (o, e) =>
              {
              };
              uc.CancelBtn.MouseEnter += (o, e) =>
              {
              };
              uc.SqlUser.SelectionChanged += (o, e) =>
              {
                var t = (TextBlock)uc.SqlUser.SelectedItem;
                uc.selectedUser = usersList.First(s => s.Name == t.Text);
              };

              uc.OkBtn.MouseDown += (o, e) =>
              {
              };
              uc.CancelBtn.MouseDown += (o, e) =>
              {
              };
            }

            if (usersList.FirstOrDefault(s => s.Name == exuser.Name && !s.IsRemote) != null)
            {
              var user1 = usersList.First(s => s.Name == exuser.Name && !s.IsRemote);
              uc.SqlUser.SelectedItem = uc.SqlUser.Items.Cast<TextBlock>().First(s => s.Text == user1.Name);
            }
            else
            {
              uc.SqlUser.SelectedItem = uc.SqlUser.Items.Cast<TextBlock>().FirstOrDefault(s => s.Text.ToLower() == "admin");
              if (uc.SqlUser.SelectedItem == null && uc.SqlUser.Items.Count > 0)
                uc.SqlUser.SelectedIndex = 0;
            }

            UserList.Children.Add(uc);
          }

          if (UserList.Children.Count == 0)
            xExpander.Visibility = Visibility.Collapsed;
          else
            xExpander.Visibility = Visibility.Visible;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ExpImpMaster;component/controls/userswindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\Controls\UsersWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                this.xMainContainer = ((System.Windows.Controls.Grid)(target));
                return;
            case 2:
                this.needRewrite = ((DevExpress.Xpf.Editors.CheckEdit)(target));
                return;
            case 3:
                this.xExpander = ((System.Windows.Controls.Expander)(target));
                return;
            case 4:
                this.UserList = ((System.Windows.Controls.StackPanel)(target));
                return;
            case 5:
                this.BtnSave = ((System.Windows.Controls.Button)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
