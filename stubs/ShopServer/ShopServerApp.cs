// Stand-in for the store's web service (host, request reading, routing and shared JSON shapes).
using System.Globalization;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopServer
{
    public static class ShopServerApp
    {
        /// <summary>Builds the server; `--seed PATH` picks another seed than seed.json next to the assembly.</summary>
        public static WebApplication Build(string[] args)
        {
            string seedPath = null;
            var rest = new List<string>(args ?? Array.Empty<string>());
            var i = rest.IndexOf("--seed");
            if (i >= 0 && i + 1 < rest.Count)
            {
                seedPath = rest[i + 1];
                rest.RemoveRange(i, 2);
            }
            var builder = WebApplication.CreateBuilder(rest.ToArray());
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var shop = new Shop(new ShopState(seedPath ?? Path.Combine(Path.GetDirectoryName(typeof(ShopServerApp).Assembly.Location) ?? AppContext.BaseDirectory, "seed.json")));
            app.Run(shop.Handle);
            return app;
        }
    }

    /// <summary>A reply with a status other than 200.</summary>
    public record Reply(int Status, object Body);

    public class Req
    {
        public HttpContext Ctx;
        public string Body = "";
        public JToken Json;
        public readonly Dictionary<string, string> Form = new(StringComparer.OrdinalIgnoreCase);
        public IFormFileCollection Files;
        public Customer C;
        public string Token;
        /// <summary>The request carries a bearer token this server did not issue (as after its restart).</summary>
        public bool Unissued;

        public string this[string key] => Form.TryGetValue(key, out var v) ? v : Ctx.Request.Query[key].FirstOrDefault();
        public int Int(string key, int def = 0) => int.TryParse(this[key], out var v) ? v : def;
        public bool Bool(string key) => bool.TryParse(this[key], out var b) && b;
        public string BaseUrl => $"{Ctx.Request.Scheme}://{Ctx.Request.Host}/";

        public static async Task<Req> Read(HttpContext ctx, ShopState st)
        {
            var r = new Req { Ctx = ctx };
            if (ctx.Request.HasFormContentType && (ctx.Request.ContentType ?? "").Contains("multipart", StringComparison.OrdinalIgnoreCase))
            {
                var form = await ctx.Request.ReadFormAsync();
                foreach (var kv in form) r.Form[kv.Key] = kv.Value.ToString();
                r.Files = form.Files;
            }
            else
            {
                using var reader = new StreamReader(ctx.Request.Body);
                r.Body = (await reader.ReadToEndAsync()).Trim();
                if (r.Body.StartsWith("{") || r.Body.StartsWith("["))
                {
                    try { r.Json = JToken.Parse(r.Body); } catch (JsonException) { }
                }
                else if (r.Body.Length > 0)
                {
                    foreach (var pair in r.Body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var eq = pair.IndexOf('=');
                        var k = WebUtility.UrlDecode(eq < 0 ? pair : pair[..eq]);
                        r.Form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair[(eq + 1)..]);
                    }
                }
            }
            var auth = ctx.Request.Headers.Authorization.ToString();
            if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                r.Token = auth[7..].Trim();
            }
            lock (st.Lock)
            {
                r.Unissued = r.Token != null && !st.Tokens.ContainsKey(r.Token);
                r.C = r.Token != null && st.Tokens.TryGetValue(r.Token, out var id) ? st.FindCustomer(id) ?? st.Guest : st.Guest;
            }
            return r;
        }
    }

    public partial class Shop
    {
        readonly ShopState _st;
        Seed S => _st.S;
        readonly Dictionary<string, Func<Req, object>> _routes = new(StringComparer.OrdinalIgnoreCase);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        public Shop(ShopState st)
        {
            _st = st;
            CatalogRoutes();
            CartRoutes();
            CheckoutRoutes();
            AccountRoutes();
            AppRoutes();
            DriverRoutes();
        }

        void On(string verb, string route, Func<Req, object> handler) => _routes[verb + " " + route] = handler;

        public async Task Handle(HttpContext ctx)
        {
            var path = Uri.UnescapeDataString(ctx.Request.Path.Value ?? "").Trim('/');
            if (path.StartsWith("images/", StringComparison.OrdinalIgnoreCase))
            {
                await ServeImage(ctx, path);
                return;
            }
            var req = await Req.Read(ctx, _st);
            object result;
            if (req.Unissued && !path.Equals("token", StringComparison.OrdinalIgnoreCase))
            {
                // The app signs in again with a remembered account and resends the request.
                result = new Reply(401, Fail("Please sign in again."));
            }
            else if (_routes.TryGetValue(ctx.Request.Method + " " + path, out var handler))
            {
                try
                {
                    lock (_st.Lock) result = handler(req);
                }
                catch (Exception ex)
                {
                    result = new Reply(500, Fail("Server error: " + ex.Message));
                }
            }
            else if (path.EndsWith("contactus-app", StringComparison.OrdinalIgnoreCase) || path.EndsWith("contactus-app-success", StringComparison.OrdinalIgnoreCase))
            {
                result = ContactPage(req, path);
            }
            else if (path.EndsWith("register-app", StringComparison.OrdinalIgnoreCase) || path.EndsWith("register-app-success", StringComparison.OrdinalIgnoreCase))
            {
                result = RegisterPage(req, path);
            }
            else
            {
                result = new Reply(404, Fail($"No route {ctx.Request.Method} {path}"));
            }
            var status = 200;
            if (result is Reply reply)
            {
                status = reply.Status;
                result = reply.Body;
            }
            var text = result as string ?? JsonConvert.SerializeObject(result);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = text.StartsWith("<") ? "text/html; charset=utf-8" : text.StartsWith("{") || text.StartsWith("[") || text.StartsWith("\"") || text == "true" || text == "false" ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            await ctx.Response.WriteAsync(text);
        }

        async Task ServeImage(HttpContext ctx, string path)
        {
            byte[] bytes = Png;
            lock (_st.Lock)
            {
                var pic = _st.S.Trips.SelectMany(t => t.Deliveries).SelectMany(d => d.Pictures).FirstOrDefault(p => string.Equals(p.ImageUrl, path, StringComparison.OrdinalIgnoreCase));
                if (pic?.Bytes != null) bytes = pic.Bytes;
            }
            ctx.Response.ContentType = bytes == Png ? "image/png" : "image/jpeg";
            await ctx.Response.Body.WriteAsync(bytes);
        }

        #region JSON helpers

        public static JToken G(JToken o, string name) => (o as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        public static string Str(JToken o, string name) { var t = G(o, name); return t == null || t.Type == JTokenType.Null ? null : t.Type is JTokenType.Object or JTokenType.Array ? t.ToString(Formatting.None) : (string)t; }
        public static int Int(JToken o, string name, int def = 0) => int.TryParse(Str(o, name), NumberStyles.Integer, Inv, out var v) ? v : def;
        public static bool Bool(JToken o, string name) => bool.TryParse(Str(o, name), out var b) && b;

        public static object Ok(object data, string message = null) => new { Success = true, Message = message, Data = data };
        public static object Fail(string message) => new { Success = false, Message = message, Data = (object)null };
        public static string Money(decimal v) => v.ToString("$0.00", Inv);
        public static string Quoted(string text) => JsonConvert.SerializeObject(text ?? "");
        object SelectList<T>(IEnumerable<T> items, Func<T, string> text, Func<T, string> value, string selected) =>
            items.Select(x => new { Selected = value(x) == selected, Text = text(x), Value = value(x) }).ToList();

        object Countries(int selected) => SelectList(S.Countries, c => c.Name, c => c.Id.ToString(), selected.ToString());

        object States(int countryId, int selected)
        {
            var states = S.Countries.FirstOrDefault(c => c.Id == countryId)?.States ?? new List<State>();
            var list = states.Select(s => (object)new { Selected = s.Id == selected, Text = s.Name, Value = s.Id.ToString() }).ToList();
            if (list.Count == 0) list.Add(new { Selected = true, Text = "Other (Non US)", Value = "0" });
            return list;
        }

        object AddressJson(Customer c, Address a, bool selected = false, bool lists = false)
        {
            a ??= new Address { CountryId = S.Countries.FirstOrDefault()?.Id ?? 0, Email = c.Email, FirstName = c.FirstName, LastName = c.LastName, PhoneNumber = c.Phone };
            var country = S.Countries.FirstOrDefault(x => x.Id == a.CountryId);
            return new
            {
                a.Id, a.FirstName, a.LastName, a.Email, a.Address1, a.Address2, a.City, a.ZipPostalCode, a.PhoneNumber,
                a.CountryId, CountryName = country?.Name, a.StateProvinceId, StateProvinceName = country?.States.FirstOrDefault(s => s.Id == a.StateProvinceId)?.Name,
                a.ServiceAreaId, IsSelected = selected,
                AvailableCountries = lists ? Countries(a.CountryId) : null,
                AvailableStates = lists ? States(a.CountryId, a.StateProvinceId) : null
            };
        }

        /// <summary>Reads an AddressModel (or the ShippingNewAddress.* form fields) into an address; returns an error text when required fields are missing.</summary>
        string ReadAddress(Func<string, string> get, Address a)
        {
            a.FirstName = get("FirstName") ?? a.FirstName;
            a.LastName = get("LastName") ?? a.LastName;
            a.Email = get("Email") ?? a.Email;
            a.Address1 = get("Address1") ?? a.Address1;
            a.Address2 = get("Address2") ?? a.Address2;
            a.City = get("City") ?? a.City;
            a.ZipPostalCode = get("ZipPostalCode") ?? a.ZipPostalCode;
            a.PhoneNumber = get("PhoneNumber") ?? a.PhoneNumber;
            if (int.TryParse(get("CountryId"), out var country)) a.CountryId = country;
            if (int.TryParse(get("StateProvinceId"), out var state)) a.StateProvinceId = state;
            a.ServiceAreaId = _st.AreaForZip(a.ZipPostalCode)?.Id ?? 0;
            var missing = new[] { ("first name", a.FirstName), ("last name", a.LastName), ("street address", a.Address1), ("city", a.City), ("zip code", a.ZipPostalCode), ("phone number", a.PhoneNumber) }
                .Where(x => string.IsNullOrWhiteSpace(x.Item2)).Select(x => x.Item1).ToList();
            return missing.Count > 0 ? "Please enter the " + string.Join(", ", missing) + "." : null;
        }

        object ContactPage(Req r, string path)
        {
            if (path.EndsWith("success", StringComparison.OrdinalIgnoreCase)) return "<html><body><p>Thank you, your message was sent.</p></body></html>";
            if (r.Ctx.Request.Method == "POST")
            {
                lock (_st.Lock) _st.ContactMessages.Add(JObject.FromObject(r.Form));
                return new Reply(200, $"<html><head><meta http-equiv=\"refresh\" content=\"0;url={r.BaseUrl}{path}-success\"></head><body></body></html>");
            }
            string v(string k) => WebUtility.HtmlEncode(r[k] ?? "");
            return $"<html><body><form method=\"post\"><input name=\"FullName\" value=\"{v("name")}\"/><input name=\"Email\" value=\"{v("email")}\"/><input name=\"Phone\" value=\"{v("phone")}\"/><textarea name=\"Enquiry\"></textarea><button type=\"submit\">Send</button></form></body></html>";
        }

        #endregion
    }
}
