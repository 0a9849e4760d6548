namespace BrokerDataClasses.Classifire
{
    /// <summary>
    /// Номера справочников классификаторов, открываемых из документа личности
    /// (AppData.Dictionarys.GetDictionary). Коды видов документов и участники ВЭД - номера их
    /// справочников (33, 20); у остальных справочников номеров в первом коммите нет, им даны
    /// свободные номера.
    /// </summary>
    public enum TypeGD
    {
        ParticipantsVED = 20,
        DocumentCode = 33,
        DocumentCodeVED = 200,
        OrganizationCode = 201,
        IdentityCardEEC = 202
    }
}
