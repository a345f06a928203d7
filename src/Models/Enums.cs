/*
 * Value sets for editing cards and addresses, product attribute controls, filter parameters,
 * device types, product templates and delivery screens.
 */
using System;
using System.ComponentModel;

namespace QUARENEX.Mobiles.Models
{
    public enum CardEditType
    {
        CreateBillingCard,
        SaveNewCard,
        EditExistingCard
    }

    /// <summary>
    /// Values jump from 4 to 10, 20 and 30, and none is 0.
    /// </summary>
    public enum AttributeControlType
    {
        DropdownList = 1,
        RadioList = 2,
        Checkboxes = 3,
        TextBox = 4,
        MultilineTextbox = 10,
        Datepicker = 20,
        FileUpload = 30
    }

    public enum AddressEditType
    {
        CreateBillingAddress = 0, 
        CreateShippingAddress = 1, 
        SaveNewCustomerAddress = 2,
        EditExistingCustomerAddress = 3
    }

    /// <summary>
    /// Same numbers as the DTO EAFParameterType, with RecipeCatalog = 100 added.
    /// </summary>
    public enum AjaxFilterParameterType
    {
        Url = -2,
        Search = -1,
        Category = 0,
        Brand = 1,
        PriceRange = 2,
        Attribute = 3,
        SpecificationAttribute = 4,
        Product = 5,
        Filter = 6,
        Store = 7,
        Recipe = 8,
        Ingredient = 9,
        DeliMenu = 10,
        DeliMenuList = 11,
        Circular = 12,
        CircularOffer = 13,
        RecipeCatalog = 100
    }

    /// <summary>
    /// Undefined = 0, Android = 3 and IOS = 4, leaving 1 and 2 unused.
    /// </summary>
    public enum CustomerDeviceType
    {
        Undefined = 0,
        Android = 3,
        IOS = 4
    }

    public enum AddressType
    {
        ExistingAddress = 0, 
        NewAddress = 1,
        PromptTitle = 2
    }

    /// <summary>
    /// No member uses 5; ProductDetailsWithAttributes is 6.
    /// </summary>
    public enum ProductTemplate
    {
        Unknown = 0,
        ProductDetails = 1,
        SingleProductDetails = 2,
        ProductDetailsWithPriceQty = 3,
        ProductDetailsByCase = 4,
        ProductDetailsWithAttributes = 6
    }

    /// <summary>
    /// Implicit values run from Cart = 0 to CheckoutOrder = 4, and SelectNewAddress shares
    /// DeliverOn's value of 1.
    /// </summary>
    public enum DeliveryScreenType
    {
        Cart,
        DeliverOn,
        CheckoutShipping,
        CheckoutBilling, CheckoutOrder,
        // The address step of the Deliver On screen, under the name SelectAddressFragment uses.
        SelectNewAddress = DeliverOn
    }
}
