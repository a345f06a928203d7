/*
 * Holds a registration type together with error text.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class RegisterResultModel
    {
        public UserRegistrationType Type { get; set; }
        public string Error { get; set; }
    }
}
