/*
 * Mirrors an OAuth 2.0 token response, with snake_case property names that follow that standard's
 * fields.
 */
namespace QUARENEX.Mobiles.Models
{
    public class LoginResultModel
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string error_description { get; set; }
        public string error { get; set; }
    }
}
