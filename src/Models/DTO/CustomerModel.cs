using System;
using QUARENEX.Mobiles.Enums;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// The customer as the work context sends it; mapped onto Models.CustomerModel.
    /// </summary>
    public class CustomerModel
    {
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public int Id { get; set; }
        public DateTime? SelectedDeliveryDate { get; set; }
        public bool IsGuest { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsAppTester { get; set; }
        public CustomerDeliveryType CustomerDeliveryType { get; set; }
    }
}
