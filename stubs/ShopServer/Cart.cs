// Stand-in for the store's web service (cart, coupons, delivery selection and time slots, order update mode).
using Newtonsoft.Json.Linq;

namespace ShopServer
{
    public partial class Shop
    {
        string CategoryName(Product p) => _st.Category(p.CategoryId)?.Name ?? "Other";

        /// <summary>The cart's lines grouped by category, the categories by name, as the app's cart sections are.</summary>
        IEnumerable<CartLine> ByCategory(Customer c) => c.Cart.OrderBy(l => CategoryName(_st.Product(l.ProductId)), StringComparer.InvariantCultureIgnoreCase);

        List<object> CartItems(Customer c) => ByCategory(c).Select(l =>
        {
            var p = _st.Product(l.ProductId);
            var (unit, special) = (_st.LinePrice(l, p), p.SpecialPrice.HasValue);
            var regular = (p.Price + _st.AttrPrice(p, l.Attr)) * _st.CaseFactor(l.ByCase, p);
            var path = _st.Path(p.CategoryId);
            return (object)new
            {
                cartId = l.CartId, storeProductId = p.SPId, categoryName = CategoryName(p), defaultProductName = p.Name, productName = p.Name,
                unitReguliarPrice = regular, limitPerOrder = (decimal)p.LimitPerOrder, unitSpecialPrice = special ? unit : (decimal?)null,
                IsDiscount = special, quantity = l.Qty, weightUnit = "lb", byWeight = p.ByWeight, weightReguliarPrice = p.ByWeight ? p.Price : 0m,
                weightSpecialsPrice = p.ByWeight && special ? p.SpecialPrice : null, BMP = "B", isCaseMode = l.ByCase, caseQty = p.CaseQty, PictureUrl = p.Picture, Link = $"p/{p.Id}",
                Attr = l.Attr, customerNote = l.Note, CategoriesPath = string.Join(",", path.Select(x => x.Id)), CategoriesNamePath = string.Join(" / ", path.Select(x => x.Name)),
                ProductId = p.Id, stockQty = (int?)p.Stock,
                itemCalculationModel = new { HasSpecialPrice = special, IsSpecialPriceApplied = special, RegularPrice = regular, SpecialPrice = special ? unit : 0m, Subtotal = unit * l.Qty, WeightPrice = p.ByWeight ? unit : 0m },
                AvailableByCutoff = InTimeFor(c, p.CutoffHours)
            };
        }).ToList();

        object OrderState(Customer c)
        {
            if (!_st.HasSlot(c)) return null;
            var (from, to) = _st.SlotTimes(c.Week, c.Day, c.SlotId);
            return new { DeliveryDate = from.Date, DateTimeSlotFrom = from, DateTimeSlotBy = to, Date = from.ToString("M/d/yyyy", Inv), TimeSlot = SlotLabel(c.SlotId), ShippingType = c.DeliveryType, IsAvailable = true };
        }

        object CartRender(Customer c, IEnumerable<string> extra = null)
        {
            var coupon = _st.CouponOf(c);
            var warnings = _st.CartWarnings(c);
            if (extra != null) warnings.InsertRange(0, extra);
            return new
            {
                cart = new
                {
                    cartItems = CartItems(c), MinSubtotal = S.MinSubtotal, IsSpecialsAvailable = S.Products.Any(p => p.SpecialPrice.HasValue),
                    subtotalDiscount = coupon == null ? null : new { coupon.IsPercentage, coupon.Value, coupon.MinSubtotal },
                    CustomerCouponCode = c.Coupon, CanAddMoreProducts = !c.UpdatingOrderId.HasValue && LastChangeableOrder(c) != null,
                    IsOrderUpdateMode = c.UpdatingOrderId.HasValue, OrderState = OrderState(c)
                },
                ContinueUrl = "#", EnableLastMinuteOrderUpdate = c.UpdatingOrderId.HasValue, Warnings = warnings
            };
        }

        Order LastChangeableOrder(Customer c) => _st.Orders.Where(o => o.CustomerId == c.Id && _st.CanChange(o)).OrderByDescending(o => o.CreatedOn).FirstOrDefault();

