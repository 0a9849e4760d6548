namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Направление перемещения товара для справки по товару.
    /// </summary>
    public enum GoodsHelpDirection
    {
        NonDetected,
        Import,
        Export,
        In = Import,
        Out = Export,
        import = Import,
        export = Export,
    }
}
