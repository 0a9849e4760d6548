using DevExpress.Xpf.Core;

namespace Broker
{
    public partial class MainWindow
    {
        /// <summary>
        /// Rereads the document list of the start page when it is open (after declarations were imported).
        /// </summary>
        public void RefreshStartPageDataSource()
        {
            foreach (DXTabItem page in Tabs.Items)
            {
                PageInfo info = page.Tag as PageInfo;
                if (info?.Type == PageInfo.PageType.StartPage)
                    (info.UC as IDocStart)?.DataSource?.Refresh();
            }
        }
    }
}
