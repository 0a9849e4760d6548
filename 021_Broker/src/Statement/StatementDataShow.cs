/*
 * Backs the list screen for statements and goods lists. It loads non-deleted StatementDocs rows
 * into DocList (DocType 0) and TemplateList (DocType 1), fills LastDocList from the
 * recent-documents store, and passes create, open, copy and template-edit actions to the owning
 * StatementWindow. Deletes are soft: rows get IsDeleted and DeleteDate, are dropped from
 * LastDocuments, and then Refresh reloads the view. The constructor reads the version label with
 * the same id 17 that it assigns to Id and later passes to the recent-documents load. SaveToFile
 * wraps a document's stored XmlProperties in a Root element and writes it to a file the user
 * picks.
 */
using BrokerDataClasses;
using BrokerDataClasses.Statement;
using Core;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace Broker.Statement
{
  class StatementDataShow : DataShowBase
  {
    /// <summary>
    /// Owning window that receives the create, open, copy and template-edit calls.
    /// </summary>
    private StatementWindow fMainForm;
    public StatementDataShow(StatementWindow AfMainForm)
    {
      fMainForm = AfMainForm;
      Caption = "Заявление/Перечень товаров";
      CaptionNewDoc = "Новое заявление";
        CaptionNewDoc2 = "Новый перечень товаров";
        // Reads the version label. A missing row and a NULL VerName both give the dashes
        // placeholder, and only the first row is read.
        System.Data.SqlClient.SqlCommand cmd1 = new System.Data.SqlClient.SqlCommand("select * from version where id=17", MSSQLUtils.Connection);
      using (System.Data.SqlClient.SqlDataReader dr = cmd1.ExecuteReader())
      {
        if (dr.HasRows)
        {
          dr.Read();
          if (dr["VerName"] == DBNull.Value)
            Version = "-------";
          else
            Version = (string)dr["VerName"];
        }
        else
          Version = "-------";
      }
      Id = 17;
    }

    public override void Delete(Guid id)
    {
      System.Data.SqlClient.SqlCommand Cmd = new System.Data.SqlClient.SqlCommand();
      Cmd.Connection = AppData.Connection;
      // Soft delete: the row stays in StatementDocs with IsDeleted set, so the IsDeleted = 0
      // filters in FillDocDataList and FillTemplateList hide it. DeleteDate keeps only the date
      // part. The trailing space keeps the appended delete statement apart from the parameter
      // name, because both run as one batch.
      Cmd.CommandText = "update [StatementDocs] set [IsDeleted]=1, [DeleteDate] = @date where [ID]=@ID ";
      Cmd.CommandText += "delete from [LastDocuments] where [id] =@id";
      Cmd.Parameters.AddWithValue("@ID", id);
      Cmd.Parameters.AddWithValue("@date", DateTime.Now.Date);
      Cmd.ExecuteNonQuery();
      // After the reload, the id is also marked not visible in StatementDocNames.
      Refresh();
      StatementDocNames.SetVisible(id, false);
    }

    public override void Delete(List<Guid> idList)
    {
      // An empty list returns before any SQL is built, since it would give an empty in () list.
      if (idList.Count == 0)
        return;
      // Each Guid is quoted and joined, so two ids give 'id1','id2'. The same text drives both the
      // update and the delete in one batch, and only the date is passed as a parameter.
      var ids = String.Join(",",
          idList.Select(a => { return "'" + a.ToString() + "'"; }));
      System.Data.SqlClient.SqlCommand Cmd = new System.Data.SqlClient.SqlCommand();
      Cmd.Connection = AppData.Connection;
      Cmd.CommandText = "update [StatementDocs] set [IsDeleted]=1, [DeleteDate] = @date where [ID] in (" + ids + ") ";
      Cmd.CommandText += "delete from [LastDocuments] where [ID] in (" + ids + ")";
      Cmd.Parameters.AddWithValue("@date", DateTime.Now.Date);
      Cmd.ExecuteNonQuery();
      Refresh();
    }

    public override void NewDoc()
    {
      fMainForm.NewTD();
    }

    public override void NewDoc2()
    {
      fMainForm.NewTD(BrokerDataClasses.StatementDocType.ТОВАРЫ);
    }

    public override void OpenFrom()
    {
      fMainForm.OpenTD();
    }

    public override void OpenDoc(Guid AID)
    {
      fMainForm.LoadTD(AID);
      // Recorded only after LoadTD returns, so a load that throws leaves the previous value in
      // place.
      fMainForm.LastOpenedDocument = AID;
    }

    public override void FillInfoDataList()
    {
    }

    public override void FillLastDocDataList()
    {
      // Reloads the recent-documents store for id 17 and copies each entry's Name, Detail (as
      // Date) and ID into LastDocList.
      LastDocList.Clear();
            LastDocList.Clear();
      AppData.LastDocumentsList.Load(17);
      foreach (LastDocuments ld in AppData.LastDocumentsList)
      {
        LastDocData loadoc = new LastDocData();
        loadoc.Name = ld.Name;
        loadoc.Date = ld.Detail;
        loadoc.ID = ld.ID;
        LastDocList.Add(loadoc);
      }
    }

    public override void FillDocDataList()
    {
      DocList.Clear();
      // Lists working documents (DocType 0) that are not deleted, newest CreateDate first, with
      // the author name joined from users. The left join keeps rows whose user has no match, and
      // those rows get a NULL User.
      System.Data.SqlClient.SqlCommand cmd1 = new System.Data.SqlClient.SqlCommand(@"select sd.ID, sd.CreateDate, sd.StatementDate, sd.Number, sd.[Proc], sd.Sender, sd.Receiver, sd.TotalCustomsCost, sd.CountGoods, sd.Comment, sd.UserID, u.Name as [User], sd.DocumentType from StatementDocs sd left join users u on u.id=sd.UserID where DocType = 0 and IsDeleted = 0 order by CreateDate Desc", MSSQLUtils.Connection);
      using (System.Data.SqlClient.SqlDataReader dr = cmd1.ExecuteReader())
      {
        while (dr.Read())
        {
          BrokerDataClasses.DocData doc = new DocData();
          // ID is cast without a DBNull check, so every row must carry one. Every other column is
          // copied only when it is not NULL, and otherwise DocData keeps its default.
          doc.ID = (Guid)dr["ID"];
          if (dr["CreateDate"] != DBNull.Value)
            doc.CreateDate = Convert.ToDateTime(dr["CreateDate"]);
          if (dr["Number"] != DBNull.Value)
            doc.Num = (string)dr["Number"];
          if (dr["Proc"] != DBNull.Value)
            doc.Proc = (string)dr["Proc"];
          if (dr["Sender"] != DBNull.Value)
            doc.forwarder = (string)dr["Sender"];
          if (dr["Receiver"] != DBNull.Value)
            doc.consignee = (string)dr["Receiver"];
          if (dr["CountGoods"] != DBNull.Value)
            doc.CountGoody = Convert.ToInt32(dr["CountGoods"]);
          if (dr["Comment"] != DBNull.Value)
            doc.Comment = (string)dr["Comment"];
          if (dr["User"] != DBNull.Value)
            doc.User = (string)dr["User"];
          if (dr["UserID"] != DBNull.Value)
            doc.UserID = (Guid)dr["UserID"];
          if (dr["DocumentType"] != DBNull.Value)
            doc.StatementDocumentType = (StatementDocType)dr["DocumentType"];
          DocList.Add(doc);
        }
      }
    }

    public override void FillTemplateList()
    {
      TemplateList.Clear();
      // Uses the same columns and mapping as FillDocDataList, but DocType = 1 selects templates
      // into TemplateList.
      System.Data.SqlClient.SqlCommand cmd1 = new System.Data.SqlClient.SqlCommand(@"select sd.ID, sd.CreateDate, sd.StatementDate, sd.Number, sd.[Proc], sd.Sender, sd.Receiver, sd.TotalCustomsCost, sd.CountGoods, sd.Comment, sd.UserID, u.Name as [User], sd.DocumentType from StatementDocs sd left join users u on u.id=sd.UserID where DocType = 1 and IsDeleted = 0 order by CreateDate Desc", MSSQLUtils.Connection);
      using (System.Data.SqlClient.SqlDataReader dr = cmd1.ExecuteReader())
      {
        while (dr.Read())
        {
          BrokerDataClasses.DocData doc = new DocData();
          doc.ID = (Guid)dr["ID"];
          if (dr["CreateDate"] != DBNull.Value)
            doc.CreateDate = Convert.ToDateTime(dr["CreateDate"]);
          if (dr["Number"] != DBNull.Value)
            doc.Num = (string)dr["Number"];
          if (dr["Proc"] != DBNull.Value)
            doc.Proc = (string)dr["Proc"];
          if (dr["Sender"] != DBNull.Value)
            doc.forwarder = (string)dr["Sender"];
          if (dr["Receiver"] != DBNull.Value)
            doc.consignee = (string)dr["Receiver"];
          if (dr["CountGoods"] != DBNull.Value)
            doc.CountGoody = Convert.ToInt32(dr["CountGoods"]);
          if (dr["Comment"] != DBNull.Value)
            doc.Comment = (string)dr["Comment"];
          if (dr["User"] != DBNull.Value)
            doc.User = (string)dr["User"];
          if (dr["UserID"] != DBNull.Value)
            doc.UserID = (Guid)dr["UserID"];
          if (dr["DocumentType"] != DBNull.Value)
            doc.StatementDocumentType = (StatementDocType)dr["DocumentType"];
          TemplateList.Add(doc);
        }
      }
    }

    public override void CreateFromTemplate(Guid id)
    {
      fMainForm.CreateFromTemplate(id);
    }

    public override void EditTemplate(Guid id)
    {
      fMainForm.LoadTemplate(id);
    }

    public override void DeleteTemplate(Guid id)
    {
      var msg = "Удалить выбранное заявление?";
      // The prompt names a goods list only when the id is found in TemplateList with type ТОВАРЫ.
      // Otherwise the statement wording stays.
      if (TemplateList.FirstOrDefault(x => x.ID == id) is DocData doc &&
          doc.StatementDocumentType == StatementDocType.ТОВАРЫ)
        msg = "Удалить выбранный перечень товаров?";

      // Cancel leaves both the database and TemplateList untouched.
      var res = MessageBox.Show(msg, "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
      if (res == MessageBoxResult.OK)
      {
        // After the database delete, the local entry is removed in place instead of reloading
        // TemplateList. Only the first match is removed.
        StatementDoc.DeleteDoc(id);
        for (int i = 0; i < TemplateList.Count; i++)
          if (TemplateList[i].ID.Equals(id))
          {
            TemplateList.RemoveAt(i);
            break;
          }
      }
    }

    public override void CreateCopy(Guid id)
    {
      fMainForm.CreateCopy(id);
      // Records the id that was copied from as LastOpenedDocument.
      fMainForm.LastOpenedDocument = id;
    }
    public override void SaveToFile(Guid id, string file)
    {
      Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
      dlg.Filter = "*.st3|*.st3";
      dlg.FileName = file;
      // ShowDialog returns false or null when the dialog is dismissed, and only true goes on to
      // write the file.
      bool? res = dlg.ShowDialog();
      if (res == true)
      {
        System.Data.SqlClient.SqlCommand Cmd = new System.Data.SqlClient.SqlCommand();
        Cmd.Connection = AppData.Connection;
        Cmd.CommandText = "select [XmlProperties] from StatementDocs where [ID] = @ID";
        Cmd.Parameters.AddWithValue("ID", id);
        // The as-cast gives null for a missing row or a DBNull value, and string.Format then
        // inserts an empty body.
        var xml = Cmd.ExecuteScalar() as string;
        // Placeholder {0} receives the stored XML. The Root attributes are the fixed values 9, 1
        // and 2, plus today's date formatted dd.MM.yyyy with FormatInfo's date format.
        var backtoxml = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>",
            xml, 9, DateTime.Today.ToString("dd.MM.yyyy", FormatInfo.DateTimeFormat), 1, 2);
        // Written as UTF-8, replacing any existing file of that name.
        System.IO.File.WriteAllText(dlg.FileName, backtoxml, Encoding.UTF8);
      }
      
    }
  }
}
