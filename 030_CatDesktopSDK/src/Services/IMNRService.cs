/*
 * Contract for document queries: a view filtered by date, code, direction and regime, code
 * exceptions at a date, a goods list, and GetMNRProducts, which pairs each code string with its
 * code row, act and document.
 */
using System;
using System.Collections.Generic;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Models;

namespace Cat.Desktop.SDK.Services
{
    public interface IMNRService
    {
        List<MnrNotTariffViewDto> GetNotTariffView(DateTime date, string tnved, int direction, string regime, bool allRegimes);
        List<MnrCodeExceptionsDto> GetCodeExceptions(DateTime date);
        List<MnrGoodsRopDto> GetGoodsRop();
        List<(string Tnved, IMNRDocsTnvedCode DocsTnvedCode, IMNRNormAct NormAct, IMNRDocument Document)> GetMNRProducts(MNRRequest request);
        List<(int, string)> GetExistingDocumentTypes();
    }
}
