/*
 * Two states with fixed values: PageLoaded = 0 and SuccessfullyFinished = 1.
 */
namespace QUARENEX.Mobiles.Enums
{
    public enum ContactUsStatusType
    {
        PageLoaded = 0,
        SuccessfullyFinished = 1
    }
}
