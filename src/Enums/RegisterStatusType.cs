/*
 * Registration page states with fixed values: PageLoaded = 0, SuccessfullyFinished = 1.
 */
namespace QUARENEX.Mobiles.Enums
{
    public enum RegisterStatusType
    {
        PageLoaded = 0,
        SuccessfullyFinished = 1
    }
}
