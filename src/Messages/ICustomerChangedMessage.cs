/*
 * Contract for a message that carries a settable authentication flag and a settable CustomerInfo.
 */
using QUARENEX.Mobiles.Messages;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Contexts;

namespace QUARENEX.Mobiles.Messages
{
    public interface ICustomerChangedMessage
    {
        bool IsAuthenticated { get; set; }
        QUARENEX.Mobiles.Services.Contexts.CustomerInfo Customer { get; set; }
    }
}
