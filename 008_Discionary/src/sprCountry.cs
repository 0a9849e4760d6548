/*
 * Defines a country record and a country dictionary that loads its records from the Country table
 * when it is constructed. Each setter on the record raises a change notification only when the
 * value really changes. The dictionary's lookups scan the loaded list in order and return the
 * first match, or null if none matches. Two records count as the same entry when their Code values
 * are equal.
 */
using System;
using System.ComponentModel;
using Sector.Core;
using BaseDict;

namespace BrokerDataClasses.Spr
{
[SaveClass(AutoIncKey=false, TableName="Country", IsHistoryTable=false)]
public class sprCountryRec : BaseDictionaryRecord
{
    /// <summary>
    /// Backing fields start as null until Load or a setter fills them.
    /// </summary>
    private string fCode;
    private string fFullName;
    private string fName;
    private string fCodeLat;
    private string fCodeLat2;

    [NeedSave]
    public Guid ID { get; set; }

    [ DictionaryGridColumn(Name="Код", Width = 80, Sort = GridColumnSort.Ascending),
      NeedSave]
    public string Code
    {
        get { return fCode; }
        set
        {
            // Assigning the current value returns early, so no change notification is raised; the
            // other setters follow the same pattern.
            if (fCode == value) return;
            fCode = value;
            DoPropertyChanged("Code");
        }
    }

    [ DictionaryGridColumn(Name="Полное наименование", Width = 250, ColumnFilter=GridColumnFilter.Like),
      NeedSave]
    public string FullName
    {
        get { return fFullName; }
        set
        {
            if (fFullName == value) return;
            fFullName = value;
            DoPropertyChanged("FullName");
        }
    }

    [ DictionaryGridColumn(Name="Наименование", Width = 200),
      NeedSave]
    public string Name
    {
        get { return fName; }
        set
        {
            if (fName == value) return;
            fName = value;
            DoPropertyChanged("Name");
        }
    }

    [ DictionaryGridColumn(Name="Код лат.", Width = 100),
      NeedSave]
    public string CodeLat
    {
        get { return fCodeLat; }
        set
        {
            if (fCodeLat == value) return;
            fCodeLat = value;
            DoPropertyChanged("CodeLat");
        }
    }

    [ DictionaryGridColumn(Name="Код лат. 2", Width = 100),
      NeedSave]
    public string CodeLat2
    {
        get { return fCodeLat2; }
        set
        {
            if (fCodeLat2 == value) return;
            fCodeLat2 = value;
            DoPropertyChanged("CodeLat2");
        }
    }

    public sprCountryRec()
    {
    }

    public override bool EqualsID(object obj)
    {
        // Only Code is compared, so records with different ID Guids but equal Codes count as the
        // same entry, and two null Codes also match.
        return obj is sprCountryRec rec && rec.Code == Code;
    }
}

[DictionaryAttribute]
[DictionaryWindowAttribute(Width = 760, Height = 550)]
public class sprCountry : BaseDictionary
{
    public sprCountry()
    {
        ID = 1;
        Name = "Страны";
        WindowTypeName = null;
        // The lists must exist before Load fills them from the Country table.
        fList = new BindingList<sprCountryRec>();
        fOriginalList = new BindingList<sprCountryRec>();
        Load("Country");
    }

    public sprCountryRec GetCountryByCode(string code)
    {
        // A null code returns null at once, since code.Trim() below would otherwise throw.
        if (code == null)
            return null;
            
        // Code must match exactly, while CodeLat and CodeLat2 are compared after trimming and
        // upper-casing. For example, " us " finds a record whose CodeLat2 is "US", but not a
        // record whose only match is a Code of "US". Empty Latin codes are skipped.
        foreach (sprCountryRec rec in fList)
            if ((rec.Code == code) ||
                ((!string.IsNullOrEmpty(rec.CodeLat)) &&
                 (rec.CodeLat.Trim().ToUpper() == code.Trim().ToUpper())) ||
                ((!string.IsNullOrEmpty(rec.CodeLat2)) &&
                 (rec.CodeLat2.Trim().ToUpper() == code.Trim().ToUpper())))
                return rec;

        return null;
    }

    /// <summary>
    /// Looks up a country by its two-letter Latin code (CodeLat2), ignoring spaces and case.
    /// </summary>
    public sprCountryRec GetCountryByCodeLat2(string code)
    {
        if (code == null)
            return null;
        // Only CodeLat2 is checked; the first record in list order that matches wins.
        foreach (sprCountryRec rec in fList)
            if (!string.IsNullOrEmpty(rec.CodeLat2) && rec.CodeLat2.Trim().ToUpper() == code.Trim().ToUpper())
                return rec;
        return null;
    }

    public override object GetDictionaryRecord(object obj)
    {
        return null;
    }
}
}
