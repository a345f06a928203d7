// Stand-in for the store's web service (in-memory state, seeded from seed.json).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopServer
{
    public class Category { public int Id, ParentId; public string Name, Description, Picture, Url; }
    public class Brand { public int Id; public string Name; }
    public class SpecOption { public int Id; public string Name; }
    public class SpecAttribute { public int Id; public string Name; public List<SpecOption> Options = new(); }

    public class Product
    {
        public int Id, SPId, CategoryId, BrandId, Stock = 100, CaseQty, LimitPerOrder, CutoffHours;
        public string Name, Description, Picture, Sku;
        public decimal Price;
        public decimal? OldPrice, SpecialPrice;
        public bool ByWeight, Passover;
        public List<int> Options = new();
        public List<VariantAttribute> Attributes = new();
        public decimal UnitPrice => SpecialPrice ?? Price;
    }

    /// <summary>A choice the customer makes on the product page (e.g. a topping), each value with its price adjustment.</summary>
    public class VariantAttribute { public string Name; public List<AttributeValue> Values = new(); }
    public class AttributeValue { public string Name; public decimal PriceAdjustment; }

    public class Ingredient { public int Id; public string Name; public List<int> ProductIds = new(); }
    public class Recipe
    {
        public int Id, CategoryId, ChefId, Servings, CookingTime, Popularity;
        public string Title, Description, Picture, Instructions;
        public List<Ingredient> Ingredients = new();
    }
    public class Chef { public int Id; public string Name, Description, Picture; }
    public class NamedItem { public int Id; public string Name, Description, Picture; }
    public class TimeSlot { public int Id, StartHr, StartMin, EndHr, EndMin, Capacity = 5; }
    public class ServiceArea { public int Id; public string Name; public decimal Fee; public bool AllowSubscription; public List<string> Zips = new(); }
    public class ShippingMethod { public string Name, System, Description; public decimal Fee; public bool Pickup; }
    public class Coupon { public string Code; public decimal Value, MinSubtotal; public bool IsPercentage; }
    public class Banner { public int Id; public string Group, ImageUrl, TargetHref; }
    public class State { public int Id; public string Name, Territory; }
    public class Country { public int Id; public string Name; public List<State> States = new(); }
    public class DeliMenuSeed { public int Id; public string Name, Description, Picture; public List<DeliSection> Sections = new(); }
    public class DeliSection { public int Id; public string Name; public List<int> ProductIds = new(); }

    public class Address
    {
        public int Id, CountryId, StateProvinceId, ServiceAreaId;
        public string FirstName, LastName, Email, Address1, Address2, City, ZipPostalCode, PhoneNumber;
    }

    public class Card
    {
        public int Id;
        public string Holder, Type, Number, Cvv, ExpireMonth, ExpireYear;
        public string Masked => Number == null || Number.Length < 4 ? Number : new string('*', Number.Length - 4) + Number[^4..];
    }

    public class CartLine { public int CartId, ProductId, Qty; public bool ByCase; public string Attr, Note; }
    public class Txn { public DateTime CreatedOn; public decimal Amount; public string Type; public int TypeValue; public int? OrderId; }
    public class Message { public int? ManagerId; public string Name, Text; public int CustomerId; public DateTime CreatedOnUtc; }

    public class Customer
    {
        public int Id, CountryId, StateProvinceId, MobileCarrierId, TimeZone;
        public string Email, Password, FirstName, LastName, Phone, Address1, Address2, City, ZipPostalCode;
        public bool IsGuest, IsAdmin, IsDriver, IsAppTester, AllowStoreAccount;
        public decimal StoreAccountBalance, CreditLimit;
        public List<Address> Addresses = new();
        public List<Card> Cards = new();
        public List<CartLine> Cart = new();
        public List<int> Favorites = new();
        public List<Txn> Transactions = new();
        public string Coupon;
        public int StoreId = 1;
        // delivery selection
        public int DeliveryType, AddressId, ServiceAreaId, Week = -1, Day = -1, SlotId = -1;
        public bool IsShipping;
        // checkout progress: 0 none, 1 shipping saved, 2 method saved, 3 payment saved
        public int Step, ShipAddressId, BillAddressId, CardId, SubscriptionChoice = -1;
        public string ShippingMethod;
        // subscription
        public int SubscriptionId;
        public DateTime SubscriptionStart, SubscriptionExpire;
        public bool SubscriptionCanceled;
        public int? UpdatingOrderId;
        public string FullName => $"{FirstName} {LastName}".Trim();
        public List<string> Roles => IsGuest ? new() { "Guests" } : new[] { "Registered", IsAdmin ? "Administrators" : null, IsDriver ? "Drivers" : null }.Where(r => r != null).ToList();
    }

    public class OrderItem
    {
        public int ProductId, SPId, Qty;
        public string Name, Category, Sku, Attr, Note;
        public decimal UnitPrice, RegularPrice, SubTotal;
        public bool IsSpecial, ByCase;
    }

    public class Order
    {
        public int Id, CustomerId, StoreId, Status = 10, DeliveryType, SlotId;
        public DateTime CreatedOn, SlotFrom, SlotTo;
        public string Name, ShippingMethod, PaymentMethod, Coupon, SpecialInstruction, DeliveryInstructions, CashierInstructions, OutOfStockOption, OrderInstructions;
        public decimal Subtotal, Discount, Shipping, Tax, ShopperTip, DriverTip, StoreAccountTotal, SubscriptionFee;
        public Address ShippingAddress, BillingAddress;
        public List<OrderItem> Items = new();
        public List<Message> Messages = new();
        public decimal Total => Subtotal - Discount + Shipping + Tax + ShopperTip + DriverTip + SubscriptionFee;
    }

    public class Box { public int Id; public string BoxNumber, DriverId, GeoLocation, DeliveryTime; public bool IsDelivered; }
    public class Picture { public int Id, DeliveryId; public string ImageUrl; public byte[] Bytes; }
    public class Stop
    {
        public int Id, TicketId, OrderStatusId = 70, Status, BoxesCount, CasesCount, ServiceAreaId;
        public string OrderId, OfflineOrderId, ShippingAddress, CustomerName, CustomerPhone, DeliveryInstructions, LatLng, ServiceArea, DriverNote, DeliveryTime;
        public List<Box> Boxes = new();
        public List<Picture> Pictures = new();
    }
    public class Trip
    {
        public int Id, DriverId, Status;
        public DateTime CreatedOn;
        public DateTime? LoadedOn, StartedOn, FinishedOn, LastDeliveryUtc, ReturnToStoreUtc;
        public string LastPosition;
        public List<string> Positions = new();
        public List<Stop> Deliveries = new();
    }

    /// <summary>Everything the server knows; one instance per running app, guarded by its own lock.</summary>
    public class Seed
    {
        public JObject Store, WorkContext, Pages, AppVersions, Tips;
        /// <summary>The stores besides Store, each with the product ids it does not carry (NotCarried).</summary>
        public List<JObject> OtherStores = new();
        public string GitInfo;
        public decimal MinSubtotal, TaxRate;
        public int PageSize = 20;
        public List<Category> Categories = new();
        public List<Brand> Brands = new();
        public List<SpecAttribute> SpecAttributes = new();
        public List<Product> Products = new();
        public List<NamedItem> RecipeCategories = new();
        public List<Recipe> Recipes = new();
        public List<Chef> Chefs = new();
        public List<TimeSlot> TimeSlots = new();
        public List<int> ClosedDays = new();
        public List<ServiceArea> ServiceAreas = new();
        public List<ShippingMethod> ShippingMethods = new();
        public List<Coupon> Coupons = new();
        public List<Banner> Banners = new();
        public List<Country> Countries = new();
        public List<string> CardTypes = new(), MobileCarriers = new(), OutOfStockOptions = new();
        public List<JObject> Faq = new(), OrderInstructions = new(), Subscriptions = new();
        public List<DeliMenuSeed> DeliMenus = new();
        public List<Customer> Customers = new();
        public List<Trip> Trips = new();
        public List<JObject> Orders = new();
    }

    public class ShopState
    {
        public readonly object Lock = new();
        public Seed S;
        public Customer Guest;
        public readonly Dictionary<string, int> Tokens = new();
        public readonly List<Order> Orders = new();
        public readonly List<JObject> ContactMessages = new(), Errors = new(), Devices = new();
        int _next = 5000;
        public int NextId() => ++_next;

        public ShopState(string seedPath)
        {
            S = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath));
            Guest = new Customer { Id = 1, IsGuest = true, FirstName = "Guest" };
            foreach (var a in S.Customers.SelectMany(c => c.Addresses)) a.ServiceAreaId = AreaForZip(a.ZipPostalCode)?.Id ?? 0;
            foreach (var c in S.Customers.Where(c => c.Addresses.Count > 0)) (c.AddressId, c.ServiceAreaId) = (c.Addresses[0].Id, c.Addresses[0].ServiceAreaId);
            foreach (var t in S.Trips.Where(t => t.CreatedOn == default)) t.CreatedOn = DateTime.Today.AddHours(7);
            foreach (var o in S.Orders)
            {
                var c = S.Customers.First(x => x.Id == (int)o["CustomerId"]);
                foreach (var l in o["Lines"]) c.Cart.Add(new CartLine { CartId = NextId(), ProductId = (int)l[0], Qty = (int)l[1] });
                var days = (int)o["DaysAgo"];
                var slot = S.TimeSlots[0];
                var day = DateTime.Today.AddDays(-days);
                var order = PlaceOrder(c, null);
                order.CreatedOn = day.AddDays(-1).AddHours(15);
                order.SlotFrom = day.AddHours(slot.StartHr);
                order.SlotTo = day.AddHours(slot.EndHr);
                order.SlotId = slot.Id;
                order.Status = (int)o["Status"];
                order.Name = (string)o["Name"];
            }
        }

        public Product Product(int id) => S.Products.FirstOrDefault(p => p.Id == id);
        public Product ProductBySp(int spId) => S.Products.FirstOrDefault(p => p.SPId == spId);
        public Category Category(int id) => S.Categories.FirstOrDefault(c => c.Id == id);
        public IEnumerable<Category> Children(int id) => S.Categories.Where(c => c.ParentId == id);
        public bool InCategory(Product p, int catId)
        {
            for (var c = Category(p.CategoryId); c != null; c = Category(c.ParentId))
            {
                if (c.Id == catId) return true;
            }
            return false;
        }
        public List<Category> Path(int catId)
        {
            var list = new List<Category>();
            for (var c = Category(catId); c != null; c = Category(c.ParentId)) list.Insert(0, c);
            return list;
        }

        public Customer FindCustomer(int id) => S.Customers.FirstOrDefault(c => c.Id == id);

        public IEnumerable<JObject> Stores => S.OtherStores.Prepend(S.Store);
        public JObject Store(int id) => Stores.First(s => (int)s["Id"] == id);
        public JObject StoreOf(Customer c) => Store(c.StoreId);
        public bool Carries(Customer c, Product p) => !(StoreOf(c)["NotCarried"]?.Values<int>().Contains(p.Id) ?? false);

        public string IssueToken(Customer c)
        {
            var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            Tokens[token] = c.Id;
            return token;
        }

        public ServiceArea AreaForZip(string zip) => S.ServiceAreas.FirstOrDefault(a => a.Zips.Contains((zip ?? "").Trim()));
        public Address AddressOf(Customer c, int id) => c.Addresses.FirstOrDefault(a => a.Id == id);

        #region Delivery slots

        public DateTime WeekStart => DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
        public DateTime SlotDate(int week, int day) => WeekStart.AddDays(7 * week + day);

        public int Booked(int week, int day, int slotId)
        {
            var date = SlotDate(week, day);
            return Orders.Count(o => o.Status < 40 && o.SlotId == slotId && o.SlotFrom.Date == date);
        }

        /// <summary>A slot is open when its day is not closed, it starts an hour from now or later, and it has room.</summary>
        public bool SlotOpen(int week, int day, int slotId)
        {
            var slot = S.TimeSlots.FirstOrDefault(t => t.Id == slotId);
            if (slot == null || week < 0 || day < 0 || day > 6 || S.ClosedDays.Contains(day)) return false;
            var start = SlotDate(week, day).AddHours(slot.StartHr).AddMinutes(slot.StartMin);
            return start > DateTime.Now.AddHours(1) && start < DateTime.Today.AddDays(15) && Booked(week, day, slotId) < slot.Capacity;
        }

        public bool HasSlot(Customer c) => c.SlotId > 0 && c.Week >= 0 && SlotOpen(c.Week, c.Day, c.SlotId);

        public (DateTime from, DateTime to) SlotTimes(int week, int day, int slotId)
        {
            var slot = S.TimeSlots.First(t => t.Id == slotId);
            var d = SlotDate(week, day);
            return (d.AddHours(slot.StartHr).AddMinutes(slot.StartMin), d.AddHours(slot.EndHr).AddMinutes(slot.EndMin));
        }

        #endregion

        #region Cart and totals

        /// <summary>Units of stock in one item of a line: the case size when sold by the case.</summary>
        public int CaseFactor(bool byCase, Product p) => byCase && p.CaseQty > 0 ? p.CaseQty : 1;

        public decimal LinePrice(CartLine l, Product p) => (p.UnitPrice + AttrPrice(p, l.Attr)) * CaseFactor(l.ByCase, p);

        /// <summary>What the attribute values an attr text names ("Topping: Sesame, Raisin; Size: Large") add to the price.</summary>
        public decimal AttrPrice(Product p, string attr) => (attr ?? "").Split(';').Select(part => part.Split(':', 2)).Where(x => x.Length == 2)
            .Sum(x => p.Attributes.FirstOrDefault(a => a.Name == x[0].Trim())?.Values.Where(v => x[1].Split(',').Select(n => n.Trim()).Contains(v.Name)).Sum(v => v.PriceAdjustment) ?? 0);

        public decimal Subtotal(Customer c) => c.Cart.Sum(l => { var p = Product(l.ProductId); return p == null ? 0 : LinePrice(l, p) * l.Qty; });

        public Coupon CouponOf(Customer c) => S.Coupons.FirstOrDefault(x => string.Equals(x.Code, c.Coupon, StringComparison.OrdinalIgnoreCase));

        public decimal Discount(Customer c, decimal subtotal)
        {
            var cp = CouponOf(c);
            if (cp == null || subtotal < cp.MinSubtotal) return 0;
            return Math.Round(cp.IsPercentage ? subtotal * cp.Value / 100 : Math.Min(cp.Value, subtotal), 2);
        }

        public bool HasActiveSubscription(Customer c) => c.SubscriptionId > 0 && c.SubscriptionExpire > DateTime.Now;

        public decimal ShippingFee(Customer c) => ShippingFee(c, S.ShippingMethods.FirstOrDefault(x => x.Name == c.ShippingMethod));

        public decimal ShippingFee(Customer c, ShippingMethod m)
        {
            if (m == null || m.Pickup || HasActiveSubscription(c) || ChosenSubscription(c) != null) return 0;
            var area = S.ServiceAreas.FirstOrDefault(a => a.Id == (AddressOf(c, c.ShipAddressId)?.ServiceAreaId ?? c.ServiceAreaId));
            return m.Fee + (area?.Fee ?? 0);
        }

        public decimal Tax(decimal subtotal, decimal discount) => Math.Round((subtotal - discount) * S.TaxRate, 2);

        public JObject Subscription(int id) => S.Subscriptions.FirstOrDefault(x => (int)x["Id"] == id);

        /// <summary>The subscription chosen at checkout that the order will buy, if any.</summary>
        public JObject ChosenSubscription(Customer c) => c.SubscriptionChoice > 0 && !HasActiveSubscription(c) ? Subscription(c.SubscriptionChoice) : null;

        public static decimal SubscriptionPrice(JObject sub) => (decimal?)sub?["Price"] ?? 0;

        /// <summary>The part of a total the customer's store account can pay.</summary>
        public decimal AccountShare(Customer c, decimal total) => c.AllowStoreAccount ? Math.Max(0, Math.Min(total, c.CreditLimit + c.StoreAccountBalance)) : 0;

        public static string CouponShortfall(Coupon cp) => $"Coupon {cp.Code} needs a subtotal of {Shop.Money(cp.MinSubtotal)}.";

        public List<string> CartWarnings(Customer c)
        {
            var w = new List<string>();
            foreach (var l in c.Cart)
            {
                var p = Product(l.ProductId);
                var units = l.Qty * CaseFactor(l.ByCase, p);
                if (units > p.Stock) w.Add($"{p.Name}: only {p.Stock} left in stock.");
                if (p.LimitPerOrder > 0 && units > p.LimitPerOrder) w.Add($"{p.Name}: limit {p.LimitPerOrder} per order.");
            }
            var sub = Subtotal(c);
            if (c.Cart.Count > 0 && sub < S.MinSubtotal) w.Add($"Minimum order subtotal is {Shop.Money(S.MinSubtotal)}; your subtotal is {Shop.Money(sub)}.");
            var cp = CouponOf(c);
            if (cp != null && sub < cp.MinSubtotal) w.Add(CouponShortfall(cp));
            return w;
        }

        public void AddToCart(Customer c, Product p, int qty, bool byCase, string attr, string note = null)
        {
            var line = c.Cart.FirstOrDefault(l => l.ProductId == p.Id && l.ByCase == byCase && (l.Attr ?? "") == (attr ?? ""));
            if (line == null)
            {
                c.Cart.Add(line = new CartLine { CartId = NextId(), ProductId = p.Id, ByCase = byCase, Attr = attr, Note = note });
            }
            line.Qty += qty;
            if (line.Qty <= 0) c.Cart.Remove(line);
        }

        /// <summary>Puts order items back into the cart (with inStockOnly, only those in stock); returns how many went in.</summary>
        public int AddItems(Customer c, IEnumerable<OrderItem> items, bool inStockOnly)
        {
            var fit = items.Select(i => (i, p: Product(i.ProductId))).Where(x => !inStockOnly || x.p?.Stock > 0).ToList();
            foreach (var (i, p) in fit) AddToCart(c, p, i.Qty, i.ByCase, i.Attr, i.Note);
            return fit.Count;
        }

        #endregion

        #region Orders

        /// <summary>Turns the customer's cart into an order (or into the order being updated) and empties the cart.</summary>
        public Order PlaceOrder(Customer c, Action<Order> fill)
        {
            var order = Order(c.UpdatingOrderId);
            if (order == null)
            {
                order = new Order { Id = 1000 + Orders.Count + 1, CustomerId = c.Id, StoreId = c.StoreId, CreatedOn = DateTime.Now };
                Orders.Add(order);
            }
            else
            {
                RestoreStock(order);
            }
            order.Items = c.Cart.Select(l =>
            {
                var p = Product(l.ProductId);
                var unit = LinePrice(l, p);
                p.Stock -= l.Qty * CaseFactor(l.ByCase, p);
                return new OrderItem
                {
                    ProductId = p.Id, SPId = p.SPId, Qty = l.Qty, Name = p.Name, Category = Category(p.CategoryId)?.Name ?? "Other", Sku = p.Sku,
                    Attr = l.Attr, Note = l.Note, UnitPrice = unit, RegularPrice = (p.Price + AttrPrice(p, l.Attr)) * CaseFactor(l.ByCase, p),
                    SubTotal = unit * l.Qty, IsSpecial = p.SpecialPrice.HasValue, ByCase = l.ByCase
                };
            }).ToList();
            order.Subtotal = order.Items.Sum(i => i.SubTotal);
            order.Discount = Discount(c, order.Subtotal);
            order.Coupon = order.Discount > 0 ? c.Coupon : null;
            order.DeliveryType = c.DeliveryType;
            order.ShippingMethod = c.ShippingMethod ?? (c.DeliveryType == 1 ? "In-Store Pickup" : "Delivery");
            order.Shipping = ShippingFee(c);
            order.ShippingAddress = c.DeliveryType == 1 ? null : AddressOf(c, c.ShipAddressId) ?? c.Addresses.FirstOrDefault();
            order.BillingAddress = AddressOf(c, c.BillAddressId) ?? order.ShippingAddress;
            var card = c.Cards.FirstOrDefault(x => x.Id == c.CardId) ?? c.Cards.FirstOrDefault();
            order.PaymentMethod = card != null ? $"Credit Card<br />{card.Type} {card.Masked}" : "Store account";
            if (HasSlot(c))
            {
                (order.SlotFrom, order.SlotTo) = SlotTimes(c.Week, c.Day, c.SlotId);
                order.SlotId = c.SlotId;
            }
            fill?.Invoke(order);
            order.Tax = Tax(order.Subtotal, order.Discount);
            if (ChosenSubscription(c) is JObject sub)
            {
                order.SubscriptionFee = SubscriptionPrice(sub);
                c.SubscriptionId = c.SubscriptionChoice;
                c.SubscriptionStart = DateTime.Now;
                c.SubscriptionExpire = DateTime.Now.AddMonths((int)sub["PeriodinMonths"]);
                c.SubscriptionCanceled = false;
            }
            if (c.AllowStoreAccount)
            {
                c.StoreAccountBalance -= c.Transactions.Where(t => t.OrderId == order.Id).Sum(t => t.Amount);
                c.Transactions.RemoveAll(t => t.OrderId == order.Id);
                order.StoreAccountTotal = AccountShare(c, order.Total);
                c.StoreAccountBalance -= order.StoreAccountTotal;
                if (order.StoreAccountTotal > 0) c.Transactions.Add(new Txn { CreatedOn = DateTime.Now, Amount = -order.StoreAccountTotal, Type = "Order charge", TypeValue = 10, OrderId = order.Id });
            }
            c.Cart.Clear();
            c.Coupon = null;
            c.UpdatingOrderId = null;
            c.Step = 0;
            c.SubscriptionChoice = -1;
            return order;
        }

        /// <summary>Puts the stock an order took back on the shelf.</summary>
        public void RestoreStock(Order o)
        {
            foreach (var i in o.Items)
            {
                var p = Product(i.ProductId);
                p.Stock += i.Qty * CaseFactor(i.ByCase, p);
            }
        }

        public Order Order(int? id) => Orders.FirstOrDefault(o => o.Id == id);

        public bool CanChange(Order o) => o.Status == 10 && (o.SlotFrom == default || o.SlotFrom > DateTime.Now.AddHours(2));

        #endregion
    }
}
