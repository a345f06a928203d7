/*
 * Drives checkout over the shared StoreClient. Each save or confirm call posts data and hands the
 * JSON reply to UpdateCheckoutStep. That method reads goto_section to set CurrentStep and fills
 * the models and select lists the next step shows. State lives on one lazily created Instance, so
 * values from earlier calls, such as AddressItems or SelectedSubscription, persist between steps.
 * The save and confirm methods return false for an empty reply or for any reply UpdateCheckoutStep
 * rejects. GetShippingForm rethrows wrapped errors, and GetTipsModel returns null on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Store;
using static QUARENEX.Mobiles.Models.CheckoutViewModel;

namespace QUARENEX.Mobiles.Models
{
    public class CheckoutViewModel
    {
        /// <summary>
        /// Backing field for Instance; it is created on first access and reused after that.
        /// </summary>
        private static CheckoutViewModel _instance;

        private readonly StoreClient _storeClient;

        private CheckoutShippingAddressModel _shippingAddressModel;
        private SelectList _addressItems;

        private CustomerCardListModel _customerCardListModel;
        private SelectList _cardItems;
        public OrderPlacedNoticeModel OrderPlacedNoticeModel;

        /// <summary>
        /// Checkout stages in flow order; UpdateCheckoutStep maps the reply's section names onto
        /// these values.
        /// </summary>
        public enum ActiveStepType
        {
            Shipping,
            ShippingMethod,
            PaymentInfo,
            PaymentMethod,
            ConfirmOrder,
            OrderPlaced
        }

        /// <summary>
        /// Returns the shared instance and constructs it on first read. The constructor is public,
        /// so separate instances can still be created.
        /// </summary>
        public static CheckoutViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CheckoutViewModel();
                }
                return _instance;
            }
        }

        public string SpecialInstructions { get; set; }
        public string CashierInstructions { get; set; }
        public string DeliveryInstructions { get; set; }

        public CheckoutShippingAddressModel ShippingAddressModel
        {
            get => _shippingAddressModel;
            set => _shippingAddressModel = value;
        }
        public AddressModel NewAddressModel { get; set; }

        public List<OrderInstruction> OrderInstructionList { get; set; }

        public SelectList BillingAddressItems { get; set; }

        public CheckoutPaymentInfoModel PaymentInfoModel { get; set; }

        public SelectList AddressItems
        {
            get => _addressItems;
            set => _addressItems = value;
        }

        public CustomerCardListModel CustomerCardListModel
        {
            get => _customerCardListModel;
            set => _customerCardListModel = value;
        }

        public SelectList CardItems
        {
            get => _cardItems;
            set => _cardItems = value;
        }

        public List<SelectListItem> CreditCardTypes { get; set; }

        public List<SelectListItem> ExpireYears { get; set; }

        public List<SelectListItem> ExpireMonths { get; set; }

        public CheckoutConfirmModel CheckoutConfirmModel { get; set; }

        public string paymentInfoJSON { get; set; }

        public ActiveStepType CurrentStep { get; set; }

        public CheckoutShippingMethodModel ShippingMethodModel { get; set; }

        public List<string> OrderPlacedErrors { get; set; }

        public SelectSubscriptionModel SubscriptionModel { get; set; }
        public int SelectedSubscription { get; set; }
        /// <summary>
        /// Raised by UpdateSubscriptionsList with a null sender and the chosen subscription id.
        /// </summary>
        public event EventHandler<int> OnSubscriptionCheckChanged;

        public CheckoutViewModel()
        {
            _storeClient = StoreClient.Instance;
            _addressItems = new SelectList();
            _cardItems = new SelectList();
            // -1 marks that no subscription has been chosen yet. GetSubscriptionsList fills in a
            // default only while the value is still -1.
            SelectedSubscription = -1;
        }

        public async Task GetOrderPlacedNoticeModel()
        {
            this.OrderPlacedNoticeModel = await StoreClient.Instance.GetOrderPlacedNoticeAsync();
        }

        /// <summary>
        /// Rebuilds AddressItems from the server's shipping form. The list is cleared first, so a
        /// null or non-matching reply leaves it empty. Otherwise entries follow ExistingAddresses
        /// in order, and a final "New Address" entry sits at index ExistingAddresses.Count. Any
        /// exception is rethrown with the method name put before its message; only the message is
        /// carried over.
        /// </summary>
        public async Task GetShippingForm()
        {
            try
            {
                _addressItems.Clear();

                // The type pattern skips the block when the reply is null or is not a
                // CheckoutShippingAddressModel.
                if (await _storeClient.GetShippingFormAsync() is CheckoutShippingAddressModel model)
                {
                    _shippingAddressModel = model;

                    if (_shippingAddressModel.ExistingAddresses != null)
                    {
                        for (var i = 0; i < _shippingAddressModel.ExistingAddresses.Count; i++)
                        {
                            var address = _shippingAddressModel.ExistingAddresses[i];
                            // Empty fields still keep their separators, so a blank Address2 shows
                            // up as ", ," in the text.
                            var str = string.Format("{0} {1}, {2}, {3}, {4}, {5}, {6}", address.FirstName, address.LastName, address.Address1, address.Address2, address.City, address.StateProvinceName, address.CountryName);
                            _addressItems.Add(new SelectListItem { Text = str });
                        }
                    }

                    _addressItems.Add(new SelectListItem { Text = "New Address" });
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"CheckoutViewModel.GetShippingForm. " + ex.Message);
            }
        }

        public void UpdateSubscriptionsList(int subscriptionId)
        {
            SelectedSubscription = subscriptionId;
            // Listeners receive a null sender and must not rely on it.
            OnSubscriptionCheckChanged?.Invoke(null, subscriptionId);
        }

        /// <summary>
        /// Loads subscription choices for the given address id or zip code, passed straight to the
        /// store client. On first load it picks the id of the first item marked IsSelected, and
        /// stays at -1 if no item is marked. An earlier selection is kept. Any exception is
        /// swallowed and reported as false.
        /// </summary>
        public async Task<bool> GetSubscriptionsList(int selectedAddressId = -3, string zipCode = "")
        {
            try
            {
                SubscriptionModel = await _storeClient.GetSubscriptionsForCheckout(selectedAddressId, zipCode);
                if (SelectedSubscription == -1 && SubscriptionModel != null && SubscriptionModel.Items != null)
                {
                    SelectedSubscription = SubscriptionModel.Items.FirstOrDefault(x => x.IsSelected)?.Subscription?.Id ?? -1;
                }

                return true;
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// True only when the store returns at least one instruction. A null or empty list gives
        /// false, and OrderInstructionList is overwritten in both cases.
        /// </summary>
        public async Task<bool> GetOrderInstructions()
        {
            OrderInstructionList = await _storeClient.GetOrderInstructionsJSON();

            if ((OrderInstructionList != null) && (OrderInstructionList.Count > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns a loosely typed section model into T by deserializing its ToString() text, so the
        /// model's string form must be JSON. A null model gives null.
        /// </summary>
        private T DeserializeCheckoutModel<T>(object model) where T : class, new()
        {
            if (model == null)
            {
                return null;
            }

            var value = model.ToString();
            var instance = JsonHelper.Deserialize<T>(value);

            return instance;
        }


        /// <summary>
        /// Applies one checkout reply. goto_section picks the next step, and the shipping_method,
        /// payment_info and confirm_order steps read their model from update_section.model. Returns
        /// false when confirmation brings warnings, when the order is not placed, or when anything
        /// throws while parsing or building lists; the exception is swallowed.
        /// </summary>
        private bool UpdateCheckoutStep(string result)
        {
            try
            {
                var checkoutModel = JsonHelper.Deserialize<CheckoutStepResponse>(result);
                // A missing section becomes an empty string, which falls to the default branch and
                // is handled as the order-placed outcome.
                var checkoutSectionStep = checkoutModel.goto_section ?? string.Empty;
                var updateSectionJsonModel = checkoutModel.update_section;

                switch (checkoutSectionStep)
                {
                    case "shipping":
                        CurrentStep = ActiveStepType.Shipping;
                        break;
                    case "shipping_method":
                        CurrentStep = ActiveStepType.ShippingMethod;
                        ShippingMethodModel = DeserializeCheckoutModel<CheckoutShippingMethodModel>(updateSectionJsonModel.model);

                        break;
                    case "payment_info":
                        CurrentStep = ActiveStepType.PaymentInfo;
                        PaymentInfoModel = DeserializeCheckoutModel<CheckoutPaymentInfoModel>(updateSectionJsonModel.model);

                        // Card and billing lists are rebuilt from scratch on each payment_info
                        // reply, so entries never pile up across replies.
                        CardItems = new SelectList();
                        CustomerCardListModel = new CustomerCardListModel();
                        CustomerCardListModel.CCList = new List<CreditCardModels>();

                        foreach (var card in PaymentInfoModel.CreditCards)
                        {
                            // Cards without a number are left out of both CardItems and CCList.
                            // This keeps the two lists aligned by index up to the trailing "New
                            // Payment Information" entry.
                            if (!(string.IsNullOrEmpty(card.CCNumber)))
                            {
                                CardItems.Add(new SelectListItem { Text = card.CCNumber, Value = card.Id.ToString(), });
                                CustomerCardListModel.CCList.Add(card);
                            }
                        }

                        CardItems.Add(new SelectListItem { Text = "New Payment Information" });
                        BillingAddressItems = new SelectList();

                        for (var z = 0; z < PaymentInfoModel.BilingAddresses.Count; z++)
                        {
                            var address = PaymentInfoModel.BilingAddresses[z];
                            var str = string.Format("{0} {1}, {2}, {3}, {4}, {5}, {6}", address.FirstName, address.LastName, address.Address1, address.Address2, address.City, address.StateProvinceName, address.CountryName);
                            // Billing entries carry the address Id as Value, while the shipping
                            // list's entries have text only.
                            BillingAddressItems.Add(new SelectListItem { Text = str, Value = address.Id.ToString() });
                        }

                        BillingAddressItems.Add(new SelectListItem { Text = "New Address" });

                        NewAddressModel = PaymentInfoModel.NewBillingAddress;

                        CreditCardTypes = PaymentInfoModel.CreditCardTypes;
                        ExpireYears = PaymentInfoModel.ExpireYears;
                        ExpireMonths = PaymentInfoModel.ExpireMonths;

                        break;
                    case "payment_method":
                        CurrentStep = ActiveStepType.PaymentMethod;
                        break;
                    case "confirm_order":
                        CurrentStep = ActiveStepType.ConfirmOrder;
                        // paymentInfoJSON is taken from update_section together with the confirm
                        // model.
                        CheckoutConfirmModel = DeserializeCheckoutModel<CheckoutConfirmModel>(updateSectionJsonModel.model);
                        paymentInfoJSON = updateSectionJsonModel.paymentInfoJSON;

                        // CurrentStep is already ConfirmOrder at this point. The warnings are
                        // copied into a new OrderPlacedErrors list and the method returns false.
                        if (CheckoutConfirmModel.Warnings != null && CheckoutConfirmModel.Warnings.Count > 0)
                        {
                            OrderPlacedErrors = new List<string>();
                            OrderPlacedErrors.AddRange(CheckoutConfirmModel.Warnings);
                            return false;
                        }
                        break;
                    // Any section name not matched above lands here. success == 1 moves to
                    // OrderPlaced. Otherwise error == 1 records the server message, and any other
                    // reply records "Unhandled error." OrderPlacedErrors is reset on every pass
                    // through this branch.
                    default: // OrderPlaced
                        OrderPlacedErrors = new List<string>();
                        if (checkoutModel.success == 1)
                        {
                            CurrentStep = ActiveStepType.OrderPlaced;
                        }
                        else
                        {
                            if (checkoutModel.error == 1)
                                OrderPlacedErrors.Add(checkoutModel.message);
                            else
                                OrderPlacedErrors.Add("Unhandled error.");
                            return false;
                        }

                        break;
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public async Task<bool> SaveShipping(SaveShippingInfoModel dto)
        {
            var result = await _storeClient.SaveShippingAsync(dto);
            // && short-circuits, so an empty or null reply returns false without being parsed.
            // SaveShippingMethod, SavePaymentInformation and ConfirmOrder follow the same pattern.
            return !string.IsNullOrEmpty(result) && UpdateCheckoutStep(result);
        }

        public async Task<bool> SaveShippingMethod(string shippingOption)
        {
            var result = await _storeClient.SaveShippingMethodAsync(shippingOption);
            return !string.IsNullOrEmpty(result) && UpdateCheckoutStep(result);
        }

        //NOTE: no error checking in here...
        public async Task SavePaymentMethod(string paymentMethod)
        {
            // The reply is discarded, so CurrentStep and the step models are left unchanged.
            await _storeClient.SavePaymentMethodAsync(paymentMethod);
        }

        public async Task<bool> SavePaymentInformation(CheckoutPaymentModel dto)
        {
            var result = await _storeClient.SavePaymentInfoAsync(dto);
            return !string.IsNullOrEmpty(result) && UpdateCheckoutStep(result);
        }

        /// <summary>
        /// Adds selectable tip lists built from the raw amount arrays. Each amount becomes one
        /// entry and a custom entry goes last, so amounts [2, 5] give three entries: 2, 5 and
        /// custom. A null array leaves its list unset. Exceptions are swallowed and give null.
        /// </summary>
        public async Task<TipsModel> GetTipsModel()
        {
            try
            {
                var tipsModel = await _storeClient.GetTips();
                if (tipsModel != null)
                {
                    if (tipsModel.PersonalShopperTipAmounts != null)
                    {
                        tipsModel.PersonalShopperTips = new List<TipAmountModel>();
                        for (int i = 0; i < tipsModel.PersonalShopperTipAmounts.Length; i++)
                        {
                            tipsModel.PersonalShopperTips.Add(new TipAmountModel { TipAmount = tipsModel.PersonalShopperTipAmounts[i] });
                        }

                        tipsModel.PersonalShopperTips.Add(new TipAmountModel { IsCustom = true });
                    }
                    if (tipsModel.DriverTipAmounts != null)
                    {
                        tipsModel.DriverTips = new List<TipAmountModel>();
                        for (int i = 0; i < tipsModel.DriverTipAmounts.Length; i++)
                        {
                            tipsModel.DriverTips.Add(new TipAmountModel { TipAmount = tipsModel.DriverTipAmounts[i] });
                        }

                        tipsModel.DriverTips.Add(new TipAmountModel { IsCustom = true });
                    }
                }

                return tipsModel;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Sends the order with its instructions, payment data and tips, then applies the reply.
        /// Returns true when the reply parses and leads to neither confirm warnings nor an order
        /// error.
        /// </summary>
        public async Task<bool> ConfirmOrder(string specialInstructions,
            string cashierInstructions,
            string deliveryInstructions,
            string orderName,
            string OutOfStockProductOption,
            string OutOfStockProductOptionsId,
            string serializedPayment,
            string platform,
            string orderInstructions,
            int personalShopperTip = 0,
            int drivertip = 0)
        {
            var result = await _storeClient.ConfirmOrderAsync(specialInstructions, cashierInstructions, deliveryInstructions, orderName, OutOfStockProductOption, OutOfStockProductOptionsId, serializedPayment, platform, orderInstructions, personalShopperTip, drivertip);
            return !string.IsNullOrEmpty(result) && UpdateCheckoutStep(result);
        }

        /// <summary>
        /// Sets the three instruction strings to empty, not null.
        /// </summary>
        public void ClearInstructions()
        {
            SpecialInstructions = "";
            DeliveryInstructions = "";
            CashierInstructions = "";
        }
    }
}