        Dictionary<int, string> _slotLabels;

        string SlotLabel(int slotId)
        {
            static string h(int hr, int min) => $"{(hr % 12 == 0 ? 12 : hr % 12)}{(min > 0 ? ":" + min.ToString("00") : "")}{(hr < 12 ? "am" : "pm")}";
            _slotLabels ??= S.TimeSlots.ToDictionary(t => t.Id, t => $"{h(t.StartHr, t.StartMin)}-{h(t.EndHr, t.EndMin)}");
            return _slotLabels.GetValueOrDefault(slotId, "");
        }

        CartLine Line(Req r) => r.C.Cart.FirstOrDefault(l => l.CartId == r.Int("shoppingCartId"));

        object ChangeSection(Customer c)
        {
            var has = _st.HasSlot(c);
            var date = has ? _st.SlotDate(c.Week, c.Day) : DateTime.MinValue;
            return new
            {
                DeliveryOnDate = has ? date.ToString("ddd, MMM d", Inv) : "Not specified", IsDeliveryToday = has && date == DateTime.Today, IsDeliveryTomorrow = has && date == DateTime.Today.AddDays(1),
                DeliveryOnTime = has ? SlotLabel(c.SlotId) : "", DeliverAction = c.DeliveryType == 1 ? "Pick Up" : "Deliver"
            };
        }

        object ShippingAddressModel(Customer c)
        {
            var selected = _st.AddressOf(c, c.AddressId) ?? c.Addresses.FirstOrDefault();
            return new
            {
                ExistingAddresses = c.DeliveryType == 1 ? new List<object> { PickupLocation(_st.StoreOf(c)) } : c.Addresses.Select(a => AddressJson(c, a, a == selected)).ToList(),
                NewAddress = AddressJson(c, null, false, true),
                NewAddressPreselected = c.DeliveryType == 0 && c.Addresses.Count == 0,
                defaultShippingAddressId = selected?.Id ?? 0,
                changeSectionModel = ChangeSection(c),
                DeliveryDescription = c.DeliveryType == 1 ? $"Pick up at {_st.StoreOf(c)["StoreAddress"]}" : selected != null ? $"Deliver to {selected.Address1}, {selected.City}" : "Add a delivery address",
                IsInStorePickup = c.DeliveryType == 1,
                isDeliverOnSpecified = _st.HasSlot(c)
            };
        }

        /// <summary>A store, as the one place to pick up from.</summary>
        object PickupLocation(JObject store)
        {
            // "City, ST 12345"
            var location = ((string)store["StoreLocation"]).Split(", ");
            var stateZip = location[^1].Split(' ');
            return new
            {
                Id = (int)store["Id"], FirstName = (string)store["StoreName"], Address1 = (string)store["StoreAddress"], City = location[0],
                StateProvinceName = stateZip[0], ZipPostalCode = stateZip[^1], PhoneNumber = (string)store["StorePhone"], ServiceAreaId = S.ServiceAreas.First(a => a.Name == (string)store["SA"]).Id, IsSelected = true
            };
        }

        /// <summary>Applies addressId / serviceAreaId / customerDeliveryType of a delivery request to the customer's selection.</summary>
        void SelectDelivery(Req r)
        {
            var c = r.C;
            if (int.TryParse(r["customerDeliveryType"], out var type) && (type == 0 || type == 1)) c.DeliveryType = type;
            var address = _st.AddressOf(c, r.Int("addressId", -1));
            var area = r.Int("serviceAreaId", -1);
            if (address != null)
            {
                c.AddressId = address.Id;
                c.ServiceAreaId = address.ServiceAreaId;
            }
            else if (S.ServiceAreas.Any(a => a.Id == area))
            {
                c.ServiceAreaId = area;
            }
            if (c.AddressId == 0 && c.Addresses.Count > 0)
            {
                c.AddressId = c.Addresses[0].Id;
                c.ServiceAreaId = c.Addresses[0].ServiceAreaId;
            }
            if (c.ServiceAreaId == 0 && c.Addresses.Count == 0) c.ServiceAreaId = S.ServiceAreas.FirstOrDefault()?.Id ?? 0;
        }

