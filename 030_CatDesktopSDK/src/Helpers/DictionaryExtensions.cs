/*
 * Adds a RateRequestResult to a dictionary keyed by the request's Hash, but only when that hash is
 * absent. The first request seen for a hash is kept, and later duplicates leave the existing entry
 * and its Rates untouched.
 */
using System.Collections.Generic;

using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Models;

namespace Cat.Desktop.SDK.Helpers
{
    public static class DictionaryExtensions
    {
        public static void AddRateRequestIfNotExists(this Dictionary<string, RateRequestResult> dictionary, RateRequestKeyDto request)
        {
            if (!dictionary.ContainsKey(request.Hash))
            {
                dictionary.Add(
                    request.Hash,
                    new RateRequestResult
                    {
                        Key = request
                    }
                );
            }
        }
    }
}
