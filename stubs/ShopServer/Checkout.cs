// Stand-in for the store's web service (one-page checkout steps, order placement, orders, receipts and order chat).
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopServer
{
    public partial class Shop
    {
        static object Step(string section, object model, string paymentInfoJson = null) => new
        {
            goto_section = section, update_section = new { name = section, paymentInfoJSON = paymentInfoJson, model }, success = 0, error = 0, message = (string)null
        };

        static object StepFail(string message) => new { goto_section = (string)null, update_section = (object)null, success = 0, error = 1, message };

        object CardJson(Customer c, Card k) => new { k.Id, CustomerId = c.Id, CCHolder = k.Holder, CCType = k.Type, CCNumber = k.Masked, CCExpirationMonth = k.ExpireMonth, CCExpirationYear = k.ExpireYear };

        object CardTypes(string selected) => SelectList(S.CardTypes, t => t, t => t, selected);
        object Months(string selected) => SelectList(Enumerable.Range(0, 13), m => m == 0 ? "Month" : m.ToString("00"), m => m.ToString(), selected);
        object Years(string selected) => SelectList(Enumerable.Range(DateTime.Today.Year, 12).Prepend(0), y => y == 0 ? "Year" : y.ToString(), y => y.ToString(), selected);

        static string ValidateCard(Card k)
        {
            var digits = new string((k.Number ?? "").Where(char.IsDigit).ToArray());
            var sum = digits.Reverse().Select((ch, i) => { var d = (ch - '0') * (i % 2 == 1 ? 2 : 1); return d > 9 ? d - 9 : d; }).Sum();
            if (string.IsNullOrWhiteSpace(k.Holder)) return "Please enter the cardholder name.";
            if (digits.Length < 13 || digits.Length > 19 || sum % 10 != 0) return "Wrong card number.";
            if (!int.TryParse(k.ExpireMonth, out var m) || m < 1 || m > 12 || !int.TryParse(k.ExpireYear, out var y) || new DateTime(y, m, 1).AddMonths(1) <= DateTime.Today) return "Card is expired.";
            if (k.Cvv != null && k.Cvv.Length > 0 && (k.Cvv.Length < 3 || k.Cvv.Length > 4 || !k.Cvv.All(char.IsDigit))) return "Wrong card code.";
            k.Number = digits;
            return null;
        }

        object ShippingMethods(Customer c) => new
        {
            ShippingMethods = S.ShippingMethods.Where(m => m.Pickup == (c.DeliveryType == 1)).Select((m, i) => new
            {
                ShippingRateComputationMethodSystemName = m.System, m.Name, m.Description,
                Fee = Money(_st.ShippingFee(c, m)),
                Selected = c.ShippingMethod == null ? i == 0 : m.Name == c.ShippingMethod
            }).ToList(),
            Warnings = new List<string>()
        };

        object PaymentInfo(Customer c) => new
        {
            PaymentInfoActionName = "PaymentInfo", PaymentInfoControllerName = "PaymentCreditCard",
            BilingAddresses = c.Addresses.Select(a => AddressJson(c, a, a.Id == (c.BillAddressId > 0 ? c.BillAddressId : c.ShipAddressId))).ToList(),
            CreditCards = c.Cards.Select(k => CardJson(c, k)).ToList(),
            NewBillingAddress = AddressJson(c, null, false, true),
            CreditCardTypes = CardTypes(null), ExpireYears = Years(null), ExpireMonths = Months(null)
        };

        (decimal sub, decimal discount, decimal shipping, decimal tax, decimal subscription, decimal total, decimal account) Totals(Customer c)
        {
            var sub = _st.Subtotal(c);
            var discount = _st.Discount(c, sub);
            var shipping = _st.ShippingFee(c);
            var tax = _st.Tax(sub, discount);
            var subscription = ShopState.SubscriptionPrice(_st.ChosenSubscription(c));
            var total = sub - discount + shipping + tax + subscription;
            var account = _st.AccountShare(c, total);
            return (sub, discount, shipping, tax, subscription, total, account);
        }

        object ConfirmModel(Customer c)
        {
            var t = Totals(c);
            var saved = c.Cart.Sum(l => { var p = _st.Product(l.ProductId); return (p.Price - p.UnitPrice) * l.Qty * _st.CaseFactor(l.ByCase, p); }) + t.discount;
            var card = c.Cards.FirstOrDefault(k => k.Id == c.CardId);
            var warnings = _st.CartWarnings(c);
            if (!_st.HasSlot(c)) warnings.Add("The chosen time slot is no longer available. Please choose another one.");
            return new
            {
                MinOrderTotalWarning = t.sub < S.MinSubtotal ? $"Minimum order subtotal is {Money(S.MinSubtotal)}." : null,
                Warnings = warnings,
                ShoppingCartModel = new
                {
                    Items = ByCategory(c).Select(l =>
                    {
                        var p = _st.Product(l.ProductId);
                        var (unit, special) = (_st.LinePrice(l, p), p.SpecialPrice.HasValue);
                        return new
                        {
                            Id = l.CartId, ProductId = p.Id, ProductCategory = CategoryName(p), ProductName = p.Name, AttributeInfo = l.Attr ?? "",
                            UnitPrice = Money(unit), UnitPriceValue = unit, SubTotal = unit * l.Qty, SubTotalValue = unit * l.Qty, OldPrice = special ? Money(p.Price) : null,
                            LimitPerOrder = p.LimitPerOrder, p.Sku, CustomerNote = l.Note, IsSpecial = special, SpecialPrice = special ? Money(unit) : null, SpecialPriceValue = special ? unit : 0m,
                            Quantity = l.Qty, PictureUrl = p.Picture
                        };
                    }).ToList(),
                    OrderReviewData = new
                    {
                        BillingAddress = AddressJson(c, _st.AddressOf(c, c.BillAddressId)), ShippingAddress = c.DeliveryType == 1 ? null : AddressJson(c, _st.AddressOf(c, c.ShipAddressId)),
                        PickupAddress = c.DeliveryType == 1 ? PickupLocation(_st.StoreOf(c)) : null, PaymentMethod = card != null ? $"{card.Type} {card.Masked}" : "Store account", ShippingMethod = c.ShippingMethod,
                        DeliveryOnDate = _st.HasSlot(c) ? _st.SlotDate(c.Week, c.Day).ToString("ddd, MMM d", Inv) : null, DeliveryOnTime = SlotLabel(c.SlotId), CustomerDeliveryType = c.DeliveryType
                    }
                },
                OrderTotalsModel = new
                {
                    SubTotal = Money(t.sub), SubTotalDiscount = t.discount > 0 ? Money(t.discount) : null,
                    YouSave = saved > 0 ? Money(saved) : null, StoreAccountTotal = Money(t.account), CardTotal = Money(t.total - t.account),
                    Shipping = c.DeliveryType == 1 ? null : Money(t.shipping), SubscriptionPrice = t.subscription > 0 ? Money(t.subscription) : null, Tax = Money(t.tax), OrderTotal = Money(t.total),
                    SelectedShippingMethod = c.ShippingMethod, StoreAccountTotalValue = t.account, CardTotalValue = t.total - t.account, OrderTotalValue = t.total, TaxValue = t.tax, ShippingValue = t.shipping,
                    SubscriptionMode = _st.HasActiveSubscription(c) ? 2 : c.SubscriptionChoice > 0 ? 1 : 0, RequiresShipping = c.DeliveryType == 0
                },
                OutOfStockProductOptions = SelectList(S.OutOfStockOptions.Select((o, i) => (o, i)), x => x.o, x => (x.i + 1).ToString(), "1"),
                IsOnlyPickUpAllowed = !(bool)_st.StoreOf(c)["IsAllowedDelivery"]
            };
        }

        object OrderJson(Order o)
        {
            var saved = o.Items.Sum(i => (i.RegularPrice - i.UnitPrice) * i.Qty) + o.Discount;
            return new
            {
                o.Id, CreatedOnString = o.CreatedOn.ToString("MM/dd/yyyy h:mm tt", Inv), OrderName = o.Name, o.PaymentMethod, o.ShippingMethod,
                DeliverOn = o.SlotId > 0 ? $"{o.SlotFrom.ToString("ddd, MMM d", Inv)} {SlotLabel(o.SlotId)}" : "Not specified",
                OrderSubtotalWithoutSavings = Money(o.Items.Sum(i => i.RegularPrice * i.Qty)), OrderSubtotal = Money(o.Subtotal), Tax = Money(o.Tax), OrderTotal = Money(o.Total),
                StoreAccountTotal = o.StoreAccountTotal > 0 ? Money(o.StoreAccountTotal) : null, CardTotal = Money(o.Total - o.StoreAccountTotal), OrderShipping = Money(o.Shipping),
                PersonalShopperTip = o.ShopperTip > 0 ? Money(o.ShopperTip) : null, DriverTip = o.DriverTip > 0 ? Money(o.DriverTip) : null, OutOfStockProductOption = o.OutOfStockOption,
                SpecialInstruction = WebUtility.HtmlEncode(o.SpecialInstruction ?? ""), DeliveryInstructions = WebUtility.HtmlEncode(o.DeliveryInstructions ?? ""),
                OrderSubTotalDiscount = o.Discount > 0 ? Money(o.Discount) : null, YouSave = saved > 0 ? Money(saved) : null,
                DisplayViewReceipt = true, CanChangeOrder = _st.CanChange(o), IsReOrderAllowed = true, IsChatAllowed = o.Status < 40, CanCancel = _st.CanChange(o),
                CustomerDeliveryType = o.DeliveryType, OrderStatusId = o.Status, OrderStatus = ((OrderStatusName)o.Status).ToString(),
                BillingAddress = o.BillingAddress == null ? null : AddressJson(_st.FindCustomer(o.CustomerId), o.BillingAddress),
                ShippingAddress = o.ShippingAddress == null ? null : AddressJson(_st.FindCustomer(o.CustomerId), o.ShippingAddress),
                PickupAddress = o.DeliveryType == 1 ? PickupLocation(_st.Store(o.StoreId)) : null,
                ProductItems = o.Items.Select(i => new
                {
                    i.ProductId, ProductCategories = i.Category, ProductName = i.Name, AttributeInfo = i.Attr ?? "", UnitPrice = Money(i.UnitPrice), Quantity = i.Qty, SubTotal = i.SubTotal,
                    CustomerNote = i.Note, OldPrice = i.IsSpecial ? Money(i.RegularPrice) : null, LimitPerOrder = _st.Product(i.ProductId)?.LimitPerOrder ?? 0, i.Sku, i.IsSpecial,
                    SpecialPrice = i.IsSpecial ? Money(i.UnitPrice) : null
                }).ToList()
            };
        }

        /// <summary>Why the cart cannot be checked out (empty, or its last warning); null when it can.</summary>
        string CartBlocker(Customer c) => c.Cart.Count == 0 ? "Your shopping cart is empty." : _st.CartWarnings(c).LastOrDefault();

        enum OrderStatusName { Pending = 10, Processing = 20, Complete = 30, Cancelled = 40, Processed = 50, Charged = 60, InTransit = 70, Delivered = 80 }

        Order MyOrder(Req r, string key = "orderId") => _st.Order(r.Int(key)) is Order o && (o.CustomerId == r.C.Id || r.C.IsAdmin) ? o : null;

        object MessageJson(Message m) => new
        {
            m.ManagerId, m.Name, m.CustomerId, Type = 0, Message = m.Text, m.CreatedOnUtc, CreatedOnText = m.CreatedOnUtc.ToLocalTime().ToString("MMM d, h:mm tt", Inv)
        };

        void CheckoutRoutes()
        {
            On("GET", "checkout/OpcShippingFormJSON", r => ShippingAddressModel(r.C));

            On("POST", "checkout/OpcSaveShippingJSON", r =>
            {
                var c = r.C;
                if (c.IsGuest) return StepFail("Please sign in to check out.");
                if (CartBlocker(c) is string blocker) return StepFail(blocker);
                var type = Int(r.Json, "customerDeliveryType", c.DeliveryType);
                c.DeliveryType = type == 1 ? 1 : 0;
                if (c.DeliveryType == 0)
                {
                    var address = _st.AddressOf(c, Int(r.Json, "shippingAddressId"));
                    var fresh = G(r.Json, "NewAddress");
                    if (address == null && !string.IsNullOrWhiteSpace(Str(fresh, "Address1")))
                    {
                        var a = new Address { Id = _st.NextId() };
                        var error = ReadAddress(k => Str(fresh, k), a);
                        if (error != null) return StepFail(error);
                        c.Addresses.Add(address = a);
                    }
                    if (address == null) return StepFail("Please choose a delivery address.");
                    if (address.ServiceAreaId == 0) return StepFail($"Sorry, we do not deliver to {address.ZipPostalCode} yet.");
                    c.ShipAddressId = c.AddressId = address.Id;
                    c.ServiceAreaId = address.ServiceAreaId;
                }
                int week = Int(r.Json, "weekNumber", -1), day = Int(r.Json, "dayOfWeek", -1), slot = Int(r.Json, "timeSlotId", -1);
                if (slot > 0)
                {
                    if (!_st.SlotOpen(week, day, slot)) return StepFail("This time slot is not available. Please choose another one.");
                    (c.Week, c.Day, c.SlotId) = (week, day, slot);
                }
                if (!_st.HasSlot(c)) return StepFail(c.DeliveryType == 1 ? "Please choose a pickup time." : "Please choose a delivery time.");
                var sub = Int(r.Json, "subscriptionId", -1);
                c.SubscriptionChoice = sub > 0 && Bool(r.Json, "IsSubscriptionEnabled") && _st.Subscription(sub) != null ? sub : -1;
                c.ShippingMethod = null;
                c.Step = 1;
                return Step("shipping_method", ShippingMethods(c));
            });

            On("POST", "checkout/OpcSaveShippingMethodJSON", r =>
            {
                var c = r.C;
                if (c.Step < 1) return StepFail("Please enter the shipping information first.");
                var parts = (r["shippingoption"] ?? "").Split("___");
                var m = S.ShippingMethods.FirstOrDefault(x => x.Name == parts[0] && (parts.Length < 2 || x.System == parts[1]) && x.Pickup == (c.DeliveryType == 1));
                if (m == null) return StepFail("Please choose a shipping method.");
                c.ShippingMethod = m.Name;
                c.Step = 2;
                return Step("payment_info", PaymentInfo(c));
            });

            On("POST", "checkout/OpcSavePaymentInfoJSON", r =>
            {
                var c = r.C;
                if (c.Step < 2) return StepFail("Please choose a shipping method first.");
                var billing = _st.AddressOf(c, Int(r.Json, "billingAddressId", -1));
                if (billing == null)
                {
                    var a = new Address { Id = _st.NextId() };
                    var error = ReadAddress(k => Str(G(r.Json, "AddressModel"), k), a);
                    if (error != null) return StepFail(error);
                    c.Addresses.Add(billing = a);
                }
                var card = c.Cards.FirstOrDefault(k => k.Id == Int(r.Json, "creditCardId", -1));
                if (card == null)
                {
                    var pi = G(r.Json, "PaymentInfo");
                    card = new Card
                    {
                        Id = _st.NextId(), Holder = Str(pi, "CreditCardName"), Number = Str(pi, "CreditCardNumber"), Cvv = Str(pi, "CreditCardCvv2"),
                        Type = Str(pi, "CreditCardType") ?? S.CardTypes[0], ExpireMonth = Str(pi, "CreditCardExpireMonth"), ExpireYear = Str(pi, "CreditCardExpireYear")
                    };
                    var error = ValidateCard(card);
                    if (error != null) return StepFail(error);
                    c.Cards.Add(card);
                }
                c.BillAddressId = billing.Id;
                c.CardId = card.Id;
                c.Step = 3;
                var paymentJson = JsonConvert.SerializeObject(new { CreditCardId = card.Id, CreditCardType = card.Type, CreditCardNumber = card.Masked, BillingAddressId = billing.Id });
                return Step("confirm_order", ConfirmModel(c), paymentJson);
            });

            On("POST", "checkout/OpcConfirmOrderJSONWithTips", r =>
            {
                var c = r.C;
                if (c.Step < 3) return StepFail("Please enter the payment information first.");
                if (CartBlocker(c) is string blocker) return StepFail(blocker);
                if (!_st.HasSlot(c)) return StepFail("The chosen time slot is no longer available. Please choose another one.");
                var order = _st.PlaceOrder(c, o =>
                {
                    o.Name = string.IsNullOrWhiteSpace(r["orderName"]) ? o.Name : r["orderName"];
                    o.SpecialInstruction = r["specialInstruction"];
                    o.CashierInstructions = r["cashierInstructions"];
                    o.DeliveryInstructions = r["deliveryInstructions"];
                    o.OutOfStockOption = r["OutOfStockProductOption"];
                    o.OrderInstructions = r["orderInstructions"];
                    o.ShopperTip = Math.Max(0, r.Int("personalShopperTip"));
                    o.DriverTip = o.DeliveryType == 1 ? 0 : Math.Max(0, r.Int("drivertip"));
                });
                return new { goto_section = (string)null, update_section = (object)null, success = 1, error = 0, message = $"Order #{order.Id} has been placed.", orderId = order.Id };
            });

            On("GET", "checkout/GetOrderPlacedNotice", r =>
            {
                var mine = _st.Orders.Where(o => o.CustomerId == r.C.Id && o.Status != 40).OrderBy(o => o.CreatedOn).ToList();
                var last = mine.LastOrDefault();
                return new
                {
                    OrderPlacedNotice = last == null ? "" : string.Format((string)S.Pages["OrderPlacedNotice"], last.Id, last.SlotId > 0 ? $"{last.SlotFrom.ToString("dddd, MMM d", Inv)} {SlotLabel(last.SlotId)}" : ""),
                    FirstTimeCustomerHtml = mine.Count == 1 ? (string)S.Pages["FirstTimeCustomer"] : null,
                    OrderCount = mine.Count
                };
            });

            On("GET", "checkout/gettipmodeljson", r => Ok(S.Tips));
            On("GET", "Checkout/GetOrderInstructionsJSON", r => Ok(S.OrderInstructions));

            On("POST", "checkout/SubscriptionJSON", r =>
            {
                var c = r.C;
                var area = S.ServiceAreas.FirstOrDefault(a => a.Id == (_st.AddressOf(c, r.Int("selectedAddressId", -3))?.ServiceAreaId ?? 0)) ?? _st.AreaForZip(r["zipCode"])
                    ?? S.ServiceAreas.FirstOrDefault(a => a.Id == c.ServiceAreaId);
                var enabled = c.DeliveryType == 0 && area != null && area.AllowSubscription && !_st.HasActiveSubscription(c);
                return new
                {
                    Id = c.SubscriptionId, IsEnabled = enabled, RequiredRenewal = _st.HasActiveSubscription(c) && c.SubscriptionExpire < DateTime.Now.AddDays(7),
                    Items = enabled ? S.Subscriptions.Select(x => new
                    {
                        Subscription = x, Name = (string)x["Name"], IsSelected = (int)x["Id"] == c.SubscriptionChoice,
                        parts = ((string)x["SummaryTemplateMobile"] ?? "").Split('|').ToList()
                    }).ToList<object>() : new List<object>()
                };
            });

            On("POST", "customer/OrdersJSON", r => new
            {
                Orders = _st.Orders.Where(o => o.CustomerId == r.C.Id).OrderByDescending(o => o.CreatedOn).Select(OrderJson).ToList()
            });

            On("POST", "order/DetailsJSON", r => MyOrder(r) is Order o ? OrderJson(o) : new Reply(404, Fail("Order not found.")));

            On("POST", "order/ViewReceiptJSON", r =>
            {
                var o = MyOrder(r, "orderid");
                if (o == null) return Fail("Order not found.");
                var html = new StringBuilder($"<h2>{WebUtility.HtmlEncode((string)_st.Store(o.StoreId)["StoreName"])}</h2><p>Order #{o.Id} &middot; {o.CreatedOn:MM/dd/yyyy}</p><table>");
                foreach (var i in o.Items) html.Append($"<tr><td>{WebUtility.HtmlEncode(i.Name)}</td><td>{i.Qty} x {Money(i.UnitPrice)}</td><td>{Money(i.SubTotal)}</td></tr>");
                html.Append($"</table><p>Subtotal {Money(o.Subtotal)}<br/>Discount {Money(o.Discount)}<br/>Shipping {Money(o.Shipping)}<br/>Tax {Money(o.Tax)}<br/>Tips {Money(o.ShopperTip + o.DriverTip)}<br/><b>Total {Money(o.Total)}</b></p>");
                return Ok(new { Body = html.ToString() });
            });

            On("POST", "Order/setorderName", r =>
            {
                var o = MyOrder(r);
                if (o == null) return Fail("Order not found.");
                o.Name = r["orderName"];
                return Ok(o.Name);
            });

            On("POST", "Order/ReOrderJSON", r =>
            {
                var o = MyOrder(r);
                if (o == null) return "false";
                return _st.AddItems(r.C, o.Items, true) > 0 ? "true" : "false";
            });

            On("POST", "customer/CancelOrder", r =>
            {
                var o = MyOrder(r);
                if (o == null) return Fail("Order not found.");
                if (!_st.CanChange(o)) return Fail($"Order #{o.Id} can no longer be cancelled.");
                o.Status = 40;
                _st.RestoreStock(o);
                var owner = _st.FindCustomer(o.CustomerId);
                if (owner != null && owner.Transactions.Any(t => t.OrderId == o.Id))
                {
                    owner.StoreAccountBalance += o.StoreAccountTotal;
                    owner.Transactions.Add(new Txn { CreatedOn = DateTime.Now, Amount = o.StoreAccountTotal, Type = "Order refund", TypeValue = 20, OrderId = o.Id });
                }
                if (owner?.UpdatingOrderId == o.Id) owner.UpdatingOrderId = null;
                return Ok((string)null, $"Order #{o.Id} has been cancelled.");
            });

            On("POST", "ordermessages/getordermessages", r => MyOrder(r) is Order o ? Ok(o.Messages.Select(MessageJson).ToList()) : Fail("Order not found."));

            On("POST", "ordermessages/sendmessagefromapp", r =>
            {
                var o = MyOrder(r);
                if (o == null) return Fail("Order not found.");
                if (string.IsNullOrWhiteSpace(r["message"])) return Fail("The message is empty.");
                var m = new Message { CustomerId = r.C.Id, Name = r.C.FullName, Text = r["message"].Trim(), CreatedOnUtc = DateTime.UtcNow, ManagerId = r.C.IsAdmin && r.C.Id != o.CustomerId ? r.C.Id : null };
                o.Messages.Add(m);
                return Ok(MessageJson(m));
            });
        }
    }
}
