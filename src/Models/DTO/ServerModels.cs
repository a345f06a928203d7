/*
 * The shipping kinds with fixed numeric values, next to several model classes declared without
 * members.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Each value is set explicitly, so adding a member cannot shift the existing numbers.
    /// </summary>
    public enum EnumShippingType
    {
        Delivery = 0,
        PickUp = 1,
        ShipsByDate = 2
    }

    public class CategoryEditorModel
    {
    }

    public class CircularOfferViewModel
    {
    }

    public class CustomerNavigationModel
    {
    }

    public class IngredientModel
    {
    }

    public class RecurringOrderModel
    {
    }

    public class ProductVariantAttributeValue
    {
    }
}
