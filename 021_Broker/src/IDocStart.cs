/*
 * The document start view: it exposes the documents and templates grids, which tabs are open and
 * the data source. It also sets the header, hides columns, switches between statement and transit
 * modes, saves or resets the grid state, and reloads documents asynchronously.
 */
using System.Threading.Tasks;
using BrokerDataClasses;
using DevExpress.Xpf.Grid;

namespace Broker
{
  public interface IDocStart
  {
    bool IsCatalogTabOpened { get; }
    bool IsTemplatesTabOpened { get; }
    DataShowBase DataSource { get; set; }
    GridControl GridDocuments { get; }
    TableViewEx ViewDocuments { get; }
    GridControl GridTemplates { get; }

    void SetHeader(string h, int w = 95);
    void HideColums(byte i = 0);
    void SetStatementMode();
    void SetStatementDTMode();
    void SetTransitMode();
    void SaveGridState();
    void ResetGridState();
    Task ReloadDocuments();
  }
}
