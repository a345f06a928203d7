using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.PriceCalculation;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Models
{
    /// <summary>
    /// The customer's cart as the server keeps it, with local totals. Item changes are applied on
    /// the device at once and then sent; the cart the server answers with replaces the local one.
    /// </summary>
    public class ClientShoppingCartViewModel
    {
        #region Fields

        static ClientShoppingCartViewModel _instance;
        static readonly string UPDATE_FAILED_MESSAGE = "Your cart could not be updated. Please try again.";

        #endregion

        #region Props

        public static ClientShoppingCartViewModel Instance => _instance ?? (_instance = new ClientShoppingCartViewModel());

        /// <summary>
        /// Never null: an empty cart until the first load.
        /// </summary>
        public ClientShoppingCartRenderModel CartRenderModel { get; private set; }

        public SummaryCalculationModel summaryCalculationModel { get; private set; }

        /// <summary>
        /// The items by category name, as last built by GetSortedShoppingCartItemSections.
        /// </summary>
        public Dictionary<string, List<ClientShoppingCartItem>> Sections { get; private set; }

        /// <summary>
        /// Whether the cart has come from the server since the last clear (a load, a change, an
        /// add).
        /// </summary>
        public bool IsLoaded { get; private set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised, possibly off the UI thread, when the server has answered an item change: with
        /// an empty text when it took the change, with the failure message when the call failed.
        /// The cart's warnings are left to CheckCartWarnings.
        /// </summary>
        public event EventHandler<string> ServerCartItemUpdated;

        #endregion

        #region Constructor

        ClientShoppingCartViewModel()
        {
            ClearData();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the cart from the server; a failed load keeps the current cart.
        /// </summary>
        public async Task UpdateData()
        {
            var content = await StoreClient.Instance.GetShoppingCartAsync();
            var model = JsonHelper.Deserialize<ClientShoppingCartRenderModel>(content);
            if (model != null)
            {
                SetCart(model);
            }
        }

        public void ClearData()
        {
            CartRenderModel = new ClientShoppingCartRenderModel();
            Sections = new Dictionary<string, List<ClientShoppingCartItem>>();
            summaryCalculationModel = new SummaryCalculationModel();
            IsLoaded = false;
        }

        /// <summary>
        /// Recalculates the item prices and the cart totals from the current quantities.
        /// </summary>
        public void PrepareCalculationsModel()
        {
            summaryCalculationModel = new PriceCalculationService(CartRenderModel).Calculate();
        }

        /// <summary>
        /// Sections in category name order, each keeping the cart's item order. Items without a
        /// category go under "Other".
        /// </summary>
        public Dictionary<string, List<ClientShoppingCartItem>> GetSortedShoppingCartItemSections()
        {
            var items = CartRenderModel.cart?.cartItems ?? new List<ClientShoppingCartItem>();
            Sections = items.GroupBy(x => string.IsNullOrEmpty(x.categoryName) ? "Other" : x.categoryName)
                            .OrderBy(x => x.Key, StringComparer.CurrentCultureIgnoreCase)
                            .ToDictionary(x => x.Key, x => x.ToList());
            return Sections;
        }

        /// <summary>
        /// The cart line of a store product in case mode or in single mode, or null.
        /// </summary>
        public ClientShoppingCartItem ItemInCart(int storeProductId, bool isCaseMode)
        {
            return CartRenderModel.cart?.cartItems?.FirstOrDefault(x => x.storeProductId == storeProductId && x.isCaseMode == isCaseMode);
        }

        /// <summary>
        /// All of a store product in the cart, whether by the case or with attributes.
        /// </summary>
        public int QuantityInCart(int storeProductId)
        {
            return CartRenderModel.cart?.cartItems?.Where(x => x.storeProductId == storeProductId).Sum(x => x.quantity) ?? 0;
        }

        /// <summary>
        /// Adds a store product and takes the cart the server answers with. Returns null when the
        /// product went in, otherwise the server's reason (e.g. out of stock).
        /// </summary>
        public async Task<string> AddToCart(int storeProductId, int qty, bool byCase, string attr)
        {
            var before = QuantityInCart(storeProductId);
            var model = JsonHelper.Deserialize<ClientShoppingCartRenderModel>(await StoreClient.Instance.AddStoreProductToCartAsync(storeProductId, qty, byCase, attr));
            if (model == null)
            {
                return UPDATE_FAILED_MESSAGE;
            }

            SetCart(model);
            return QuantityInCart(storeProductId) > before ? null : model.Warnings?.FirstOrDefault() ?? UPDATE_FAILED_MESSAGE;
        }

        public async Task UpdateQty(int cartId, int qty)
        {
            var item = findItem(cartId);
            if (item != null)
            {
                item.quantity = qty;
                PrepareCalculationsModel();
            }
            applyServerCart(await StoreClient.Instance.UpdateQtyInCartAsync(cartId, qty));
        }

        public async Task UpdateNote(int cartId, string note)
        {
            var item = findItem(cartId);
            if (item != null)
            {
                item.customerNote = note;
            }
            applyServerCart(await StoreClient.Instance.UpdateNoteInCartAsync(cartId, note));
        }

        /// <summary>
        /// The line leaves the local cart at once; a failed delete is reported, and the next load
        /// brings the line back.
        /// </summary>
        public async Task DeleteCartItemInCart(int cartId)
        {
            var item = findItem(cartId);
            if (item != null)
            {
                CartRenderModel.cart.cartItems.Remove(item);
                PrepareCalculationsModel();
            }

            var isDeleted = await StoreClient.Instance.DeleteCartItemInCartAsync(cartId);
            ServerCartItemUpdated?.Invoke(this, isDeleted ? string.Empty : UPDATE_FAILED_MESSAGE);
        }

        /// <summary>
        /// Returns null when the coupon was applied, otherwise the reason.
        /// </summary>
        public async Task<string> ApplyDiscountCoupon(string couponCode)
        {
            var content = await StoreClient.Instance.ApplyDiscountCoupon(couponCode);
            var model = JsonHelper.Deserialize<ClientShoppingCartRenderModel>(content);
            if (model == null || model.cart == null)
            {
                return "The coupon could not be applied now. Please try again later.";
            }

            SetCart(model);
            if (string.Equals(model.cart.CustomerCouponCode, couponCode, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return model.Warnings != null && model.Warnings.Count > 0 ? model.Warnings[0] : "Invalid coupon code";
        }

        public async Task<bool> RemoveDiscountCoupon()
        {
            var content = await StoreClient.Instance.RemoveDiscountCoupon();
            var model = JsonHelper.Deserialize<ClientShoppingCartRenderModel>(content);
            if (model == null || model.cart == null)
            {
                return false;
            }

            SetCart(model);
            return string.IsNullOrEmpty(model.cart.CustomerCouponCode);
        }

        /// <summary>
        /// The server's checkout warnings, one a line; empty when checkout may go on.
        /// </summary>
        public async Task<string> CheckCartWarnings()
        {
            var warnings = await StoreClient.Instance.GetCartWarnings();
            if (warnings == null)
            {
                return "Your cart could not be checked. Please try again.";
            }
            return string.Join(Environment.NewLine, warnings.Where(x => !string.IsNullOrEmpty(x)));
        }

        /// <summary>
        /// Puts the cart's products into the customer's last order that can still change.
        /// </summary>
        public Task<OrderUpdateResult> AddProductsToLastOrderAsync()
        {
            return StoreClient.Instance.AddMoreProductsToLastOrderAsync();
        }

        /// <summary>
        /// Saves the cart as the new content of the order being updated.
        /// </summary>
        public Task<OrderUpdateResult> LastMinuteUpdateOrderAsync()
        {
            return StoreClient.Instance.LastMinuteUpdateOrderAsync();
        }

        /// <summary>
        /// Leaves order update mode without changing the order; the server's answer is returned as
        /// it is, -3 when the call failed.
        /// </summary>
        public Task<int> LastMinuteOrderCancelUpdateAsync()
        {
            return StoreClient.Instance.LastMinuteOrderCancelUpdateAsync();
        }

        /// <summary>
        /// Returns null while the order being updated can still change, otherwise the server's
        /// reason.
        /// </summary>
        public async Task<string> ValidateOrderUpdateStatus()
        {
            var content = await StoreClient.Instance.ValidateOrderUpdateStatus();
            var result = JsonHelper.Deserialize<JsonOperationResult<int>>(content);
            if (result == null)
            {
                return "The order update could not be checked. Please try again.";
            }
            return result.Success ? null : result.Message;
        }

        /// <summary>
        /// Starts updating an order: the server puts the order's items into the cart.
        /// </summary>
        public async Task<bool> OrderUpdateAsync(int orderId)
        {
            var result = await StoreClient.Instance.OrderUpdateAsync(orderId);
            return result != null && result.success;
        }

        void SetCart(ClientShoppingCartRenderModel model)
        {
            if (model.cart == null)
            {
                model.cart = new ClientShoppingCart();
            }
            if (model.cart.cartItems == null)
            {
                model.cart.cartItems = new List<ClientShoppingCartItem>();
            }
            CartRenderModel = model;
            IsLoaded = true;
            GetSortedShoppingCartItemSections();
            PrepareCalculationsModel();
        }

        /// <summary>
        /// Takes the cart an item change answers with and reports the outcome.
        /// </summary>
        void applyServerCart(string content)
        {
            var model = JsonHelper.Deserialize<ClientShoppingCartRenderModel>(content);
            if (model == null)
            {
                ServerCartItemUpdated?.Invoke(this, UPDATE_FAILED_MESSAGE);
                return;
            }

            SetCart(model);
            ServerCartItemUpdated?.Invoke(this, string.Empty);
        }

        ClientShoppingCartItem findItem(int cartId)
        {
            return CartRenderModel.cart?.cartItems?.FirstOrDefault(x => x.cartId == cartId);
        }

        #endregion
    }
}
