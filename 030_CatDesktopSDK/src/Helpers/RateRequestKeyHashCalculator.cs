/*
 * Sets dto.Hash to the Base64 SHA-1 of RateId, Date, Tnved and CountryId appended in that order,
 * each in its default string form with no separator, upper-cased first so keys differing only in
 * letter case hash alike.
 */
using Cat.Desktop.SDK.Dtos;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Cat.Desktop.SDK.Helpers
{
    public static class RateRequestKeyHashCalculator
    {
        public static void SetHash(RateRequestKeyDto dto)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(dto.RateId).Append(dto.Date).Append(dto.Tnved).Append(dto.CountryId);

            using (SHA1Managed sha1 = new SHA1Managed())
            {
                var hashBytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString().ToUpper()));
                dto.Hash = Convert.ToBase64String(hashBytes);
            }
        }
    }
}
