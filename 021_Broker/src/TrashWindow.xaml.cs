/*
 * Lists the documents held in the trash and lets the user restore or permanently delete them. The
 * constructor creates the Trash, loads it and binds the grid to it. Every handler then works on
 * the grid's focused row or on fTrash as a whole. Restoring asks a type-specific confirmation
 * first. Deleting is refused for TD documents and for documents the current user does not own,
 * both for a single row and when emptying the whole trash.
 */
namespace Broker
{
  using System;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  using DevExpress.Xpf.Editors;

  using BrokerDataClasses;
  using BrokerDataClasses.KDT;
  using DevExpress.Xpf.Grid;

  public partial class TrashWindow : Window
	{
	  /// <summary>
	  /// Serves both as the grid's item source and as the collection the handlers query with LINQ;
	  /// its items carry the IsOwner and DocType values that the delete rules test.
	  /// </summary>
	  private Trash fTrash;

    public TrashWindow()
		{
		  this.InitializeComponent();

      this.fTrash = new Trash();
      this.fTrash.Load();

      // Each row gets the Window.Resources template that TrashTemplateSelector looks up for its
      // document type; their buttons call the handlers below.
      this.view.DataRowTemplateSelector = new TrashTemplateSelector( this.grid );
      this.grid.ItemsSource = this.fTrash;
		}

	  private void bClose_Click(object sender, RoutedEventArgs e )
	  {
	    this.Close();
	  }

    #region МЕНЮ
    /// <summary>
    /// Does nothing when no row is focused, when the row is not a TrashDocument, or when its
    /// DocType has no case below; the cases differ only in their prompt, and each calls Recovery on
    /// OK.
    /// </summary>
    void bRecovery_Click(object sender, RoutedEventArgs e )
    {
      var row = this.grid.GetFocusedRow();
      if(row != null && row is TrashDocument)
      {
        String txt;
        switch ( ( row as TrashDocument ).DocType )
        {
          case DocumentType.GTD:
            txt = "Восстановить ДТ?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
          case DocumentType.TD:
            txt = "Восстановить ТД?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
          case DocumentType.MDP:
            txt = "Восстановить МДП?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
          // For DTS, KTS and KDT the prompt also names the owning declaration when DocumentExists
          // finds a GTD with the row's OwnerID; the Recovery call itself is the same in both
          // cases.
          case DocumentType.DTS:
            txt = "Восстановить ДТС?";
            if(this.fTrash.DocumentExists((row as TrashDocument).OwnerID, DocumentType.GTD))
              txt = "Восстановить ДТС и декларацию на товары, которой пренадлежит данная ДТС?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
          case DocumentType.KTS:
            txt = "Восстановить КТС?";
            if(this.fTrash.DocumentExists((row as TrashDocument).OwnerID, DocumentType.GTD))
              txt = "Восстановить КТС и декларацию на товары, которой пренадлежит данная КТС?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
          case DocumentType.KDT:
            txt = "Восстановить КДТ?";
            if(this.fTrash.DocumentExists((row as TrashDocument).OwnerID, DocumentType.GTD))
              txt = "Восстановить КДТ и декларацию на товары, которой пренадлежит данная КДТ?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
          case DocumentType.Statement:
            txt = "Восстановить заявление?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
          case DocumentType.StatementBefore:
            txt = "Восстановить заявление до выпуска?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
          case DocumentType.GTDExpress:
            txt = "Восстановить экспресс ДТ?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
          case DocumentType.TransportationInformation:
            txt = "Восстановить ДТ на транспортные средства?";
            if(MessageBox.Show ( this, txt, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question ) == MessageBoxResult.OK)
              this.fTrash.Recovery(row as TrashDocument);
            break;
        }
      }

    }
    /// <summary>
    /// The checks run in order: a TD is refused whatever its owner, then a document owned by
    /// another user is refused, and only then is permanent deletion confirmed.
    /// </summary>
    void bDelete_Click(object sender, RoutedEventArgs e )
    {
      var row = this.grid.GetFocusedRow();
      if(row != null && row is TrashDocument)
      {
        var doc = row as TrashDocument;

        if( doc.DocType == DocumentType.TD)
        {
          MessageBox.Show(this, "Нельзя удалить Транзитную декларацию из корзины");
        }
        else
        {
          if (!doc.IsOwner)
          {
            MessageBox.Show(this, "Невозможно удалить ДТ другого пользователя", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
          }
          MessageBoxResult result = MessageBox.Show(this,
            "Вы действительно хотите удалить безвозвратно документ и все его взаимосвязанные документы?",
            "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
          if (result == MessageBoxResult.OK)
            this.fTrash.DeleteDocument(doc);
        }
      }

    }
    private void Hyperlink_OnClick ( object sender, RoutedEventArgs e )
    {
      // An empty trash ends here without any message.
      if ( this.fTrash.Any() )
      {
        // Stops when no item is deletable, meaning each one is either another user's or a TD.
        // Example: an owned TD plus another user's DT stops here. An owned DT plus another user's
        // DT goes on, and the note about other users' documents is added.
        if ( this.fTrash.All( s => !s.IsOwner || s.DocType == DocumentType.TD ) )
        {
          MessageBox.Show( this, "Нет документов доступных для удаления\r\n\r\nВсе документы созданы другими пользователям",
            "Внимание!", MessageBoxButton.OK, MessageBoxImage.Question );
          return;
        }

        var text = "Вы действительно хотите удалить безвозвратно все документы из корзины?";

        if ( this.fTrash.Any( s => !s.IsOwner && s.DocType != DocumentType.TD ) )
        {
          text += "\r\n\r\nДокументы созданные другими пользователями не будут удалены";
        }
        MessageBoxResult result = MessageBox.Show( this,
            text,
            "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question );
        if ( result == MessageBoxResult.OK )
          this.ClearTrash();
      }
    }

    /// <summary>
    /// Deletes only owned, non-TD items, matching what Hyperlink_OnClick told the user; the wait
    /// cursor covers the whole loop.
    /// </summary>
    private void ClearTrash()
    {
      try
      {
        Mouse.OverrideCursor = Cursors.Wait;

        // ToList copies the matching items before the first DeleteDocument call, so deletions
        // never run while fTrash itself is being enumerated. An exception stops the remaining
        // deletions, keeps the ones already done, and is shown to the user.
        this.fTrash
          .Where( t=> t.DocType != DocumentType.TD && t.IsOwner )
          .ToList()
          .ForEach( t => this.fTrash.DeleteDocument( t ) );
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, "Не удаётся очистить корзину.\nошибка - " + ex.Message, "ошибка", MessageBoxButton.OK);
      }
      finally
      {
        // Runs after success or failure, so the wait cursor never stays up.
        Mouse.OverrideCursor = Cursors.Arrow;
      }
    }
    #endregion
  }
}