        object DeliverySettings(Req r, bool allWeeks)
        {
            var c = r.C;
            var area = S.ServiceAreas.FirstOrDefault(a => a.Id == c.ServiceAreaId);
            var notServiced = c.DeliveryType == 0 && area == null;
            var presets = new List<object>();
            for (var w = 0; w < (allWeeks ? 3 : 1); w++)
            {
                for (var d = 0; d < 7; d++)
                {
                    var date = _st.SlotDate(w, d);
                    if (date < DateTime.Today || date > DateTime.Today.AddDays(14)) continue;
                    presets.Add(new
                    {
                        dayOfWeekLabel = date.ToString("ddd", Inv), dayMonthLabel = date.ToString("MMM d", Inv), dayOfWeek = d, dayOfMonth = date.Day, weekNumber = w,
                        timeSlots = S.TimeSlots.Select(t => new
                        {
                            t.Id, TimeSlot = new { t.Id, t.StartHr, t.StartMin, t.EndHr, t.EndMin }, IsActive = !notServiced && _st.SlotOpen(w, d, t.Id),
                            Duration = SlotLabel(t.Id), TimeSlotDateTime = date.AddHours(t.StartHr).AddMinutes(t.StartMin).ToString("s", Inv)
                        }).ToList()
                    });
                }
            }
            var has = _st.HasSlot(c);
            var slotDate = has ? _st.SlotDate(c.Week, c.Day) : DateTime.MinValue;
            return new
            {
                ServiceAreaId = area?.Id ?? 0, ServiceAreaName = area?.Name,
                ServiceAreaList = S.ServiceAreas.Select(a => new { Selected = a == area, Text = a.Name, Value = a.Id.ToString() }).ToList(),
                StartOn = DateTime.Today, ExpireOn = DateTime.Today.AddDays(14), ExpiryText = "", ShortDescription = area?.Name,
                UpdatedByUserId = c.Id, UpdatedOn = DateTime.Now, UpdtedByText = "",
                TimeSlotsPresets = presets,
                TimeSlotsList = S.TimeSlots.Select(t => new
                {
                    t.Id, StartTime = SlotLabel(t.Id).Split('-')[0], EndTime = SlotLabel(t.Id).Split('-')[1],
                    selectedStartTimeHr = t.StartHr.ToString(), selectedStartTimeMin = t.StartMin.ToString(), selectedEndTimeHr = t.EndHr.ToString(), selectedEndTimeMin = t.EndMin.ToString(),
                    TimeSlot = new { t.Id, t.StartHr, t.StartMin, t.EndHr, t.EndMin }
                }).ToList(),
                DeliveryPeriods = Enumerable.Range(0, allWeeks ? 3 : 1).Select(w => new
                {
                    Value = $"{_st.SlotDate(w, 0):M/d/yyyy} - {_st.SlotDate(w, 6):M/d/yyyy}", From = _st.SlotDate(w, 0), By = _st.SlotDate(w, 6), isSelected = has ? c.Week == w : w == 0, weekNumber = w
                }).ToList(),
                isError = notServiced, errorText = notServiced ? "We do not deliver to this address yet." : null,
                isShipping = c.IsShipping, selectedDayOfWeek = has ? c.Day : -1, selectedWeekNumber = has ? c.Week : 0, selectedTimeSlotId = has ? c.SlotId : -1, weekNumber = has ? c.Week : 0,
                DeliveryDate = has ? $"{slotDate.ToString("ddd, MMM d", Inv)}   {SlotLabel(c.SlotId)}" : null, isZipNotServiced = notServiced,
                blockNextButton = !has, DeliveryOnDate = has ? slotDate.ToString("ddd, MMM d", Inv) : null, DeliveryOnTime = has ? SlotLabel(c.SlotId) : null,
                IsDeliveryToday = has && slotDate == DateTime.Today, IsDeliveryTomorrow = has && slotDate == DateTime.Today.AddDays(1),
                DeliveryDescription = c.DeliveryType == 1 ? "In-store pickup" : area?.Name, Today = DateTime.Today.ToString("ddd, MMM d", Inv), Tomorrow = DateTime.Today.AddDays(1).ToString("ddd, MMM d", Inv),
                SelectedPeriodWeek = (has ? c.Week : 0).ToString(), DeliverAction = c.DeliveryType == 1 ? "Pick Up" : "Deliver",
                IsWeeklyDelivery = true, IsInStorePickup = c.DeliveryType == 1, InStorePickupAddress = (string)_st.StoreOf(c)["StoreAddress"],
                IsAvailable = presets.Count > 0 && !notServiced
            };
        }

