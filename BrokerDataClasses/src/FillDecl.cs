namespace BrokerDataClasses
{
    /// <summary>
    /// Which part of its owner an identification number belongs to, i.e. what a participant found
    /// by that number fills.
    /// </summary>
    public enum FillDecl
    {
        None,
        decl,
        Declarant,
        Декларант_ФЛ_ЮЛ,
        Декларант_Предст_ФЛ_ЮЛ,
        Carrier,
        Transit,
        Copy,
        Branch,
        BranchDescription,
        department,
        Recepient,
        OfferSender,
        OfferFillialSender
    }
}
