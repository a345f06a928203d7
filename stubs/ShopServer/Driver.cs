// Stand-in for the store's web service (delivery driver service: trips, stops, boxes, pictures, positions).
using Newtonsoft.Json.Linq;

namespace ShopServer
{
    public partial class Shop
    {
        static readonly Dictionary<string, int> StopStatus = new(StringComparer.OrdinalIgnoreCase) { ["NEW"] = 0, ["LOADED"] = 10, ["DELIVERED"] = 20, ["CANCELLED"] = 30, ["INPROGRESS"] = 40 };
        static readonly string[] TripStatus = { "New", "Loaded", "In progress", "Done", "Cancelled" };

        static (double lat, double lng)? LatLng(string text)
        {
            var p = (text ?? "").Split(',');
            return p.Length == 2 && double.TryParse(p[0], System.Globalization.NumberStyles.Float, Inv, out var lat) && double.TryParse(p[1], System.Globalization.NumberStyles.Float, Inv, out var lng)
                && Math.Abs(lat) <= 90 && Math.Abs(lng) <= 180 ? (lat, lng) : null;
        }

        /// <summary>Straight-line metres between two "lat,lng" points, 0 when either is unknown.</summary>
        static int Metres(string a, string b)
        {
            if (LatLng(a) is not { } x || LatLng(b) is not { } y) return 0;
            double r(double d) => d * Math.PI / 180;
            var h = Math.Pow(Math.Sin(r(y.lat - x.lat) / 2), 2) + Math.Cos(r(x.lat)) * Math.Cos(r(y.lat)) * Math.Pow(Math.Sin(r(y.lng - x.lng) / 2), 2);
            return (int)(2 * 6371000 * Math.Asin(Math.Sqrt(h)));
        }

        static int DriveMs(int metres) => (int)(metres / 8.3 * 1000); // about 30 km/h in town

