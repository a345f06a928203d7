/*
 * Holds a simple outcome: a flag, a message and error text.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class ResultModel
    {
        public bool result { get; set; }
        public string message { get; set; }
        public string error { get; set; }
    }
}
