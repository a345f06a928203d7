/*
 * Shows the signed-in state and customer name for the customer menu. Values are copied from an
 * ICustomerChangedMessage at construction and published through SetProperty of the base class.
 */
using QUARENEX.Mobiles.Messages;


namespace QUARENEX.Mobiles.Models
{
	public class CustomerMenuViewModel : ViewModelBase
	{
		#region fields
		private bool _isAuthenticated;
		private string _customerName;
		#endregion

		public CustomerMenuViewModel(ICustomerChangedMessage msg)
		{
			OnCustomerChanged(msg);
		}

		private void OnCustomerChanged(ICustomerChangedMessage obj)
		{
			IsAuthenticated = obj.IsAuthenticated;
			// obj.Customer must be non-null here, even when the customer is not authenticated.
			CustomerName = obj.Customer.Name;
		}

		#region properties
		public bool IsAuthenticated
		{
			get { return _isAuthenticated; }
			set { SetProperty(ref _isAuthenticated, value); }
		}

		public string CustomerName
		{
			get { return _customerName; }
			set { SetProperty(ref _customerName, value); }
		}
		#endregion
	}
}
