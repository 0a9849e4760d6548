namespace Broker
{
    public partial class MainWindow
    {
        // Tool windows over the open declaration, while they are open.
        private SummaryWindow fSummaryWindow;
        private AmountWindow fAmountWindow;
        private CloudFLKWindow fCloudFLKWindow;
    }
}
