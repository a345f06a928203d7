/*
 * Holds the signed-in customer's account data for the UI and sends each account action through the
 * shared StoreClient. Fetch methods replace the cached info, address, card and order models only
 * when the call returns a model of the expected type, so a failed fetch keeps the previous copy.
 * Save methods copy each option list aside, empty it so the JSON body leaves it out, send the
 * model, then put the items back so the same object can keep backing the form. Successful address
 * and card changes also update the cached lists, either in place or by fetching them again.
 * Objects made through Instance or the public constructor both use StoreClient.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Net.Http;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Models
{
    /// <summary>
    /// consume data to display on GUI
    /// </summary>
    public class MyAccountViewModel
    {
        /// <summary>
        /// Created on the first read of Instance; the public constructor can still create other,
        /// separate objects.
        /// </summary>
        private static MyAccountViewModel _instance;

        /// <summary>
        /// Set from StoreClient.Instance in the constructor, so every object of this class talks
        /// through the same client.
        /// </summary>
        private readonly StoreClient _storeClient;

        /// <summary>
        /// Cached models filled by the Get methods and read or changed by the save, add, edit and
        /// delete methods; each stays null until its first successful fetch or a set through its
        /// property.
        /// </summary>
        private CustomerInfoModel _customerInformationModel;
        private CustomerAddressListModel _customerAddressListModel;
        private CustomerCardListModel _customerCardListModel;
        private CustomerOrderListModel _customerOrderListModel;
        /// <summary>
        /// Creates the object on first access and returns that same object on every later read.
        /// </summary>
        public static MyAccountViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MyAccountViewModel();

                }
                return _instance;
            }
        }

        /// <summary>
        /// Holds whatever the last get, cancel or renew call returned, so the UI can read the
        /// latest subscription without another request.
        /// </summary>
        public CustomerSubscriptionModel Subscription { get; set; }
        public MyAccountViewModel()
        {
            _storeClient = StoreClient.Instance;
        }

        public async Task<CustomerSubscriptionModel> GetCustomerSubscription()
        {
            Subscription = await _storeClient.GetCustomerSubscription();
            return Subscription;
        }
        /// <summary>
        /// Keeps the server's reply in Subscription so it shows the state after cancelling;
        /// RenewCustomerSubscription below follows the same pattern.
        /// </summary>
        public async Task<CustomerSubscriptionModel> CancelCustomerSubscription(int Id)
        {
            Subscription = await _storeClient.CancelCustomerSubscription(Id);
            return Subscription;
        }
        public async Task<CustomerSubscriptionModel> RenewCustomerSubscription(int Id)
        {
            Subscription = await _storeClient.RenewCustomerSubscription(Id);
            return Subscription;
        }
        public CustomerInfoModel CustomerInformationModel
        {
            get
            {
                return _customerInformationModel;
            }
            set
            {
                _customerInformationModel = value;
            }
        }
        public async Task GetCustomerInformation()
        {
            // The 'as' cast turns a result of any other type into null, which the check below
            // treats like a failed call, leaving the cache untouched.
            var customerInformationModel = (await _storeClient.GetCustomerInformationAsync()) as CustomerInfoModel;
            if (customerInformationModel != null)
            {
                _customerInformationModel = customerInformationModel;
            }
        }

        /// <summary>
        /// Needs a cached model from GetCustomerInformation or the property setter. Each of the
        /// four option lists is copied aside, emptied so it is not sent, and appended back after
        /// the request returns. A list that is null stays null and is skipped both times.
        /// </summary>
        public async Task<JsonOperationResult<string>> SaveCustomerInformation()
        {
            SelectList _AvailableCountries = new SelectList();
            if (_customerInformationModel.AvailableCountries != null)
            {
                _AvailableCountries.AddRange(_customerInformationModel.AvailableCountries);
                _customerInformationModel.AvailableCountries.Clear();
            }

            SelectList _AvailableStates = new SelectList();
            if (_customerInformationModel.AvailableStates != null)
            {
                _AvailableStates.AddRange(_customerInformationModel.AvailableStates);
                _customerInformationModel.AvailableStates.Clear();
            }

            SelectList _AvailableMobileCarriers = new SelectList();
            if (_customerInformationModel.AvailableMobileCarriers != null)
            {
                _AvailableMobileCarriers.AddRange(_customerInformationModel.AvailableMobileCarriers);
                _customerInformationModel.AvailableMobileCarriers.Clear();
            }

            SelectList _AvailableTimeZones = new SelectList();
            if (_customerInformationModel.AvailableTimeZones != null)
            {
                _AvailableTimeZones.AddRange(_customerInformationModel.AvailableTimeZones);
                _customerInformationModel.AvailableTimeZones.Clear();
            }

            // The restore steps below run only after this call completes without throwing.
            var ret = await _storeClient.SaveCustomerInformationAsync(JsonHelper.Serialize(_customerInformationModel));

            if (_customerInformationModel.AvailableCountries != null)
            {
                _customerInformationModel.AvailableCountries.AddRange(_AvailableCountries);
            }
            if (_customerInformationModel.AvailableStates != null)
            {
                _customerInformationModel.AvailableStates.AddRange(_AvailableStates);
            }
            if (_customerInformationModel.AvailableMobileCarriers != null)
            {
                _customerInformationModel.AvailableMobileCarriers.AddRange(_AvailableMobileCarriers);
            }
            if (_customerInformationModel.AvailableTimeZones != null)
            {
                _customerInformationModel.AvailableTimeZones.AddRange(_AvailableTimeZones);
            }
            return ret;
        }

        public async Task<JsonOperationResult<string>> DeleteAccount()
        {
            var ret = await _storeClient.DeleteAccountAsync();
            return ret;
        }

        /// <summary>
        /// Fetches the states for a country, rebuilds the cached model's AvailableStates to match,
        /// and returns a new list. The cached list is emptied before the reply is checked, so a
        /// null reply or a country with no states leaves AvailableStates empty and returns an empty
        /// list. Each item carries the state id as text in Value and the name in Text; a state with
        /// id 5 named Ohio becomes Value "5", Text "Ohio".
        /// </summary>
        public async Task<SelectList> GetStates(string countryId)
        {
            var states = await _storeClient.GetStatesByCountry(countryId, true);

            if (_customerInformationModel != null)
            {
                if (_customerInformationModel.AvailableStates == null)
                {
                    // A null list is replaced with an empty one so the AddRange below always has a
                    // list to add to.
                    _customerInformationModel.AvailableStates = new SelectList();
                }
                else
                {
                    _customerInformationModel.AvailableStates.Clear();
                }
            }
            if (states != null && states.Count > 0)
            {
                // A separate list lets the caller get the items even when no customer model is
                // cached.
                var stateList = new SelectList();
                foreach (var state in states)
                {
                    stateList.Add(new SelectListItem() { Value = state.id.ToString(), Text = state.name });
                }
                if (_customerInformationModel != null)
                {
                    _customerInformationModel.AvailableStates.AddRange(stateList);
                }
                return stateList;
            }
            return new SelectList();
        }

        public CustomerAddressListModel CustomerAddressListModel
        {
            get
            {
                return _customerAddressListModel;
            }
            set
            {
                _customerAddressListModel = value;
            }
        }
        public async Task GetAddresses()
        {
            // Same type check as GetCustomerInformation: the cache is replaced only by a real
            // CustomerAddressListModel.
            var customerAddressListModel = (await _storeClient.GetAddressesAsync()) as CustomerAddressListModel;
            if (customerAddressListModel != null)
            {
                _customerAddressListModel = customerAddressListModel;
            }
        }

        public async Task<CustomerAddressEditModel> GetAddAddress()
        {
            var customerAddressEditModel = await _storeClient.GetAddAddressAsync();
            return customerAddressEditModel;
        }

        /// <summary>
        /// Builds a form-style body whose keys match the server's field names. StateProvinceId goes
        /// out under two keys, and the state name under a third. Text values are form-encoded.
        /// </summary>
        public async Task<bool> ValidateAddress(AddressModel newAddress)
        {
            // Numeric ids go in as they are, while text fields pass through WebUtility.UrlEncode,
            // so a space becomes '+' and '&' becomes '%26' and cannot split a field in two.
            var request = $"ShippingNewAddress.Id={newAddress.Id}&ShippingNewAddress.FirstName={WebUtility.UrlEncode(newAddress.FirstName)}&ShippingNewAddress.LastName={WebUtility.UrlEncode(newAddress.LastName)}&ShippingNewAddress.Address1={WebUtility.UrlEncode(newAddress.Address1)}&ShippingNewAddress.Address2={WebUtility.UrlEncode(newAddress.Address2)}&ShippingNewAddress.City={WebUtility.UrlEncode(newAddress.City)}&ShippingNewAddress.StateProvinceId={newAddress.StateProvinceId}&state-select-add-address={WebUtility.UrlEncode(newAddress.StateProvinceName)}&state-select-add-address-md={newAddress.StateProvinceId}&ShippingNewAddress.ZipPostalCode={WebUtility.UrlEncode(newAddress.ZipPostalCode)}&ShippingNewAddress.Email={WebUtility.UrlEncode(newAddress.Email)}&ShippingNewAddress.PhoneNumber={WebUtility.UrlEncode(newAddress.PhoneNumber)}&ShippingNewAddress.CountryId={newAddress.CountryId}";

            var result = await _storeClient.ValidateAddressAsync(request);
            return result;
        }
        /// <summary>
        /// Unlike SaveCustomerInformation, this expects both option lists on newAddress.Address to
        /// be non-null. Returns the server's error text when it reports one, otherwise an empty
        /// string, including when the response is null.
        /// </summary>
        public async Task<string> AddAddress(CustomerAddressEditModel newAddress)
        {
            SelectList _AvailableCountries = new SelectList();
            _AvailableCountries.AddRange(newAddress.Address.AvailableCountries);

            SelectList _AvailableStates = new SelectList();
            _AvailableStates.AddRange(newAddress.Address.AvailableStates);

            newAddress.Address.AvailableCountries.Clear();
            newAddress.Address.AvailableStates.Clear();
            var result = await _storeClient.AddAddressAsync(JsonHelper.Serialize(newAddress));

            // The lists are put back before the result is examined, so the form keeps its choices
            // whether the save failed or succeeded.
            newAddress.Address.AvailableCountries.AddRange(_AvailableCountries);
            newAddress.Address.AvailableStates.AddRange(_AvailableStates);

            if (result != null)
            {
                if(result.isError)
                {
                    return result.Error;
                }
                //new item must be insert
                if (_customerAddressListModel == null)
                {
                    _customerAddressListModel = new CustomerAddressListModel();
                }
                // Appends the address object the server returned, not the edited input; this needs
                // a newly created list model to start with a non-null Addresses collection.
                _customerAddressListModel.Addresses.Add(result.Address);
                return string.Empty;
            }
            return string.Empty;
        }

        public async Task<CustomerAddressEditModel> GetEditAddress(AddressModel address)
        {
            var addressId = address.Id;
            var editaddress = await _storeClient.GetEditAddressAsync(addressId);
            return editaddress;
        }

        /// <summary>
        /// Same stash-and-restore of the two option lists as AddAddress. On success the cached
        /// entry whose Id matches the returned address is replaced at the same position, so this
        /// needs the address list cached and holding that Id. Error text or an empty string is
        /// returned as in AddAddress.
        /// </summary>
        public async Task<string> SaveEditAddress(int addressId, CustomerAddressEditModel address)
        {
            SelectList _AvailableCountries = new SelectList();
            _AvailableCountries.AddRange(address.Address.AvailableCountries);

            SelectList _AvailableStates = new SelectList();
            _AvailableStates.AddRange(address.Address.AvailableStates);

            address.Address.AvailableCountries.Clear();
            address.Address.AvailableStates.Clear();

            var result = await _storeClient.SaveEditAddressAsync(addressId, JsonHelper.Serialize(address));

            address.Address.AvailableCountries.AddRange(_AvailableCountries);
            address.Address.AvailableStates.AddRange(_AvailableStates);

            if (result != null)
            {
                if(result.isError)
                {
                    return result.Error;
                }
                //update new item
                var existsModel = _customerAddressListModel.Addresses.FirstOrDefault(x => x.Id == result.Address.Id);
                // Removing and then inserting at the same index keeps the order: an entry third of
                // five stays third instead of moving to the end.
                int index = _customerAddressListModel.Addresses.IndexOf(existsModel);
                _customerAddressListModel.Addresses.RemoveAt(index);
                _customerAddressListModel.Addresses.Insert(index, result.Address);
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// The cached entry is removed only when the server replies with exactly "true"; any other
        /// reply leaves the list unchanged. Matching is by Id, so the object passed in need not be
        /// the cached instance.
        /// </summary>
        public async Task DeleteAddress(AddressModel address)
        {
            var addressId = address.Id;
            var result = await _storeClient.DeleteAddressAsync(addressId);
            if (result != null)
            {
                if (result == "true" && _customerAddressListModel.Addresses != null)
                {
                    var model = _customerAddressListModel.Addresses.FirstOrDefault(x => x.Id == addressId);
                    if (model != null)
                    {
                        _customerAddressListModel.Addresses.Remove(model);
                    }
                }
            }
        }

        public CustomerCardListModel CustomerCardListModel
        {
            get
            {
                return _customerCardListModel;
            }
            set
            {
                _customerCardListModel = value;
            }
        }
        public async Task GetCards()
        {
            // Same type check as the other fetches; the cached card list changes only on a real
            // CustomerCardListModel.
            var customerCardListModel = (await _storeClient.GetCardsAsync()) as CustomerCardListModel;
            if (customerCardListModel != null)
            {
                _customerCardListModel = customerCardListModel;
            }
        }

        public async Task<PaymentInfoModel> GetAddCard()
        {
            // A reply of another type comes back to the caller as null.
            var paymentInfoModel = (await _storeClient.GetAddCardAsync()) as PaymentInfoModel;
            return paymentInfoModel;
        }
        /// <summary>
        /// The option lists are removed before sending and put back once the request returns.
        /// The card number and security code are swapped for gateway tokens when the payment config
        /// allows it. Returns the server's error text or the failure's, or an empty string for
        /// success.
        /// </summary>
        public async Task<string> AddCard(PaymentInfoModel paymentInfo)
        {
            try
            {
                SelectList creditCardTypes = new SelectList();
                creditCardTypes.AddRange(paymentInfo.CreditCardTypes);

                SelectList expireYears = new SelectList();
                expireYears.AddRange(paymentInfo.ExpireYears);

                SelectList expireMonths = new SelectList();
                expireMonths.AddRange(paymentInfo.ExpireMonths);

                paymentInfo.CreditCardTypes.Clear();
                paymentInfo.ExpireYears.Clear();
                paymentInfo.ExpireMonths.Clear();

                PaymentConfig paymentConfig = WorkContext.Instance.PaymentConfig;
                // Tokenizing runs only when a payment config exists, its provider name equals the
                // value checked here and a public-facing key is set; otherwise the raw number and
                // code go to AddCardAsync.
                if (paymentConfig != null && paymentConfig.ProviderName == "Fidelipay" && !string.IsNullOrEmpty(paymentConfig.IFieldsPublicFacingKey))
                {
                    // Body for the token request; mode picks what the data field holds, the card
                    // number here and the security code in the second request.
                    var model = new
                    {
                        data = paymentInfo.CardNumber,
                        apiKey = paymentConfig.IFieldsPublicFacingKey,
                        clientId = paymentConfig.SoftwareName,
                        clientVersion = paymentConfig.SoftwareVersion,
                        mode = "card",
                        apiVersion = "2.5.1905.0801"
                    };

                    var tokenResponse = await _storeClient.RequestTokenFromIFieldsAsync(JsonHelper.Serialize(model));

                    if (tokenResponse != null)
                    {
                        if (tokenResponse.XResultData != null)
                        {
                            // The raw number is cleared only once a non-empty token replaces it; a
                            // failed or empty token reply leaves the number in place, and it is
                            // then sent as it is.
                            if (!string.IsNullOrEmpty(tokenResponse.XResultData.XToken))
                            {
                                paymentInfo.CreditCardNumberToken = tokenResponse.XResultData.XToken;
                                paymentInfo.CardNumber = string.Empty;
                            }
                        }
                    }

                    var model2 = new
                    {
                        data = paymentInfo.CardCode,
                        apiKey = paymentConfig.IFieldsPublicFacingKey,
                        clientId = paymentConfig.SoftwareName,
                        clientVersion = paymentConfig.SoftwareVersion,
                        mode = "cvv",
                        apiVersion = "2.5.1905.0801"
                    };

                    // Second token request with the same key and client fields, for the security
                    // code; it runs even if the number could not be tokenized.
                    var tokenResponse2 = await _storeClient.RequestTokenFromIFieldsAsync(JsonHelper.Serialize(model2));

                    if (tokenResponse2 != null)
                    {
                        if (tokenResponse2.XResultData != null)
                        {
                            if (!string.IsNullOrEmpty(tokenResponse2.XResultData.XToken))
                            {
                                paymentInfo.CvvToken = tokenResponse2.XResultData.XToken;
                                paymentInfo.CardCode = string.Empty;
                            }
                        }
                    }
                }

                // The option lists are restored only if this call returns; if this or a token call
                // throws, the catch returns the message and the lists stay empty.
                var result = await _storeClient.AddCardAsync(JsonHelper.Serialize(paymentInfo));
                paymentInfo.CreditCardTypes.AddRange(creditCardTypes);
                paymentInfo.ExpireYears.AddRange(expireYears);
                paymentInfo.ExpireMonths.AddRange(expireMonths);
                if (result != null)
                {
                    // Success is the exact lowercase text "true", because true.ToString() gives
                    // "True"; any other non-null reply is returned as the error text.
                    if (result != true.ToString().ToLower())
                    {
                        return result;
                    }
                    // Refreshes the cached card list from the server instead of inserting the new
                    // card locally.
                    await this.GetCards();
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            // Reached only when AddCardAsync returns null.
            return "The card could not be saved. Please try again.";
        }

        public async Task<PaymentInfoModel> GetEditCard(CreditCardModels card)
        {
            var cardId = card.Id;
            var editcard = await _storeClient.GetEditCardAsync(cardId);
            return editcard;
        }

        /// <summary>
        /// Unlike AddCard, this sends the card fields without tokenizing them. The option lists and
        /// the result are handled the same way.
        /// </summary>
        public async Task<string> SaveEditCard(PaymentInfoModel paymentInfo)
        {
            try
            {
                SelectList creditCardTypes = new SelectList();
                creditCardTypes.AddRange(paymentInfo.CreditCardTypes);

                SelectList expireYears = new SelectList();
                expireYears.AddRange(paymentInfo.ExpireYears);

                SelectList expireMonths = new SelectList();
                expireMonths.AddRange(paymentInfo.ExpireMonths);

                paymentInfo.CreditCardTypes.Clear();
                paymentInfo.ExpireYears.Clear();
                paymentInfo.ExpireMonths.Clear();

                // CardNumber and CardCode are serialized with whatever values paymentInfo holds.
                var result = await _storeClient.SaveEditCardAsync(JsonHelper.Serialize(paymentInfo));
                paymentInfo.CreditCardTypes.AddRange(creditCardTypes);
                paymentInfo.ExpireYears.AddRange(expireYears);
                paymentInfo.ExpireMonths.AddRange(expireMonths);
                if (result != null)
                {
                    // Same rule as AddCard: only the exact text "true" counts as success, followed
                    // by a fresh fetch of the card list.
                    if (result != true.ToString().ToLower())
                    {
                        return result;
                    }
                    await this.GetCards();
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            // Reached only when SaveEditCardAsync returns null.
            return "The card could not be saved. Please try again.";
        }

        /// <summary>
        /// Removes the given card from the cached list for any non-null reply, whatever its text.
        /// Removal goes through the list's Remove, so the entry is found by the item's equality
        /// rather than by Id as in DeleteAddress.
        /// </summary>
        public async Task DeleteCard(CreditCardModels card)
        {
            var cardId = card.Id;
            var result = await _storeClient.DeleteCardAsync(cardId);
            if (result != null)
            {
                _customerCardListModel.CCList.Remove(card);
            }
        }

        public CustomerOrderListModel CustomerOrderListModel
        {
            get
            {
                return _customerOrderListModel;
            }
            set
            {
                _customerOrderListModel = value;
            }
        }
        public async Task GetOrders()
        {
            // Same type check as the other fetches; the cached order list is replaced only on a
            // real CustomerOrderListModel.
            var customerOrderListModel = (await _storeClient.GetOrdersAsync()) as CustomerOrderListModel;
            if (customerOrderListModel != null)
            {
                _customerOrderListModel = customerOrderListModel;
            }
        }

        public async Task<OrderDetailsModel> GetOrderDetail(int orderId)
        {
            var orderDetail = (await _storeClient.GetOrderDetailAsync(orderId));
            return orderDetail;
        }

        public async Task<string> SetOrderName(int orderId, string orderName)
        {
            var result = await _storeClient.SetOrderNameAsync(orderId, orderName);
            return result;
        }

        public async Task<bool> Reorder(int orderId)
        {
            var result = (await _storeClient.Reorder(orderId));
            return result;
        }

        public async Task<JsonOperationResult<string>> CancelOrder(int orderId)
        {
            var result = await _storeClient.CancelOrder(orderId);
            return result;
        }

        public async Task<ResultModel> ChangePassword(string oldPassword, string newPassword)
        {
            var result = await _storeClient.ChangePasswordAsync(oldPassword, newPassword);
            return result;

        }

        public async Task<RegisterModel> GetRegister()
        {
            // A reply of another type comes back to the caller as null.
            var registerModel = (await _storeClient.GetRegisterAsync()) as RegisterModel;
            return registerModel;
        }

        /// <summary>
        /// Same stash-and-restore of the three option lists as SaveCustomerInformation, so the
        /// serialized body leaves them out and the form keeps them; null lists are skipped both
        /// times.
        /// </summary>
        public async Task<RegisterResultModel> Register(RegisterModel register)
        {
            SelectList _AvailableCountries = new SelectList();

            if (register.AvailableCountries != null)
            {
                _AvailableCountries.AddRange(register.AvailableCountries);
                register.AvailableCountries.Clear();
            }
            SelectList _AvailableStates = new SelectList();

            if (register.AvailableStates != null)
            {
                _AvailableStates.AddRange(register.AvailableStates);
                register.AvailableStates.Clear();
            }

            SelectList _AvailableTimeZones = new SelectList();
            if (register.AvailableTimeZones != null)
            {
                _AvailableTimeZones.AddRange(register.AvailableTimeZones);
                register.AvailableTimeZones.Clear();
            }

            var result = await _storeClient.RegisterAsync(JsonHelper.Serialize(register));

            if (register.AvailableCountries != null)
            {
                register.AvailableCountries.AddRange(_AvailableCountries);
            }
            if (register.AvailableStates != null)
            {
                register.AvailableStates.AddRange(_AvailableStates);
            }
            if (register.AvailableTimeZones != null)
            {
                register.AvailableTimeZones.AddRange(_AvailableTimeZones);
            }
            return result;
        }

        /// <summary>
        /// Maps the store's zip reply to a ResultModel by copying Success and Message; a null reply
        /// gives null.
        /// </summary>
        public async Task<ResultModel> ValidateZipCode(string zipCode)
        {
            var result = await _storeClient.ValidateStoreZipCodeAsync(zipCode);

            if (result != null)
            {
                return new ResultModel { result = result.Success, message = result.Message };
            }
            return null;
        }

        /// <summary>
        /// Strips every double-quote character from the reply, so a JSON-quoted string such as
        /// "Email sent" comes back without its quotes; a null reply gives null.
        /// </summary>
        public async Task<string> PasswordRecovery(string email)
        {
            var result = await _storeClient.PasswordRecoveryAsync(email);

            if (result != null)
            {
                return result.Replace("\"", "");
            }
            return null;
        }
    }

    // represents the nav categories model
    public class NavigationMenuCategoriesModel
    {
        /// <summary>
        /// All three lists start empty rather than null, so callers can add to or loop over them at
        /// once.
        /// </summary>
        public NavigationMenuCategoriesModel()
        {
            BreadCrumbs = new List<NavigationMenuCategoryItemHolder>();
            Selected = new List<NavigationMenuCategoryItemHolder>();
            List = new List<NavigationMenuCategoryItemHolder>();
        }

        public int parentCategoryId { get; set; }
        public int parentSuportMultiselect { get; set; }

        public string ParentCategoryTitle { get; set; }

        public IList<NavigationMenuCategoryItemHolder> BreadCrumbs { get; set; }

        public IList<NavigationMenuCategoryItemHolder> Selected { get; set; }

        public IList<NavigationMenuCategoryItemHolder> List { get; set; }

        public int ScrollItemsNumber { get; set; }

        public bool ShowImportedProductsCategory { get; set; }

        public bool IsSpecials { get; set; }
    }
    // represents the nav category model
    public class NavigationMenuCategoryModel
    {
        // category id
        public int CategoryId { get; set; }
        // title
        public string Title { get; set; }
        // is the item selected
        public bool IsSelected { get; set; }
        // route value url
        public string Url { get; set; }
        // has sub categories
        public bool HasSubCategories { get; set; }
        public string SeName { get; set; }

        public int ParentCategoryId { get; set; }

        public bool VisibleForAdmininstratorsOnly { get; set; }

        /// <summary>
        /// Braces are doubled in the format string to print a literal '{' and '}', giving for
        /// example "{ CategoryId:3, Title:Tea, IsSelected:False, ... }".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{{ CategoryId:{0}, Title:{1}, IsSelected:{2}, Url:{3}, HasSubCategories:{4}, SeName:{5}, ParentCategoryId:{6}, VisibleForAdministratorsOnly:{7} }}",
                CategoryId, Title, IsSelected, Url, HasSubCategories, SeName, ParentCategoryId, VisibleForAdmininstratorsOnly);
        }
    }
}