        static object UpdateReply(string error, int orderId) => new { success = error == null, error, orderId };

        /// <summary>Enters order update mode: the order's items come (back) into the cart, with its time slot.</summary>
        object StartOrderUpdate(Customer c, Order o, bool keepCart)
        {
            if (o == null || o.CustomerId != c.Id) return UpdateReply("Order not found.", 0);
            if (!_st.CanChange(o)) return UpdateReply("This order can no longer be changed.", o.Id);
            if (!keepCart) c.Cart.Clear();
            _st.AddItems(c, o.Items, false);
            c.UpdatingOrderId = o.Id;
            c.DeliveryType = o.DeliveryType;
            if (o.ShippingAddress != null) c.AddressId = c.ShipAddressId = o.ShippingAddress.Id;
            if (o.SlotId > 0)
            {
                c.Week = (o.SlotFrom.Date - _st.WeekStart).Days / 7;
                c.Day = (int)o.SlotFrom.DayOfWeek;
                c.SlotId = o.SlotId;
            }
            c.ShippingMethod = o.ShippingMethod;
            c.Coupon = o.Coupon;
            return UpdateReply(null, o.Id);
        }

        void CartRoutes()
        {
            On("POST", "ClientShoppingCart/LoadShoppingCartModel", r => CartRender(r.C));

            On("POST", "ClientShoppingCart/AddStoreProductToCart", r =>
            {
                var p = _st.ProductBySp(r.Int("storeProductId"));
                if (p == null) return CartRender(r.C, new[] { "Product not found." });
                var qty = r.Int("qty", 1);
                if (p.Stock <= 0) return CartRender(r.C, new[] { $"{p.Name} is out of stock." });
                _st.AddToCart(r.C, p, qty, r.Bool("byCase"), string.IsNullOrEmpty(r["attr"]) ? null : r["attr"]);
                return CartRender(r.C);
            });

            On("POST", "ClientShoppingCart/UpdateQty", r =>
            {
                var l = Line(r);
                if (l == null) return CartRender(r.C, new[] { "Cart item not found." });
                l.Qty = r.Int("qty", l.Qty);
                if (l.Qty <= 0) r.C.Cart.Remove(l);
                return CartRender(r.C);
            });

            On("POST", "ClientShoppingCart/UpdateNote", r =>
            {
                var l = Line(r);
                if (l == null) return CartRender(r.C, new[] { "Cart item not found." });
                l.Note = r["note"];
                return CartRender(r.C);
            });

            On("POST", "ClientShoppingCart/DeleteCartItem", r =>
            {
                var l = Line(r);
                if (l != null) r.C.Cart.Remove(l);
                return CartRender(r.C, l == null ? new[] { "Cart item not found." } : null);
            });

            On("POST", "ShoppingCart/ApplyDiscountCouponJSON", r =>
            {
                var code = (r["discountcouponcode"] ?? "").Trim();
                var cp = S.Coupons.FirstOrDefault(x => string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase));
                if (cp == null) return CartRender(r.C, new[] { $"The coupon code \"{code}\" is not valid." });
                if (_st.Subtotal(r.C) < cp.MinSubtotal) return CartRender(r.C, new[] { ShopState.CouponShortfall(cp) });
                r.C.Coupon = cp.Code;
                return CartRender(r.C);
            });

            On("POST", "ShoppingCart/RemoveDiscountCouponJSON", r =>
            {
                r.C.Coupon = null;
                return CartRender(r.C);
            });

            On("GET", "checkout/GetCartWarningsJSON", r => _st.CartWarnings(r.C));

