using System;
using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Иностранные лица».
    /// </summary>
    [Dictionary]
    public class sprForeignPersons : BaseDictionary
    {
        public sprForeignPersons()
        {
            ID = (int)DictionarysID.sprForeignPerson;
            Name = "Иностранные лица";
            fList = new BindingList<sprForeignPersonsRec>();
            fOriginalList = new BindingList<sprForeignPersonsRec>();
            Load("ForeignPersons");
        }

        /// <summary>
        /// Если в справочнике есть лицо с тем же наименованием, запись получает его ключ, и Save
        /// обновит его вместо добавления дубликата.
        /// </summary>
        public void AssignExistingKeyByName(sprForeignPersonsRec row)
        {
            foreach (sprForeignPersonsRec rec in fOriginalList)
            {
                if (string.Equals(rec.Name, row.Name, StringComparison.OrdinalIgnoreCase))
                {
                    row.ID = rec.ID;
                    row.TakeStoredState(rec);
                    return;
                }
            }
        }

        /// <summary>
        /// Заменяет в списках справочника запись с тем же ключом на row или добавляет row.
        /// </summary>
        public void ReplaceOrAddInMemory(sprForeignPersonsRec row)
        {
            foreach (IBindingList list in new[] { fOriginalList, fList })
            {
                int index = -1;
                for (int i = 0; i < list.Count; i++)
                {
                    if (((sprForeignPersonsRec)list[i]).ID == row.ID)
                    {
                        index = i;
                        break;
                    }
                }
                if (index >= 0)
                {
                    list[index] = row;
                }
                else
                {
                    list.Add(row);
                }
            }
        }
    }
}
