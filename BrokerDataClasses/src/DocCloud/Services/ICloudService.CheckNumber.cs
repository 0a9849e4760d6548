using System;
using System.Threading.Tasks;

namespace BrokerDataClasses.DocCloud.Services
{
    public partial interface ICloudService
    {
        /// <summary>
        /// Декларация организации в облаке с этим регистрационным номером (код таможни, дата, номер); null - такой нет.
        /// </summary>
        Task<Cloud.Dto.v1.DeclarationHeader> CheckRegistrationNumber(string customsCode, DateTime date, string number);
    }
}
