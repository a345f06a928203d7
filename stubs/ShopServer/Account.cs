// Stand-in for the store's web service (sign-in tokens, registration, profile, addresses, cards, subscriptions, store account, app settings).
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ShopServer
{
    public partial class Shop
    {
        /// <summary>The card each customer last opened for editing: the edit form posts its fields without the card's id.</summary>
        readonly Dictionary<int, int> _editingCard = new();

        static bool ValidEmail(string email) => !string.IsNullOrWhiteSpace(email) && System.Text.RegularExpressions.Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        Customer ByEmail(string email) => S.Customers.FirstOrDefault(c => string.Equals(c.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>Issues a token for the customer; a guest's cart follows the guest into the account.</summary>
        string SignInAs(Req r, Customer c)
        {
            if (r.C.IsGuest && r.C != c)
            {
                foreach (var l in r.C.Cart) _st.AddToCart(c, _st.Product(l.ProductId), l.Qty, l.ByCase, l.Attr, l.Note);
                r.C.Cart.Clear();
            }
            return _st.IssueToken(c);
        }

        object TokenReply(Req r, Customer c)
        {
            var issued = DateTime.UtcNow;
            return new { access_token = SignInAs(r, c), token_type = "bearer", expires_in = 1209599, userName = c.Email, issued = issued.ToString("R"), expires = issued.AddDays(14).ToString("R") };
        }

        static Reply TokenError(string error, string description) => new(400, new { error, error_description = description });

        object CustomerInfo(Customer c) => new
        {
            c.FirstName, c.LastName, c.Email, c.Address1, c.Address2, c.City, c.ZipPostalCode, PhoneNumber = c.Phone, c.CountryId, c.StateProvinceId, c.MobileCarrierId, TimeZoneId = c.TimeZone.ToString(),
            AvailableCountries = Countries(c.CountryId), AvailableStates = States(c.CountryId, c.StateProvinceId),
            AvailableMobileCarriers = SelectList(S.MobileCarriers.Select((m, i) => (m, i)), x => x.m, x => x.i.ToString(), c.MobileCarrierId.ToString()),
            AvailableTimeZones = TimeZones(c.TimeZone.ToString())
        };

        object TimeZones(string selected) => SelectList(new[] { -8, -7, -6, -5 }, z => $"(UTC{z:00}:00)", z => z.ToString(), selected);

        object PaymentInfoModel(Card k) => new
        {
            Id = k?.Id ?? 0, CardholderName = k?.Holder ?? "", CardNumber = k?.Masked ?? "", CardCode = "", CreditCardType = k?.Type ?? S.CardTypes[0],
            ExpireMonth = k?.ExpireMonth ?? "", ExpireYear = k?.ExpireYear ?? "",
            CreditCardTypes = CardTypes(k?.Type), ExpireMonths = Months(k?.ExpireMonth), ExpireYears = Years(k?.ExpireYear)
        };

        object SubscriptionModel(Customer c)
        {
            var sub = _st.Subscription(c.SubscriptionId);
            var active = _st.HasActiveSubscription(c);
            return new
            {
                Id = c.SubscriptionId, Name = (string)sub?["Name"], Status = sub == null ? "None" : !active ? "Expired" : c.SubscriptionCanceled ? "Active, will not renew" : "Active",
                HasSubscription = sub != null, IsCanceled = c.SubscriptionCanceled, ExpireOn = sub == null ? null : c.SubscriptionExpire.ToString("MM/dd/yyyy", Inv)
            };
        }

        /// <summary>Registers a customer from the form's fields; returns the error text, or null with the new customer.</summary>
        string Register(Func<string, string> get, out Customer c)
        {
            c = null;
            string email = get("Email")?.Trim(), password = get("Password"), confirm = get("ConfirmPassword");
            string error = !ValidEmail(email) ? "Please enter a valid email address." : ByEmail(email) != null ? "The specified email already exists."
                : (password ?? "").Length < 6 ? "The password must have at least 6 characters." : confirm != null && confirm != password ? "The password and confirmation password do not match."
                : string.IsNullOrWhiteSpace(get("FirstName")) ? "Please enter your first name." : null;
            if (error != null) return error;
            c = new Customer
            {
                Id = _st.NextId(), Email = email, Password = password, FirstName = get("FirstName"), LastName = get("LastName"), Phone = get("Phone") ?? get("PhoneNumber"),
                ZipPostalCode = get("ZipPostalCode"), CountryId = int.TryParse(get("CountryId"), out var country) ? country : S.Countries[0].Id, StateProvinceId = int.TryParse(get("StateProvinceId"), out var state) ? state : 0
            };
            S.Customers.Add(c);
            return null;
        }

        /// <summary>The web register page: its form, posted back here, registers the customer and redirects to the success page.</summary>
        object RegisterPage(Req r, string path)
        {
            if (path.EndsWith("success", StringComparison.OrdinalIgnoreCase)) return "<html><body><p>Thank you for registering.</p></body></html>";
            var fields = new[] { ("FirstName", "first name"), ("LastName", "last name"), ("Email", "email"), ("Password", "password"), ("ConfirmPassword", "password confirmation") };
            string error = null;
            if (r.Ctx.Request.Method == "POST")
            {
                var empty = fields.FirstOrDefault(f => string.IsNullOrWhiteSpace(r[f.Item1]));
                lock (_st.Lock) error = empty.Item1 != null ? $"Please enter your {empty.Item2}." : Register(k => r[k], out _);
                if (error == null) return $"<html><head><meta http-equiv=\"refresh\" content=\"0;url={r.BaseUrl}{path}-success\"></head><body></body></html>";
            }
            var inputs = fields.Select(f => $"<input name=\"{f.Item1}\" type=\"{(f.Item1.Contains("Password") ? "password" : "text")}\" value=\"{(f.Item1.Contains("Password") ? "" : System.Net.WebUtility.HtmlEncode(r[f.Item1] ?? ""))}\"/>");
            return $"<html><body><p>{System.Net.WebUtility.HtmlEncode(error)}</p><form method=\"post\">{string.Concat(inputs)}<button type=\"submit\">Register</button></form></body></html>";
        }

        object AddressEdit(Customer c, Address a, string error = null) => new { Address = AddressJson(c, a, false, true), Error = error, isError = error != null };

        void AccountRoutes()
        {
            On("POST", "token", r =>
            {
                switch (r["grant_type"])
                {
                    case "password":
                        var c = ByEmail(r["username"]);
                        return c != null && c.Password == r["password"] ? TokenReply(r, c) : TokenError("invalid_grant", "The user name or password is incorrect.");
                    default:
                        return TokenError("unsupported_grant_type", $"Grant type \"{r["grant_type"]}\" is not supported.");
                }
            });

            On("GET", "customer/RegisterJSON", r => new
            {
                FirstName = "", LastName = "", Email = "", Password = "", ConfirmPassword = "", Phone = "", ZipPostalCode = "", CountryId = S.Countries[0].Id, StateProvinceId = 0, TimeZoneId = "-5",
                AvailableCountries = Countries(S.Countries[0].Id), AvailableStates = States(S.Countries[0].Id, 0), AvailableTimeZones = TimeZones("-5")
            });

            On("POST", "customer/RegisterJSON", r =>
            {
                var error = Register(k => Str(r.Json, k), out var c);
                if (error != null) return new { Type = 1, Error = error };
                return new { Type = 1, Error = (string)null, access_token = SignInAs(r, c), token_type = "bearer", expires_in = 1209599 };
            });

            On("GET", "customer/infoJSON", r => CustomerInfo(r.C));

            On("POST", "customer/infoJSON", r =>
            {
                var c = r.C;
                if (c.IsGuest) return Fail("Please sign in.");
                var email = Str(r.Json, "Email")?.Trim() ?? c.Email;
                if (!ValidEmail(email)) return Fail("Please enter a valid email address.");
                if (ByEmail(email) is Customer other && other != c) return Fail("The specified email already exists.");
                if (string.IsNullOrWhiteSpace(Str(r.Json, "FirstName") ?? c.FirstName)) return Fail("Please enter your first name.");
                c.Email = email;
                c.FirstName = Str(r.Json, "FirstName") ?? c.FirstName;
                c.LastName = Str(r.Json, "LastName") ?? c.LastName;
                c.Phone = Str(r.Json, "PhoneNumber") ?? c.Phone;
                c.Address1 = Str(r.Json, "Address1") ?? c.Address1;
                c.Address2 = Str(r.Json, "Address2") ?? c.Address2;
                c.City = Str(r.Json, "City") ?? c.City;
                c.ZipPostalCode = Str(r.Json, "ZipPostalCode") ?? c.ZipPostalCode;
                c.CountryId = Int(r.Json, "CountryId", c.CountryId);
                c.StateProvinceId = Int(r.Json, "StateProvinceId", c.StateProvinceId);
                c.MobileCarrierId = Int(r.Json, "MobileCarrierId", c.MobileCarrierId);
                return Ok((string)null, "Your information has been saved.");
            });

            On("POST", "customer/DeleteCurrentCustomer", r =>
            {
                if (r.C.IsGuest) return Fail("Please sign in.");
                S.Customers.Remove(r.C);
                return Ok((string)null, "Your account has been deleted.");
            });

            On("POST", "customer/ChangePasswordJSON", r =>
            {
                if (r.C.IsGuest) return new { result = false, message = (string)null, error = "Please sign in." };
                if (r.C.Password != r["oldPassword"]) return new { result = false, message = (string)null, error = "Old password doesn't match." };
                if ((r["newPassword"] ?? "").Length < 6) return new { result = false, message = (string)null, error = "The password must have at least 6 characters." };
                r.C.Password = r["newPassword"];
                return new { result = true, message = "Password was changed.", error = "" };
            });

            On("POST", "Customer/PasswordRecoveryAjaxSend", r =>
            {
                var c = ByEmail(r["Email"]);
                if (c == null) return Fail("Email not found.");
                // No email is sent here, although the reply says one was. Only the address is
                // looked up.
                return Ok(null, "Email with instructions has been sent to you.");
            });

            On("GET", "country/GetStatesByCountryId", r =>
            {
                var states = S.Countries.FirstOrDefault(c => c.Id.ToString() == r["countryid"])?.States ?? new List<State>();
                var list = states.Select(s => new { id = s.Id, name = s.Name, territory = s.Territory }).ToList();
                if (list.Count == 0 && !string.Equals(r["addEmptyStateIfRequired"], "false", StringComparison.OrdinalIgnoreCase)) list.Add(new { id = 0, name = "Other (Non US)", territory = (string)null });
                return list;
            });

            On("POST", "customer/addressesJSON", r => new { Addresses = r.C.Addresses.Select(a => AddressJson(r.C, a, a.Id == r.C.AddressId)).ToList() });
            On("GET", "customer/AddressGetNewJSON", r => AddressEdit(r.C, null));
            On("POST", "customer/AddressGetJSON", r => _st.AddressOf(r.C, r.Int("addressId")) is Address a ? AddressEdit(r.C, a) : AddressEdit(r.C, null, "Address not found."));

            On("POST", "customer/ValidateDeliveryAddress", r =>
            {
                var a = new Address();
                var error = ReadAddress(k => r["ShippingNewAddress." + k] ?? (k == "StateProvinceId" ? r["state-select-add-address-md"] : null), a);
                if (error != null) return Fail(error);
                return a.ServiceAreaId == 0 ? Fail($"Sorry, we do not deliver to {a.ZipPostalCode} yet.") : Ok(S.ServiceAreas.First(x => x.Id == a.ServiceAreaId).Name);
            });

            On("POST", "customer/AddressAddJSON", r =>
            {
                var a = new Address { Id = _st.NextId() };
                var error = ReadAddress(k => Str(G(r.Json, "Address"), k), a);
                if (error != null) return AddressEdit(r.C, a, error);
                r.C.Addresses.Add(a);
                (r.C.AddressId, r.C.ServiceAreaId) = (a.Id, a.ServiceAreaId);
                return AddressEdit(r.C, a);
            });

            On("POST", "customer/AddressEditJSON", r =>
            {
                var a = _st.AddressOf(r.C, r.Int("addressId", Int(G(r.Json, "Address"), "Id")));
                if (a == null) return AddressEdit(r.C, null, "Address not found.");
                var copy = new Address { Id = a.Id, FirstName = a.FirstName, LastName = a.LastName, Email = a.Email, Address1 = a.Address1, Address2 = a.Address2, City = a.City, ZipPostalCode = a.ZipPostalCode, PhoneNumber = a.PhoneNumber, CountryId = a.CountryId, StateProvinceId = a.StateProvinceId };
                var error = ReadAddress(k => Str(G(r.Json, "Address"), k), copy);
                if (error != null) return AddressEdit(r.C, copy, error);
                r.C.Addresses[r.C.Addresses.IndexOf(a)] = copy;
                if (r.C.AddressId == copy.Id) r.C.ServiceAreaId = copy.ServiceAreaId;
                return AddressEdit(r.C, copy);
            });

            On("POST", "customer/AddressDeleteJSON", r =>
            {
                var a = _st.AddressOf(r.C, r.Int("addressId"));
                if (a == null) return "false";
                r.C.Addresses.Remove(a);
                if (r.C.AddressId == a.Id) r.C.AddressId = r.C.Addresses.FirstOrDefault()?.Id ?? 0;
                return "true";
            });

            On("POST", "customer/CardsJSON", r => new { CCList = r.C.Cards.Select(k => CardJson(r.C, k)).ToList() });
            On("GET", "customer/CardAddJSON", r => PaymentInfoModel(null));
            On("POST", "customer/CardsGetJSON", r =>
            {
                var k = r.C.Cards.FirstOrDefault(x => x.Id == r.Int("ccId"));
                if (k != null) _editingCard[r.C.Id] = k.Id;
                return PaymentInfoModel(k);
            });

            On("POST", "customer/CardAddJSON", r =>
            {
                if (r.C.IsGuest) return "Please sign in.";
                var k = new Card { Id = _st.NextId(), Holder = Str(r.Json, "CardholderName"), Number = Str(r.Json, "CardNumber"), Cvv = Str(r.Json, "CardCode"), Type = Str(r.Json, "CreditCardType") ?? S.CardTypes[0], ExpireMonth = Str(r.Json, "ExpireMonth"), ExpireYear = Str(r.Json, "ExpireYear") };
                var error = ValidateCard(k);
                if (error != null) return error;
                r.C.Cards.Add(k);
                return "true";
            });

            On("POST", "customer/CardsEditJSON", r =>
            {
                var k = r.C.Cards.FirstOrDefault(x => x.Id == Int(r.Json, "Id", _editingCard.GetValueOrDefault(r.C.Id)));
                if (k == null) return "Card not found.";
                var number = Str(r.Json, "CardNumber");
                var edited = new Card { Id = k.Id, Holder = Str(r.Json, "CardholderName") ?? k.Holder, Number = string.IsNullOrEmpty(number) || number.Contains('*') ? k.Number : number, Cvv = Str(r.Json, "CardCode"), Type = Str(r.Json, "CreditCardType") ?? k.Type, ExpireMonth = Str(r.Json, "ExpireMonth") ?? k.ExpireMonth, ExpireYear = Str(r.Json, "ExpireYear") ?? k.ExpireYear };
                var error = ValidateCard(edited);
                if (error != null) return error;
                r.C.Cards[r.C.Cards.IndexOf(k)] = edited;
                return "true";
            });

            On("POST", "customer/CardsDeleteJSON", r => r.C.Cards.RemoveAll(k => k.Id == r.Int("ccId")) > 0 ? "true" : "false");

            On("POST", "customer/SubscriptionJSON", r => SubscriptionModel(r.C));
            On("POST", "customer/CancelRenewalJSON", r =>
            {
                if (r.C.SubscriptionId == r.Int("Id") && r.C.SubscriptionId > 0) r.C.SubscriptionCanceled = true;
                return SubscriptionModel(r.C);
            });
            On("POST", "customer/RestoreRenewalJSON", r =>
            {
                if (r.C.SubscriptionId == r.Int("Id") && r.C.SubscriptionId > 0) r.C.SubscriptionCanceled = false;
                return SubscriptionModel(r.C);
            });

            On("GET", "customer/GetStoreAccountData", r => new
            {
                r.C.AllowStoreAccount, Balance = Money(r.C.StoreAccountBalance), BalanceValue = (double)r.C.StoreAccountBalance, CreditLimit = Money(r.C.CreditLimit), CreditLimitValue = (double)r.C.CreditLimit,
                CreditLimitSetDate = DateTime.Today.AddMonths(-3).ToString("MM/dd/yyyy", Inv),
                Transactions = r.C.Transactions.OrderByDescending(t => t.CreatedOn).Select(t => new
                {
                    CreatedOn = t.CreatedOn.ToString("MM/dd/yyyy", Inv), Amount = Money(t.Amount), AmountValue = (double)t.Amount, TransactionType = t.Type, TransactionTypeValue = t.TypeValue, OrderId = t.OrderId?.ToString()
                }).ToList()
            });
        }

        void AppRoutes()
        {
            On("POST", "MobileApplication/GetWorkContext", r =>
            {
                var c = r.C;
                var wc = (JObject)S.WorkContext.DeepClone();
                wc["SelectedStoreId"] = c.StoreId;
                wc["Customer"] = JObject.FromObject(new
                {
                    c.Email, c.Phone, Name = c.FirstName, c.FullName, c.Id, SelectedDeliveryDate = _st.HasSlot(c) ? _st.SlotTimes(c.Week, c.Day, c.SlotId).from : (DateTime?)null,
                    c.IsGuest, c.IsAdmin, c.IsAppTester, CustomerDeliveryType = c.DeliveryType
                });
                wc["Stores"] = new JArray(_st.Stores.Select(s => s.DeepClone()));
                wc["UserRoles"] = new JArray(c.Roles);
                wc["ServerUtc"] = DateTime.UtcNow;
                wc["ImageCdnUrl"] = r.BaseUrl;
                wc["RecipesImageCdnUrl"] = r.BaseUrl;
                var sub = _st.Subscription(c.SubscriptionId);
                wc["ActiveSubscription"] = _st.HasActiveSubscription(c) && sub != null ? JObject.FromObject(new
                {
                    ImageUrl = (string)sub["ImageUrl"], Name = (string)sub["Name"], PeriodinMonths = (int)sub["PeriodinMonths"], Price = (decimal)sub["Price"], isCanceled = c.SubscriptionCanceled,
                    SubscriptionId = c.SubscriptionId, CreatedOn = c.SubscriptionStart, ExpiredOn = c.SubscriptionExpire, StoreId = c.StoreId
                }) : null;
                return Ok(wc);
            });

            On("POST", "multistore/SaveStoreSettings", r =>
            {
                var id = r.Int("storeId");
                if (!_st.Stores.Any(s => (int)s["Id"] == id)) return new { StoreId = -1, RedirectUrl = (string)null };
                r.C.StoreId = id;
                return new { StoreId = id, RedirectUrl = "" };
            });

            On("POST", "MobileApplication/UpdateNotificationDeviceInfo", r =>
            {
                if (string.IsNullOrWhiteSpace(r["deviceId"])) return Fail("No device id.");
                _st.Devices.RemoveAll(d => (string)d["deviceId"] == r["deviceId"]);
                var device = JObject.FromObject(r.Form);
                device["customerId"] = r.C.Id;
                _st.Devices.Add(device);
                return Ok(true);
            });

            On("POST", "common/TrackError", r =>
            {
                _st.Errors.Add(JObject.FromObject(r.Form));
                return Ok(_st.Errors.Count, $"Error #{_st.Errors.Count} recorded.");
            });

            On("POST", "MobileApplication/GetAppVersions", r => Ok(S.AppVersions));
            On("POST", "MobileApplication/SetAppVersions", r =>
            {
                if (!r.C.IsAdmin) return Ok("Only administrators can change the app versions.");
                foreach (var key in new[] { "CurrentAndroidVersion", "CurrentIOSVersion", "MinimumAndroidVersion", "MinimumIOSVersion" })
                {
                    var value = r[key];
                    if (!string.IsNullOrWhiteSpace(value) && !int.TryParse(value, out _)) return Ok($"\"{value}\" is not a whole number.");
                    if (!string.IsNullOrWhiteSpace(value)) S.AppVersions[key] = value;
                }
                return Ok("");
            });

            On("GET", "MobileApplication/GetWebGitInfo", r => Ok(new { S.GitInfo }));

            On("GET", "common/ContactUsSendJSON", r => Ok(new { FullName = r.C.IsGuest ? "" : r.C.FullName, Email = r.C.Email ?? "", Phone = r.C.Phone ?? "", OrderId = "", Enquiry = "" }));
            On("POST", "common/ContactUsSendJSON", r =>
            {
                if (!ValidEmail(Str(r.Json, "Email"))) return Fail("Please enter a valid email address.");
                if (string.IsNullOrWhiteSpace(Str(r.Json, "Enquiry"))) return Fail("Please enter your message.");
                var m = (JObject)r.Json.DeepClone();
                m["CustomerId"] = r.C.Id;
                m["CreatedOnUtc"] = DateTime.UtcNow;
                _st.ContactMessages.Add(m);
                return Ok((string)null, "Your enquiry has been sent to the store.");
            });
        }
    }
}
