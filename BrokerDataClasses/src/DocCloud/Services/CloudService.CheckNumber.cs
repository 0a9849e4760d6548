/*
 * Asks the cloud whether a registration number made of customs code, date and number is already
 * taken. Returns the conflicting declaration's header, or null when the number is free.
 */
using System;
using System.Threading.Tasks;
using Cloud.Dto.v1;
using Cloud.SDK.Helpers;

namespace BrokerDataClasses.DocCloud.Services
{
    public partial class CloudService
    {
        public const string CheckNumberRoute = RoutesHelper.Declaration.BASE + "/checknumber";

        public async Task<DeclarationHeader> CheckRegistrationNumber(string customsCode, DateTime date, string number)
        {
            var response = await client.Post<DeclarationCheckNumberResponse>(CheckNumberRoute, new DeclarationCheckNumberRequest
            {
                BIN = AppData.ActiveKey?.Profile?.BIN,
                RegNum1 = customsCode,
                RegNum2 = date.Date,
                RegNum3 = number
            });
            if (!response.Exists)
                return null;
            // When the number exists but the server sends no conflict details, a header is built
            // from the inputs as code/date/number, with the date written as ddMMyy.
            return response.ConflictDeclaration ?? new DeclarationHeader { RegistrationNumber = $"{customsCode}/{date:ddMMyy}/{number}" };
        }
    }
}
