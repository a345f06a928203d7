/*
 * Models for the customer's account screens: profile fields with lists of countries, states,
 * mobile carriers and time zones; the lists a registration form starts from; and the fields of a
 * contact message.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class CustomerInfoModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string ZipPostalCode { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Unlike AddressModel, these ids are plain ints, so an unset country or state reads as 0,
        /// not null.
        /// </summary>
        public int CountryId { get; set; }
        public int StateProvinceId { get; set; }
        public int MobileCarrierId { get; set; }
        public SelectList AvailableCountries { get; set; }
        public SelectList AvailableStates { get; set; }
        public SelectList AvailableMobileCarriers { get; set; }
        public SelectList AvailableTimeZones { get; set; }

        /// <summary>
        /// Every list is created empty, so code that binds to it never meets null before choices
        /// arrive.
        /// </summary>
        public CustomerInfoModel()
        {
            AvailableCountries = new SelectList();
            AvailableStates = new SelectList();
            AvailableMobileCarriers = new SelectList();
            AvailableTimeZones = new SelectList();
        }
    }

    public class RegisterModel
    {
        public SelectList AvailableCountries { get; set; }
        public SelectList AvailableStates { get; set; }
        public SelectList AvailableTimeZones { get; set; }

        public RegisterModel()
        {
            AvailableCountries = new SelectList();
            AvailableStates = new SelectList();
            AvailableTimeZones = new SelectList();
        }
    }

    public class ContactUsModel
    {
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// The order id is free text here, not a number.
        /// </summary>
        public string OrderId { get; set; }
        public string Enquiry { get; set; }
    }
}
