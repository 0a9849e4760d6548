/*
 * Wraps a request as its class name plus JSON text so it can travel to the server and back;
 * ToResponse turns a returned command into a typed object.
 */
using System;
using Newtonsoft.Json;

namespace Sector.Account.Clients.Commands
{
    public class Command
    {
        public string ClassName { get; set; }
        public string Message { get; set; }

        public Command(AccountRequest request)
        {
            // A null request leaves both fields null, so ToResponse later throws.
            if (request == null) return;
            ClassName = request.GetType().Name;
            Message = JsonConvert.SerializeObject(request);
        }

        private bool CheckCommandFail()
        {
            return
                string.IsNullOrEmpty(ClassName) ||
                string.IsNullOrEmpty(Message);
        }

        public TResponse ToResponse<TResponse>()
        {
            if (CheckCommandFail()) throw new Exception("Комманда определена не корректно");
            return (TResponse) JsonConvert.DeserializeObject(Message, DetectType());
        }

        private Type DetectType()
        {
            // The short class name is resolved only within this namespace; a name not found there
            // yields a null type.
            return Type.GetType("Sector.Account.Clients.Commands." + ClassName);
        }
    }
}
