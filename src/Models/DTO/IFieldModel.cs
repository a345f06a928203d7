/*
 * Declares an empty class with only a public parameterless constructor.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class IFieldModel
    {
        public IFieldModel()
        {
        }
    }
}
