/*
 * A postal address with contact details, plus the country and state lists an address form picks
 * from.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class AddressModel
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public int? CountryId { get; set; }
        public string CountryName { get; set; }
        public int? StateProvinceId { get; set; }
        public string StateProvinceName { get; set; }
        public string City { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string ZipPostalCode { get; set; }
        public string PhoneNumber { get; set; }
        public int ServiceAreaId { get; set; }
        public bool IsSelected { get; set; }
        public SelectList AvailableCountries { get; set; }
        public SelectList AvailableStates { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so a form can bind to them before any choices
        /// arrive.
        /// </summary>
        public AddressModel()
        {
            AvailableCountries = new SelectList();
            AvailableStates = new SelectList();
        }
    }
}
