/*
 * Reads every DTS, KTS and KDT row through the shared MSSQLUtils connection into three in-memory
 * lists when it is constructed, then builds a tree of related documents from those lists without
 * further queries. A document belongs under the item whose ID equals its OwnerID. Construction
 * therefore needs that connection ready for commands, and the lists reflect the tables only as
 * they were at that moment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using Sector.Core;
using BrokerDataClasses;

namespace Broker
{
    public class RelatedDocuments
    {
        /// <summary>
        /// One list per table, filled by Load and then only read by GetRelatedDocuments.
        /// </summary>
        private List<RelatedDocumentInfo> listDTS;
        private List<RelatedDocumentInfo> listKTS;
        private List<RelatedDocumentInfo> listKDT;

        public RelatedDocuments()
        {
            this.listDTS = new List<RelatedDocumentInfo>();
            this.listKTS = new List<RelatedDocumentInfo>();
            this.listKDT = new List<RelatedDocumentInfo>();

            this.Load();
        }

        private void Load()
        {
            // One command is reused for all three queries. Each reader is disposed before the next
            // ExecuteReader, because a connection normally allows only one open reader at a time.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = MSSQLUtils.Connection;

            this.listDTS.Clear();

            // загружаем все ДТС по OwnerID
            cmd.CommandText = "select * from DTS order by OwnerID";
            using (SqlDataReader reader = cmd.ExecuteReader())
            {

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        RelatedDocumentInfo item = new RelatedDocumentInfo();
                        item.DocumentType = DocumentType.DTS;
                        // ID, OwnerID and Owner are cast directly, so a NULL in any of them throws
                        // InvalidCastException. Name and Comment are optional and stay null when
                        // NULL.
                        item.ID = (Guid)reader["ID"];
                        item.OwnerID = (Guid)reader["OwnerID"];
                        item.Owner = (int)reader["Owner"];

                        if (reader["Name"] != DBNull.Value)
                            item.Name = (string)reader["Name"];
                        if (reader["Comment"] != DBNull.Value)
                            item.Comment = (string)reader["Comment"];

                        this.listDTS.Add(item);
                    }
                }
            }

            this.listKTS.Clear();
            // загружаем все КТС по OwnerID
            cmd.CommandText = "select * from KTS order by OwnerID";
            using (SqlDataReader reader = cmd.ExecuteReader())
            {

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        RelatedDocumentInfo item = new RelatedDocumentInfo();
                        item.DocumentType = DocumentType.KTS;
                        item.ID = (Guid)reader["ID"];
                        item.OwnerID = (Guid)reader["OwnerID"];
                        item.Owner = (int)reader["Owner"];

                        if (reader["Name"] != DBNull.Value)
                            item.Name = (string)reader["Name"];
                        if (reader["Comment"] != DBNull.Value)
                            item.Comment = (string)reader["Comment"];

                        this.listKTS.Add(item);
                    }
                }
            }

            
            this.listKDT.Clear();
            //загружаем все КДТ по OwnerID
            cmd.CommandText = "select * from KDT order by OwnerID";
            using (SqlDataReader reader = cmd.ExecuteReader())
            {

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        RelatedDocumentInfo item = new RelatedDocumentInfo();
                        // KDT rows do not read Owner, so it stays 0 for them.
                        item.DocumentType = DocumentType.KDT;
                        item.ID = (Guid)reader["ID"];
                        item.OwnerID = (Guid)reader["OwnerID"];

                        if (reader["Name"] != DBNull.Value)
                            item.Name = (string)reader["Name"];
                        if (reader["Comment"] != DBNull.Value)
                            item.Comment = (string)reader["Comment"];

                        this.listKDT.Add(item);
                    }
                }
            }
        }

        //рекурсивная функция
        public BindingList<RelatedDocumentInfo> GetRelatedDocuments(Guid id)
        {
            // Returns every document whose OwnerID equals id, in the order DTS, then KTS, then
            // KDT. Before each one is added, its Next is filled by the same search with its own
            // ID. Example: id G, DTS D1 owned by G and KTS K1 owned by D1 gives [D1], with D1.Next
            // = [K1] and K1.Next empty. The items are the shared list objects, so a later call
            // overwrites their Next.
            BindingList<RelatedDocumentInfo> list = new BindingList<RelatedDocumentInfo>();

            // заполняем ДТС
            for (int i = 0; i < this.listDTS.Count; i++)
            {
                if (this.listDTS[i].OwnerID.Equals(id))
                {
                    this.listDTS[i].Next = this.GetRelatedDocuments(this.listDTS[i].ID);
                    list.Add(this.listDTS[i]);
                }
            }

            //заполняем КТС
            for (int i = 0; i < this.listKTS.Count; i++)
            {
                if (this.listKTS[i].OwnerID.Equals(id))
                {
                    this.listKTS[i].Next = this.GetRelatedDocuments(this.listKTS[i].ID);
                    list.Add(this.listKTS[i]);
                }
            }

            //заполняем КДТ
            for (int i = 0; i < this.listKDT.Count; i++)
            {
                if (this.listKDT[i].OwnerID.Equals(id))
                {
                    this.listKDT[i].Next = this.GetRelatedDocuments(this.listKDT[i].ID);
                    list.Add(this.listKDT[i]);
                }
            }

            // An empty list means id has no children. It also ends each branch of the recursion.
            return list;
        }
    }
}
