/*
 * Empty model with only a parameterless constructor and no state.
 */
namespace QUARENEX.Mobiles.Models
{
    public class CustomThemeModel
    {
        #region Constructors

        public CustomThemeModel()
        {
        }

        #endregion
    }
}
