/*
 * Imports data from Excel and applies it to the given marking.
 */
using Broker.GTD.R2.G33Components.Models;

namespace Broker.GTD.R2.G33Components;

public interface IG33_3ExcelImportService
{
  void ImportAndSet(G33_3Marking marking);
}
