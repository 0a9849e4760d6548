/*
 * Imports data from Excel and applies it to the given G40.
 */
using BrokerDataClasses;

namespace Broker.GTD.R2.G40Components;

public interface IG40ExcelImportService
{
  void ImportAndSet(G40 g40);
}
