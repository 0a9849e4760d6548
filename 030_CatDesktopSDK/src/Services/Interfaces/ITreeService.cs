/*
 * Contract for reading the code tree: counts and lists of expired, actual and additional entries
 * at a given date, the descriptions of one code at a date, the rows between two dates, and the
 * whole tree as a flat list fetched asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Dtos;

namespace Cat.Desktop.SDK.Services.Interfaces
{
    public interface ITreeService
    {
        List<TnvedDescriptionDto> GetDescription(DateTime date, string tnved);
        int GetExpiredCount(DateTime date);
        List<ITnved> GetExpired(DateTime date);
        int GetCount(DateTime date);
        List<ITnved> GetActual(DateTime date);
        List<ITnved> GetRange(DateTime from, DateTime to);
        int GetAdditionalCount(DateTime date);
        List<TnvedAdditionalCodes> GetAdditional(DateTime date);
        Task<List<ITnved>> GetFlatTree();
    }
}