            On("POST", "deliverytimeslots/CurrentDeliveryInfoJson", r => new { SelectedDeliveryType = r.C.DeliveryType, SelectedServiceAreaId = r.C.ServiceAreaId, SelectedAddressId = r.C.AddressId });

            On("POST", "DeliveryTimeSlots/SelectShippingAddressJSON", r =>
            {
                SelectDelivery(r);
                return ShippingAddressModel(r.C);
            });

            On("POST", "DeliveryTimeSlots/ResetDeliverySettings", r =>
            {
                SelectDelivery(r);
                r.C.Week = r.C.Day = r.C.SlotId = -1;
                return Ok(true);
            });

            On("POST", "DeliveryTimeSlots/SelectDeliveryTimeSlotJSON", r =>
            {
                SelectDelivery(r);
                return DeliverySettings(r, r["isGetAllWeeksTimeSlots"] == null || r.Bool("isGetAllWeeksTimeSlots"));
            });

            On("POST", "DeliveryTimeSlots/SetDeliveryDate", r =>
            {
                SelectDelivery(r);
                int week = r.Int("weekNumber", -1), day = r.Int("dayOfWeek", -1), slot = r.Int("timeSlotId", -1);
                if (r.C.DeliveryType == 0 && !S.ServiceAreas.Any(a => a.Id == r.C.ServiceAreaId)) return Fail("We do not deliver to this address yet.");
                if (!_st.SlotOpen(week, day, slot)) return Fail("This time slot is not available. Please choose another one.");
                (r.C.Week, r.C.Day, r.C.SlotId, r.C.IsShipping) = (week, day, slot, r.Bool("isShipping"));
                return Ok($"{_st.SlotDate(week, day).ToString("ddd, MMM d", Inv)}   {SlotLabel(slot)}");
            });

            On("POST", "Order/OrderUpdateJSON", r => StartOrderUpdate(r.C, _st.Order(r.Int("orderId")), false));
            On("POST", "ShoppingCart/AddMoreProductsToLastOrder", r =>
            {
                if (LastChangeableOrder(r.C) is not Order o) return UpdateReply("There is no order that can still be changed.", 0);
                if (r.C.Cart.Count == 0) return UpdateReply("Your shopping cart is empty.", o.Id);
                var (from, to, slot) = (o.SlotFrom, o.SlotTo, o.SlotId);
                StartOrderUpdate(r.C, o, true);
                _st.PlaceOrder(r.C, x => (x.SlotFrom, x.SlotTo, x.SlotId) = (from, to, slot));
                return UpdateReply(null, o.Id);
            });

            On("POST", "ShoppingCart/LastMinuteUpdateOrder", r =>
            {
                var o = _st.Order(r.C.UpdatingOrderId);
                if (o == null) return UpdateReply("No order is being updated.", 0);
                if (!_st.CanChange(o)) return UpdateReply("This order can no longer be changed.", o.Id);
                if (r.C.Cart.Count == 0) return UpdateReply("Your shopping cart is empty.", o.Id);
                var keepSlot = !r.Bool("updateDateTime") || !_st.HasSlot(r.C);
                var (from, to, slot) = (o.SlotFrom, o.SlotTo, o.SlotId);
                _st.PlaceOrder(r.C, x => { if (keepSlot) (x.SlotFrom, x.SlotTo, x.SlotId) = (from, to, slot); });
                return UpdateReply(null, o.Id);
            });

            On("POST", "ShoppingCart/LastMinuteOrderCancelUpdate", r =>
            {
                if (!r.C.UpdatingOrderId.HasValue) return -1;
                r.C.UpdatingOrderId = null;
                r.C.Cart.Clear();
                r.C.Coupon = null;
                return 1;
            });

            On("GET", "ShoppingCart/ValidateOrderUpdateStatus", r =>
            {
                var o = _st.Order(r.C.UpdatingOrderId);
                if (o == null) return Ok(0);
                return _st.CanChange(o) ? Ok(o.Id) : new { Success = false, Message = $"Order #{o.Id} can no longer be changed.", Data = o.Id };
            });
        }
    }
}
