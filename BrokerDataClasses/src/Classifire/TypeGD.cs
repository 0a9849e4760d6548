namespace BrokerDataClasses.Classifire
{
    /// <summary>
    /// Номера справочников классификаторов, открываемых из документа личности
    /// (AppData.Dictionarys.GetDictionary): номера их справочников. Вид документа, кем выдан и
    /// вид документа ЕАЭС - те, что открывает та же ссылка карточки eIdentityCard_R2 (23, 24, 74);
    /// коды видов документов для АСТАНА-1 читаются записями sprDocumentCodeRec справочника 33.
    /// </summary>
    public enum TypeGD
    {
        ParticipantsVED = 20,
        DocumentCode = 23,
        DocumentCodeVED = 33,
        OrganizationCode = 24,
        IdentityCardEEC = 74
    }
}
