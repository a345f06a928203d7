/*
 * Declares one shared string constant, Shutdown, readable from any code.
 */
namespace QUARENEX.Mobiles.Messages
{
    public static class Messages
    {
        public static readonly string Shutdown = "SHUTDOWN";
    }
}