        static double Ms(DateTime? t) => t.HasValue ? (t.Value.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds : 0;

        object StopJson(Trip t, Stop d)
        {
            var i = t.Deliveries.IndexOf(d);
            var from = i == 0 ? (string)S.Store["LatLng"] : t.Deliveries[i - 1].LatLng;
            var metres = Metres(from, d.LatLng);
            var order = OrderOf(d);
            return new
            {
                d.TicketId, DeliveryTripId = t.Id, d.OrderId, d.OfflineOrderId, d.ShippingAddress, AddressIsValid = LatLng(d.LatLng) != null, AddressValidatedOn = t.CreatedOn.ToString("g", Inv),
                AddressValidationMessage = LatLng(d.LatLng) != null ? new List<string>() : new List<string> { "The address could not be located." },
                OrderStatusId = order?.Status ?? d.OrderStatusId, d.DeliveryInstructions, d.CustomerName, d.CustomerPhone, d.Id, StatusId = d.Status,
                AndroidNavigationUrl = $"google.navigation:q={d.LatLng}", WebNavigationUrl = $"https://maps.google.com/maps?daddr={Uri.EscapeDataString(d.ShippingAddress ?? "")}",
                d.DeliveryTime, DeliverOnMiliseconds = Ms(order?.SlotFrom ?? t.CreatedOn.Date.AddHours(12)), DeliverOnUtcOffsetMiliseconds = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMilliseconds,
                BoxesCount = Math.Max(d.BoxesCount, d.Boxes.Count), d.CasesCount, d.ServiceArea, ServiceAreaId = d.ServiceAreaId.ToString(), d.DriverNote, d.LatLng, Position = i + 1,
                GeocodingLookupAddress = d.ShippingAddress, Duration = DriveMs(metres), Distance = metres,
                DeliveryBoxes = d.Boxes.Select(b => new { b.Id, DeliveryId = d.Id, b.BoxNumber, b.DriverId, b.GeoLocation, b.DeliveryTime, b.IsDelivered }).ToList(),
                DeliveryPictures = d.Pictures.Select(p => new { p.Id, DeliveryId = d.Id, p.ImageUrl }).ToList()
            };
        }

        object TripJson(Trip t)
        {
            var driver = _st.FindCustomer(t.DriverId);
            var legs = t.Deliveries.Select((d, i) => Metres(i == 0 ? (string)S.Store["LatLng"] : t.Deliveries[i - 1].LatLng, d.LatLng)).Sum();
            var back = Metres(t.Deliveries.LastOrDefault()?.LatLng, (string)S.Store["LatLng"]);
            return new
            {
                t.Id, DriverName = driver?.FullName ?? "Driver", t.DriverId, OrdersCount = t.Deliveries.Count, BoxesCount = t.Deliveries.Sum(d => Math.Max(d.BoxesCount, d.Boxes.Count)),
                CasesCount = t.Deliveries.Sum(d => d.CasesCount), Status = TripStatus[t.Status / 10], StatusId = t.Status, CreatedOn = t.CreatedOn.ToString("g", Inv),
                DeliveryDate = t.CreatedOn.ToString("MM/dd/yyyy", Inv), LoadedOn = t.LoadedOn?.ToString("g", Inv), LoadedOnMiliseconds = Ms(t.LoadedOn),
                LoadedOnUtcOffsetMiliseconds = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMilliseconds, StartedOn = t.StartedOn?.ToString("g", Inv), StartedOnMiliseconds = Ms(t.StartedOn),
                StartedOnUtcOffsetMiliseconds = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMilliseconds, FinishedOn = t.FinishedOn?.ToString("g", Inv), FinishedOnMiliseconds = Ms(t.FinishedOn),
                WayBackDistance = back, WayBackDuration = DriveMs(back), LastDeliveryManPosition = t.LastPosition,
                Deliveries = t.Deliveries.Select(d => StopJson(t, d)).ToList(),
                EstimatedDuration = DriveMs(legs) + t.Deliveries.Count * 5 * 60000, EstimatedReturn = DriveMs(back)
            };
        }

        Order OrderOf(Stop d) => _st.Orders.FirstOrDefault(o => o.Id.ToString() == d.OrderId);
        bool IsDriver(Req r) => r.C.IsDriver || r.C.IsAdmin;
        Trip CurrentTrip(int driverId) => S.Trips.Where(t => t.DriverId == driverId && t.Status < 30).OrderBy(t => t.CreatedOn).FirstOrDefault();
        IEnumerable<Trip> MyTrips(Req r) => S.Trips.Where(t => t.DriverId == r.C.Id || r.C.IsAdmin);
        (Trip trip, Stop stop) FindStop(Req r, int id) => MyTrips(r).SelectMany(t => t.Deliveries.Select(d => (t, d))).FirstOrDefault(x => x.d.Id == id);
        Trip FindTrip(Req r, string key) => MyTrips(r).FirstOrDefault(t => t.Id == r.Int(key));

        void DriverRoutes()
        {
            const string notDriver = "Only drivers can use the delivery service.";

            On("POST", "DeliveryService/GetDeliveryManDetails", r =>
            {
                if (!IsDriver(r)) return Fail(notDriver);
                var driverId = r.Int("driverId") > 0 && r.C.IsAdmin ? r.Int("driverId") : r.C.Id;
                return CurrentTrip(driverId) is Trip t ? Ok(TripJson(t)) : Fail("There is no delivery trip for you today.");
            });

            On("POST", "DeliveryService/StartDelivery", r =>
            {
                if (!IsDriver(r)) return Fail(notDriver);
                var t = CurrentTrip(r.C.Id);
                if (t == null) return Fail("There is no delivery trip to start.");
                if (t.Status < 20)
                {
                    t.LoadedOn ??= DateTime.Now;
                    t.StartedOn = DateTime.Now;
                    t.Status = 20;
                    foreach (var d in t.Deliveries.Where(d => d.Status == 0)) d.Status = 10;
                    foreach (var o in t.Deliveries.Select(OrderOf).Where(o => o?.Status < 40)) o.Status = 70;
                }
                return Ok(TripJson(t));
            });

            On("POST", "DeliveryService/StopDeliveryTrip", r =>
            {
                var t = FindTrip(r, "deliveryTripId");
                if (t == null) return Fail("Trip not found.");
                t.Status = 30;
                t.FinishedOn = DateTime.Now;
                return Ok(TripJson(t));
            });

            On("POST", "DeliveryService/SetDeliveryItemStatus", r =>
            {
                var (t, d) = FindStop(r, r.Int("deliveryItemId"));
                if (d == null) return Fail("Delivery not found.");
                if (!StopStatus.TryGetValue(r["status"] ?? "", out var status) && !int.TryParse(r["status"], out status)) return Fail($"Unknown status {r["status"]}.");
                d.Status = status;
                if (status == 20 || status == 30) d.DeliveryTime = DateTime.Now.ToString("h:mm tt", Inv);
                var order = OrderOf(d);
                if (order != null && status == 20) order.Status = 80;
                return Ok(StopJson(t, d));
            });

            On("POST", "DeliveryService/SetDeliveryItemNote", r =>
            {
                var (_, d) = FindStop(r, r.Int("entityId"));
                if (d == null) return Fail("Delivery not found.");
                d.DriverNote = r["text"];
                return Ok((string)null);
            });

            On("POST", "DeliveryService/NavigateToDeliveryAddress", r =>
            {
                var (_, d) = FindStop(r, r.Int("deliveryId"));
                if (d == null) return Fail("Delivery not found.");
                if (d.Status is 0 or 10) d.Status = 40;
                return Ok(d.LatLng);
            });

            On("POST", "DeliveryService/SetDeliveryPosition", r =>
            {
                var (_, d) = FindStop(r, r.Int("deliveryId"));
                if (d == null) return Fail("Delivery not found.");
                if (LatLng(r["latlng"]) == null) return Fail("Wrong position.");
                d.LatLng = r["latlng"];
                return Ok(d.LatLng);
            });

            On("POST", "DeliveryService/SetDeliveryManPositions", r =>
            {
                if (!IsDriver(r)) return Fail(notDriver);
                // The way back to the store, after the trip is stopped, is the latest trip's too.
                var t = CurrentTrip(r.C.Id) ?? S.Trips.LastOrDefault(x => x.DriverId == r.C.Id);
                if (t == null) return Fail("There is no delivery trip.");
                var items = r.Json is JArray a ? a : r.Json?.Children<JProperty>().Select(p => p.Value).OfType<JArray>().FirstOrDefault() ?? new JArray();
                foreach (var p in items.Where(p => LatLng(Str(p, "latlng")) != null))
                {
                    t.Positions.Add($"{Str(p, "time")} {Str(p, "latlng")}");
                    t.LastPosition = Str(p, "latlng");
                }
                return Ok(t.Positions.Count.ToString());
            });

            On("POST", "DeliveryService/SaveDeliveryBox", r =>
            {
                var (_, d) = FindStop(r, r.Int("deliveryId"));
                if (d == null) return Fail("Delivery not found.");
                var number = (r["boxNumber"] ?? "").Trim();
                if (number.Length == 0) return Fail("Box number is empty.");
                var box = d.Boxes.FirstOrDefault(b => b.BoxNumber == number);
                if (box == null) d.Boxes.Add(box = new Box { Id = _st.NextId(), BoxNumber = number });
                box.DriverId = r["driverId"];
                box.IsDelivered = r.Bool("isDelivered");
                box.GeoLocation = r["geolocation"];
                box.DeliveryTime = DateTime.Now.ToString("s", Inv);
                return Ok(box.Id.ToString());
            });

            On("POST", "DeliveryService/UpdateLastDeliveryUtc", r =>
            {
                var t = FindTrip(r, "deliveryTripId");
                if (t == null) return Fail("Trip not found.");
                t.LastDeliveryUtc = DateTime.UtcNow;
                return Ok((string)null);
            });

            On("POST", "DeliveryService/UpdateReturnToStoreUtc", r =>
            {
                var t = FindTrip(r, "deliveryTripId");
                if (t == null) return Fail("Trip not found.");
                t.ReturnToStoreUtc = DateTime.UtcNow;
                return Ok((string)null);
            });

            On("POST", "DeliveryService/UploadDeliveryPicture", r =>
            {
                var (_, d) = FindStop(r, r.Int("deliveryId"));
                var file = r.Files?.GetFile("picture") ?? r.Files?.FirstOrDefault();
                if (d == null) return Fail("Delivery not found.");
                if (file == null || file.Length == 0) return Fail("No picture was sent.");
                using var ms = new MemoryStream();
                file.CopyTo(ms);
                var id = _st.NextId();
                var pic = new Picture { Id = id, DeliveryId = d.Id, ImageUrl = $"images/delivery/{id}.jpg", Bytes = ms.ToArray() };
                d.Pictures.Add(pic);
                return Ok(new { pic.Id, pic.DeliveryId, pic.ImageUrl });
            });

            On("POST", "DeliveryService/DeleteDeliveryPicture", r =>
            {
                var id = r.Int("deliveryPictureId");
                var stop = MyTrips(r).SelectMany(t => t.Deliveries).FirstOrDefault(d => d.Pictures.Any(p => p.Id == id));
                if (stop == null) return Fail("Picture not found.");
                stop.Pictures.RemoveAll(p => p.Id == id);
                return Ok((string)null);
            });
        }
    }
}
