/*
 * A base request that always carries the cached hardware snapshot, plus the response shapes
 * returned for it: a result code with error text, and ticket bytes.
 */
using Sector.Account.Helpers;

namespace Sector.Account.Clients.Commands
{
    public class AccountRequest
    {
        public AccountRequest()
        {
            Hardware = HardwareInfo.Load();
        }

        public HardwareInfo Hardware { get; set; }
    }

    public class AccountResponse : Response
    {
        public byte[] Ticket { get; set; }
    }


    public class Response
    {
        public ResultCode ResultCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
