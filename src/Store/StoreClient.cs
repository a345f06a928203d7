/*
 * Wraps the store server's HTTP API for the mobile app. Most public async methods build a request
 * against ApiUrl.BaseUrl, send it through one shared inner REST client, and return one of three
 * things: a model parsed with JsonHelper, the raw response text, or a success flag. A static
 * instance is made once through CreateInstance and reused. The Authorization header set by the
 * sign-in methods stays on that shared client, so it goes with every later call until SignOut
 * removes it. Most methods catch their own exceptions, report them through OnError with a fixed
 * label, and return null, false or a fallback value; the inner client's unauthorized and failed
 * events are re-raised as OnUnauthorized and OnFailed. Only GetProductListAsync uses the in-memory
 * cache of raw responses, which entries leave after 60 minutes and which sign-in, sign-out and
 * delivery changes empty.
 */
using ExpressMapper;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Utils;
using Plugin.Media.Abstractions;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace QUARENEX.Mobiles.Store
{
    /// <summary>
    /// One object holds the shared REST client, the product-list cache and the lazily made session
    /// id. Callers normally reach it through the static Instance after CreateInstance. The
    /// constructor is public, though, and any object built directly gets its own client, its own
    /// empty cache and no Authorization header.
    /// </summary>
    public class StoreClient : IDisposable
    {
        /// <summary>
        /// Made on first read and then kept for the object's lifetime: _sessionId starts as
        /// Guid.Empty, so the first get stores a new Guid and every later get returns that same
        /// value. Only UpdateNotificationDeviceInfo reads it, so all device-info updates sent
        /// through one client carry the same id.
        /// </summary>
        Guid SessionId
        {
            get
            {
                if (_sessionId == Guid.Empty)
                {
                    _sessionId = Guid.NewGuid();
                }
                return _sessionId;
            }
        }

        /// <summary>
        /// The single transport for almost every call. Its default headers, including the
        /// Authorization header added by the sign-in methods, apply to every request executed
        /// through it.
        /// </summary>
        QUARENEXRestClient _client = null;
        Guid _sessionId;
        /// <summary>
        /// Kept so RequestTokenFromIFieldsAsync can build a second client over the same transport.
        /// Null means the main client was built with its own default handler.
        /// </summary>
        HttpMessageHandler _handler = null;
        /// <summary>
        /// Set only by Dispose and read only by HasInstance and CreateInstance; none of the request
        /// methods look at it.
        /// </summary>
        bool _isDisposed = false;
        /// <summary>
        /// Maps a key built in GetProductListAsync to a CacheItem that holds the raw response text,
        /// the same key and the time it was stored. ClearCache prunes it, and CleanFullCache,
        /// GetDeliverySettingsAsync, SetDeliveryDateAsync, the sign-in methods and SignOut empty
        /// it.
        /// </summary>
        Dictionary<string, CacheItem> _storage = null;
        /// <summary>
        /// The process-wide client that Instance hands out. Only CreateInstance replaces it, and
        /// only when it is missing or already marked disposed.
        /// </summary>
        static StoreClient _instance = null;

        /// <summary>
        /// Every product-list cache key starts with this prefix, and the search, filter and
        /// passover parts are appended to it.
        /// </summary>
        private readonly string CACHE_PRODUCT_LIST_KEY = "ProductList";
        /// <summary>
        /// Age in minutes beyond which ClearCache drops an entry. The comparison is a strict
        /// greater-than, so an entry exactly 60 minutes old survives that check.
        /// </summary>
        private readonly int CACHE_MINUTE_LIMIT = 60;

        #region Events
        /// <summary>
        /// Handlers receive the caught exception and a fixed label string chosen by the failing
        /// method; the label is written by hand in each catch, not taken from the stack.
        /// </summary>
        public delegate void ExceptionHandler(Exception ex, string methodName);
        public event ExceptionHandler OnError;
        /// <summary>
        /// Raised only by TrackError, with the server's response text passed as sender and null
        /// event args.
        /// </summary>
        public event EventHandler OnTrackError;
        /// <summary>
        /// Re-raised from the inner client's event of the same name, with this object as sender.
        /// </summary>
        public event EventHandler OnUnauthorized;
        public event EventHandler OnFailed;
        #endregion

        #region Methods

        /// <summary>
        /// Returns whatever CreateInstance stored. That is null before the first CreateInstance
        /// call, and after Dispose it is still the old object, so check HasInstance when a usable
        /// client matters.
        /// </summary>
        public static StoreClient Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// True only when an instance exists and Dispose has not been called on it.
        /// </summary>
        public static bool HasInstance()
        {
            return _instance != null && !_instance._isDisposed;
        }

        /// <summary>
        /// Builds a new client only when none exists or the current one is disposed. Otherwise the
        /// handler argument is ignored and the existing client stays, with its handler, cache and
        /// Authorization header. Example: CreateInstance(h1) followed by CreateInstance(h2) leaves
        /// the client built on h1; after Dispose on it, a further CreateInstance(h2) builds a new
        /// client on h2 with an empty cache and no sign-in header.
        /// </summary>
        public static void CreateInstance(HttpMessageHandler handler = null)
        {
            if (_instance == null || _instance._isDisposed)
            {
                _instance = new StoreClient(handler);
            }
        }

        /// <summary>
        /// The handler decides which inner-client constructor is used and is kept in _handler. With
        /// a null handler, RequestTokenFromIFieldsAsync later falls back to a fresh
        /// HttpClientHandler.
        /// </summary>
        public StoreClient(HttpMessageHandler handler)
        {
            _handler = handler;

            if (_handler == null)
            {
                _client = new QUARENEXRestClient();
            }
            else
            {
                _client = new QUARENEXRestClient(_handler);
            }

            // Forwarding these two events lets subscribers attach once to StoreClient instead of
            // to the inner client, which callers cannot reach.
            _client.OnUnauthorized += _client_OnUnauthorized;
            _client.OnFailed += _client_OnFailed;

            _client.Timeout = new TimeSpan(0, 0, 120); // Устанавливаем таймаут для работы клиента 120 секунд   

            _isDisposed = false;

            // Each new client starts with an empty cache; nothing is carried over from a disposed
            // instance.
            _storage = new Dictionary<string, CacheItem>();
        }

        /// <summary>
        /// Subscribers see this StoreClient as sender, not the inner client, and always get null in
        /// place of the original EventArgs.
        /// </summary>
        private void _client_OnUnauthorized(object sender, EventArgs e)
        {
            OnUnauthorized?.Invoke(this, null);
        }

        /// <summary>
        /// Same forwarding as _client_OnUnauthorized: the sender becomes this object and the event
        /// args are dropped.
        /// </summary>
        private void _client_OnFailed(object sender, EventArgs e)
        {
            OnFailed?.Invoke(this, null);
        }

        /// <summary>
        /// Despite its name, removes only expired entries: those whose DateChanged is more than
        /// CACHE_MINUTE_LIMIT minutes before DateTime.Now. Example: an entry stored at 10:00 is
        /// kept when checked at 11:00 (exactly 60 minutes, not more) and removed at 11:01 (61
        /// minutes). Any exception is swallowed, so a failed prune leaves the cache as it was and
        /// the lookup proceeds.
        /// </summary>
        private void ClearCache()
        {
            try
            {
                // Recreates the dictionary if it is null, so the lookup that follows in
                // GetProductListAsync finds an empty cache.
                if (_storage == null)
                {
                    _storage = new Dictionary<string, CacheItem>();
                }
                else
                {
                    if (_storage.Count > 0)
                    {
                        // ToArray takes a snapshot first, because removing from a Dictionary while
                        // enumerating its Values throws. Each removal uses the item's own Key;
                        // this works because GetProductListAsync stores every item under the same
                        // string it puts in Key.
                        var toRemove = _storage.Values.Where(it => (DateTime.Now - it.DateChanged).TotalMinutes > CACHE_MINUTE_LIMIT).ToArray();

                        if (toRemove != null)
                        {
                            foreach (var item in toRemove)
                            {
                                _storage.Remove(item.Key);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Drops every entry regardless of age, unlike ClearCache, so the next GetProductListAsync
        /// call for any key goes to the server.
        /// </summary>
        public void CleanFullCache()
        {
            _storage.Clear();
        }

        /// <summary>
        /// The reply is read as a JsonOperationResult envelope and only its Data is returned.
        /// Success is not checked, so a reply with Success false still yields whatever Data it
        /// carries.
        /// </summary>
        public async Task<List<OrderInstruction>> GetOrderInstructionsJSON()
        {
            try
            {
                // Each call builds its own request, so named parameters are never shared between
                // calls; only the client's defaults, such as Authorization, carry over. The same
                // pattern repeats in the methods below.
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_GetOrderInstructionsJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                // IsError is decided by the inner client. On error nothing is parsed and the
                // method falls through to return null.
                if (!responce.IsError)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<List<OrderInstruction>>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the transport or from JsonHelper end here. Callers only see the
                // null result, while OnError subscribers get the exception and this label.
                OnError?.Invoke(ex, "StoreClient.GetOrderInstructionsJSON");
            }

            return null;
        }

        /// <summary>
        /// The body is read as a bare JSON array of tree items, not as an envelope. Only IsError is
        /// checked before parsing; Content itself is not tested for null here.
        /// </summary>
        public async Task<List<CategoryTreeItemModel>> GetCategoryTreeAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.AjaxFilter_CategoryTreeJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError)
                {
                    var res = JsonHelper.Deserialize<List<CategoryTreeItemModel>>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetCategoryTreeAsync");
            }

            return null;
        }

        /// <summary>
        /// Sends the same q and filterMode query string as GetProductListAsync and posts
        /// parametersJson as a form body, but uses no cache.
        /// </summary>
        public async Task<DTO.sCategories> GetCategoriesAsync(string parametersJson = null, string searchQuery = null)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                string resFilter = ApiUrl.AjaxFilter_CategoriesJSON;
                QueryParametersCollection queryParams = new QueryParametersCollection();
                // q is added only for a non-empty search, so an empty string and null both give a
                // query without q.
                if (!string.IsNullOrEmpty(searchQuery))
                {
                    queryParams.Add("q", searchQuery);
                }
                // filterMode is "000001" when the shared ProductCatalogViewModel.Instance reports
                // IsPassover and "000000" otherwise, read at call time. Example: with IsPassover
                // false and searchQuery "bread", the collection holds q=bread and
                // filterMode=000000 before it is turned into a string.
                queryParams.Add("filterMode", Models.ProductCatalogViewModel.Instance.IsPassover ? "000001" : "000000");
                string paramQuery = queryParams.ToString();

                // Replaces the initial value of resFilter: the resource becomes the path, a
                // question mark and the collection's string form.
                resFilter = string.Format("{0}?{1}", ApiUrl.AjaxFilter_CategoriesJSON, paramQuery);
                request.Resource = resFilter;
                request.Parameters.Clear();
                request.Method = "POST";

                // parametersJson defaults to null, and Encoding.UTF8.GetBytes throws on a null
                // string. A call without it therefore ends in the catch, raises OnError and
                // returns null.
                request.AddParameter("application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(parametersJson), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                // Both a non-error status and a non-null body are required before parsing;
                // anything else returns null without raising OnError.
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.sCategories>(responce.Content);
                    return res;

                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetCategoriesAsync");
            }

            return null;
        }

        /// <summary>
        /// Returns a product list, either from the in-memory cache or from the server. Every
        /// failure, including a failed cache lookup or a parse error, raises OnError and returns
        /// null.
        /// </summary>
        public async Task<DTO.sFilterResult> GetProductListAsync(DTO.sPagingModel pager, AjaxFilterParameters parameters = null, string searchQuery = null, bool isScan = false, bool isCatalogSearch = false, bool isKeepParams = false)
        {

            // Steps run in a fixed order. First the cache key is built from the search, the
            // parameters and the passover flag. Expired entries are then pruned and the key is
            // looked up. The server is asked only on a miss or when filter parameters are present,
            // and a successful reply is stored. Finally whatever cache item is at hand is parsed.
            // The pager argument is not used in building the request.
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                // Set only by the Any check below; when true, the server is asked even on a cache
                // hit.
                bool have_filters = false;
                // Example key for search "milk" with one filter parameter:
                // "ProductList_SQ:milk_FT:<type>_V1:<value>_V2:_C:", with "_SC" after the term
                // for a scan. With ShowPassover on,
                // "PO:True" or "PO:False" is appended with no separator. Two requests share a
                // cached result only if every one of these parts matches.
                string cache_key = CACHE_PRODUCT_LIST_KEY;
                // A null or empty searchQuery adds nothing to the key and leaves parameters as the
                // caller passed them.
                if (!string.IsNullOrEmpty(searchQuery))
                {
                    // Example: searchQuery "eggs" with isScan false gives "ProductList_SQ:eggs";
                    // with isScan true it gives "ProductList_SQ:eggs_SC".
                    cache_key = cache_key + "_SQ:" + searchQuery + (isScan ? "_SC" : "");
                    // For a scan, or for a search outside the catalog, the caller's parameters are
                    // replaced by a new AjaxFilterParameters unless isKeepParams is set. The key
                    // and the request body are then built from the new object. Example: isScan
                    // false with isCatalogSearch true keeps the caller's parameters; isScan true
                    // with isCatalogSearch true replaces them.
                    if (isScan || !isCatalogSearch)
                    {
                        if (!isKeepParams)
                        {
                            parameters = new AjaxFilterParameters();
                        }
                    }
                }

                // A null or empty parameters adds no _FT, _V1, _V2 or _C parts. Such a request
                // shares its key with every other unfiltered request for the same search.
                if (parameters != null)
                {
                    if (parameters.Count > 0)
                    {
                        //Проверяем есть ли параметры фильтрации
                        try
                        {
                            // Any parameter whose Type is Filter sets have_filters. If enumeration
                            // throws, the error is only logged together with the parameters' Json,
                            // and have_filters stays false.
                            have_filters = parameters.Any(it => it.Type == AjaxFilterParameterType.Filter);
                        }
                        catch (Exception)
                        {
                            Logger.Instance.Exception(new Exception("Paremeters exception. Json: " + parameters.Json));
                        }



                        // Each part joins one property across all parameters in their order, so
                        // the same parameters in a different order give a different key and a
                        // separate cache entry. Example: two parameters with FilterType values a
                        // and b give "_FT:a_b".
                        cache_key = cache_key + "_FT:" + string.Join("_", parameters.Select(it => it.FilterType));//FilterType
                        cache_key = cache_key + "_V1:" + string.Join("_", parameters.Select(it => it.Value1)); //Value1
                        // Value2 and categoryId leave an empty place for a parameter lacking them,
                        // so the positions in these parts line up with those in _FT and _V1.
                        cache_key = cache_key + "_V2:" + string.Join("_", parameters.Select(it => it.Value2));//Value2
                        cache_key = cache_key + "_C:" + string.Join("_", parameters.Select(it => it.categoryId));//categoryId
                    }
                }

                // Кэшируем данные по флагу пасхи
                if (WorkContext.Instance.ShowPassover)
                {
                    // With ShowPassover false no passover part is added, so the key does not
                    // change with IsPassover even though filterMode in the query still does.
                    // Example: ShowPassover true, IsPassover true and search "milk" give
                    // "ProductList_SQ:milkPO:True".
                    cache_key = cache_key + "PO:" + Models.ProductCatalogViewModel.Instance.IsPassover.ToString();
                }

                //Очищаем кеш
                ClearCache();

                // Pruning runs just before this lookup, so no entry older than CACHE_MINUTE_LIMIT
                // minutes is returned. The lookup is an exact string match on the whole key.
                CacheItem cache = _storage.ContainsKey(cache_key) ? _storage[cache_key] : null;


                // When filters force a refetch, the item found above stays in cache until a new
                // reply replaces it. If this fetch fails, that older cached response is still
                // parsed and returned below.
                if ((cache == null) || (have_filters == true))
                {
                    string resFilter = ApiUrl.AjaxFilter_JsonProductsList;
                    QueryParametersCollection queryParams = new QueryParametersCollection();
                    if (!string.IsNullOrEmpty(searchQuery))
                    {
                        queryParams.Add("q", searchQuery);
                    }
                    queryParams.Add("filterMode", Models.ProductCatalogViewModel.Instance.IsPassover ? "000001" : "000000");
                    // pageNumber is always "-1" and platform always "Android"; isScanned is "True"
                    // or "False" according to isScan.
                    queryParams.Add("pageNumber", "-1");
                    queryParams.Add("isScanned", isScan ? "True" : "False");
                    queryParams.Add("platform", "Android");
                    string paramQuery = queryParams.ToString();

                    // The query is rebuilt here, apart from the cache key, so the server request
                    // always carries filterMode even when the key has no passover part.
                    resFilter = string.Format("{0}?{1}", ApiUrl.AjaxFilter_JsonProductsList, paramQuery);
                    request.Resource = resFilter;
                    request.Parameters.Clear();
                    request.Method = "POST";

                    // parameters.Json becomes the form body. If parameters is null at this point,
                    // reading Json throws, and the catch raises OnError and returns null. A call
                    // with no search and no parameters works only while an unfiltered entry for
                    // the bare prefix is cached.
                    request.AddParameter("application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(parameters.Json), ParameterType.RequestBody);

                    var responce = await _client.ExecuteTaskAsync(request);

                    // Only a non-error reply with a body is stored. A failed fetch leaves the
                    // cache untouched, and cache keeps its earlier value, which is null on a miss,
                    // so the method returns null.
                    if (!responce.IsError && responce.Content != null)
                    {
                        // The raw text is cached rather than the parsed object, so every hit is
                        // deserialized again and callers never share one result object.
                        // DateChanged starts the 60-minute life checked by ClearCache.
                        cache = new CacheItem()
                        {
                            Key = cache_key,
                            Value = responce.Content,
                            DateChanged = DateTime.Now
                        };

                        try
                        {
                            // Overwriting an existing key, as happens when filters forced a
                            // refetch, also resets DateChanged and so restarts that entry's
                            // lifetime. Any exception while storing is ignored, and the fetched
                            // item is still parsed and returned below.
                            if (_storage.ContainsKey(cache_key))
                            {
                                _storage[cache_key] = cache;
                            }
                            else
                            {
                                _storage.Add(cache_key, cache);
                            }
                        }
                        catch (Exception)
                        {
                            //Игнорируем любую ошибку.
                        }
                    }
                }

                // Reached both after a fetch and on a cache hit. A cached item with an empty Value
                // is treated like a miss and yields null.
                if ((cache != null) && (!string.IsNullOrEmpty(cache.Value)))
                {
                    var obj = JsonHelper.Deserialize<DTO.sFilterResult>(cache.Value);

                    // productsJson carries the product list as a second JSON string embedded in
                    // the first. It is parsed into productsList only when hasChild is false, so
                    // for results with children productsList keeps whatever the first parse set.
                    if (obj != null && obj.hasChild == false && !string.IsNullOrEmpty(obj.productsJson))
                    {
                        obj.productsList = JsonHelper.Deserialize<List<DTO.sPM>>(obj.productsJson);
                    }

                    return obj;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetProductListAsync");
            }

            return null;
        }

        /// <summary>
        /// Unwraps the envelope's Data and maps it from the DTO to the app's view model with
        /// ExpressMapper. A missing Data gives null, not an empty view model.
        /// </summary>
        public async Task<ProductDetailsViewModel> GetProductDetailsAsync(string parametersJson)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.AjaxFilter_JsonProductDetails;
                request.Parameters.Clear();
                request.Method = "POST";

                // The parameters are posted as a form body; a null parametersJson makes GetBytes
                // throw, so this call has no working default.
                request.AddParameter("application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(parametersJson), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<DTO.ProductDetailsModel>>(responce.Content);
                    if (res != null && res.Data != null)
                    {
                        return Mapper.Map<DTO.ProductDetailsModel, ProductDetailsViewModel>(res.Data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other labels, this one includes the request parameters, so the body
                // appears in whatever OnError handlers record.
                OnError?.Invoke(ex, $"StoreClient.GetProductDetailsAsync Params : {parametersJson}");
            }

            return null;
        }

        /// <summary>
        /// With a non-empty searchQuery no body is attached and the query itself is not sent, so
        /// the POST reaches the endpoint with no parameters at all.
        /// </summary>
        public async Task<DTO.AFBrandsListModel> GetBrandsAsync(string parametersJson = null, string searchQuery = null)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.AjaxFilter_BrandsJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                // The body is added with "application/json" as the first argument, where
                // GetCategoriesAsync and GetProductListAsync use
                // "application/x-www-form-urlencoded". With no search query a null parametersJson
                // makes GetBytes throw into the catch.
                if (string.IsNullOrEmpty(searchQuery))
                    request.AddParameter("application/json", Encoding.UTF8.GetBytes(parametersJson), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.sBrands>(responce.Content);
                    // The list sits in the reply's Model property; res?.Model gives null when
                    // parsing yields null.
                    return res?.Model;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetBrandsAsync");
            }

            return null;
        }

        /// <summary>
        /// Same request shape as GetBrandsAsync, including the skipped body when a search query is
        /// given, but the reply text is returned unparsed for the caller to read.
        /// </summary>
        public async Task<string> GetPriceRangesAsync(string parametersJson = null, string searchQuery = null)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.AjaxFilter_PriceRangesJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                if (string.IsNullOrEmpty(searchQuery))
                    request.AddParameter("application/json", Encoding.UTF8.GetBytes(parametersJson), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetPriceRangesAsync");
            }

            return null;
        }

        /// <summary>
        /// Same body rules as GetBrandsAsync. Model is returned only when both the parsed reply and
        /// its Model exist, and null in every other case.
        /// </summary>
        public async Task<DTO.AFSpecificationAttributeListModel> GetSpecificationAttributesAsync(string parametersJson = null, string searchQuery = null)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.AjaxFilter_SpecificationAttributesJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                if (string.IsNullOrEmpty(searchQuery))
                    request.AddParameter("application/json", Encoding.UTF8.GetBytes(parametersJson), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.sSpAttr>(responce.Content);
                    if ((res != null) && (res.Model != null))
                    {
                        return res.Model;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetSpecificationAttributesAsync");
            }

            return null;
        }

        /// <summary>
        /// Posts parametersJson as a form body and returns the raw reply. The default null makes
        /// GetBytes throw, so callers must supply the parameters.
        /// </summary>
        public async Task<string> GetParamsListAsync(string parametersJson = null)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.AjaxFilter_ParamsListJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(parametersJson), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetParamsListAsync");
            }

            return null;
        }

        /// <summary>
        /// A GET with no parameters; returns the envelope's Data list, or null when the request or
        /// parse fails.
        /// </summary>
        public async Task<List<DTO.DeliMenu>> GetDeliMenuListAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliMenu_MenuListJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<List<DTO.DeliMenu>>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetDeliMenuListAsync");
            }

            return null;
        }

        /// <summary>
        /// menuId goes as a named parameter under "menuid" rather than in a body; the menu comes
        /// back in the envelope's Data.
        /// </summary>
        public async Task<DTO.DeliMenuViewModel> GetDeliMenuJSONAsync(int menuId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliMenu_GetDeliMenuJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("menuid", menuId);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<DTO.DeliMenuViewModel>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetDeliMenuJSONAsync");
            }

            return null;
        }

        /// <summary>
        /// Posts with no parameters and returns the envelope's Data.
        /// </summary>
        public async Task<DTO.CircularModel> GetCircularsAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Circular_Getcircularviewjson;
                request.Parameters.Clear();
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<DTO.CircularModel>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                // OnError gets the label "StoreClient.GetCircularAsync", which differs from this
                // method's name by one letter.
                OnError?.Invoke(ex, "StoreClient.GetCircularAsync");
            }

            return null;
        }

        /// <summary>
        /// A GET returning the envelope's Data list; Success is not consulted.
        /// </summary>
        public async Task<List<DTO.FAQModel>> GetFAQAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.FaqService_GetFaqModel;
                request.Parameters.Clear();
                request.Method = "GET";

                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<List<DTO.FAQModel>>>(response.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetFAQAsync");
            }

            return null;
        }

        /// <summary>
        /// Posts one location in a JSON body and parses the whole reply as the carousel model, not
        /// through an envelope.
        /// </summary>
        public async Task<DTO.CarouselSerializationModel> GetBestSellers(string bestSellerLocation)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.CarouselData_ByLocations;
                request.Parameters.Clear();
                request.Method = "POST";

                var locationTypeId = "2";
                var locations = new List<DTO.CarouselDTO>();
                locations.Add(new DTO.CarouselDTO { locationName = bestSellerLocation, data = null });

                // Example body for location "home" with IsPassover false, property names taken
                // from the anonymous type: locationType "2", a locations array holding one entry
                // with locationName "home" and data null, and filterMode "000000". The exact text
                // depends on JsonHelper's serializer settings.
                var model = new { locationType = locationTypeId, locations = locations, filterMode = (Models.ProductCatalogViewModel.Instance.IsPassover ? "000001" : "000000") };

                var data = JsonHelper.Serialize(model);

                request.AddParameter("application/json", Encoding.UTF8.GetBytes(data), ParameterType.RequestBody);

                var response = await _client.ExecuteTaskAsync(request);

                if (!response.IsError && response.Content != null)
                {
                    DTO.CarouselSerializationModel mod = JsonHelper.Deserialize<DTO.CarouselSerializationModel>(response.Content);
                    return mod;
                }
            }
            catch (Exception ex)
            {
                // Reported under the label "StoreClient.GetShoppingCartAsync", the same label
                // GetShoppingCartAsync uses.
                OnError?.Invoke(ex, "StoreClient.GetShoppingCartAsync");
            }

            return null;
        }

        /// <summary>
        /// Identical to GetBestSellers except that locationType is "1" and the location name comes
        /// from recipeLocation; both post to CarouselData_ByLocations.
        /// </summary>
        public async Task<DTO.CarouselSerializationModel> GetShoppableRecipes(string recipeLocation)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.CarouselData_ByLocations;
                request.Parameters.Clear();
                request.Method = "POST";

                var locationTypeId = "1";
                var locations = new List<DTO.CarouselDTO>();
                locations.Add(new DTO.CarouselDTO { locationName = recipeLocation, data = null });

                var model = new { locationType = locationTypeId, locations = locations, filterMode = (Models.ProductCatalogViewModel.Instance.IsPassover ? "000001" : "000000") };
                var data = JsonHelper.Serialize(model);

                request.AddParameter("application/json", Encoding.UTF8.GetBytes(data), ParameterType.RequestBody);

                var response = await _client.ExecuteTaskAsync(request);

                if (!response.IsError && response.Content != null)
                {
                    DTO.CarouselSerializationModel mod = JsonHelper.Deserialize<DTO.CarouselSerializationModel>(response.Content);
                    return mod;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetShoppableRecipes");
            }

            return null;
        }

        /// <summary>
        /// Posts orderId as a named parameter and returns the envelope's Data list as the server
        /// sends it.
        /// </summary>
        public async Task<List<DTO.MessageItemModel>> GetMessages(int orderId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.OrderMessages_GetOrderMessages;
                request.Parameters.Clear();
                request.Method = "POST";
                request.AddParameter("orderId", orderId);
                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    var result = JsonHelper.Deserialize<JsonOperationResult<List<DTO.MessageItemModel>>>(response.Content);
                    if (result != null)
                    {
                        return result.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetMessages");
            }

            return null;
        }

        /// <summary>
        /// A GET with no parameters returning the envelope's Data.
        /// </summary>
        public async Task<DTO.TipsModel> GetTips()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_GetTipModelJson;
                request.Parameters.Clear();
                request.Method = "GET";

                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    var result = JsonHelper.Deserialize<JsonOperationResult<DTO.TipsModel>>(response.Content);
                    if (result != null)
                    {
                        return result.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetTips");
            }

            return null;
        }

        /// <summary>
        /// Posts orderId and message as named parameters and returns the message model the server
        /// sends back in Data.
        /// </summary>
        public async Task<DTO.MessageItemModel> SendNewMessage(int orderId, string message)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.OrderMessages_SendMessageFromApp;
                request.Parameters.Clear();
                request.Method = "POST";
                request.AddParameter("orderId", orderId);
                request.AddParameter("message", message);
                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    var result = JsonHelper.Deserialize<JsonOperationResult<DTO.MessageItemModel>>(response.Content);
                    if (result != null)
                    {
                        return result.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SendNewMessage");
            }

            return null;
        }

        /// <summary>
        /// Posts with no parameters and returns the cart as raw JSON text for the caller to parse;
        /// parametersJson is not attached to the request.
        /// </summary>
        public async Task<string> GetShoppingCartAsync(string parametersJson = null)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ClientShoppingCart_LoadShoppingCartModel;
                request.Parameters.Clear();
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetShoppingCartAsync");
            }

            return null;
        }

        /// <summary>
        /// The four values go as named parameters, attr included as given, and the raw reply is
        /// returned for the caller to interpret.
        /// </summary>
        public async Task<string> AddStoreProductToCartAsync(int storeProductId, int qty, bool byCase, string attr)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ClientShoppingCart_AddStoreProductToCart;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("storeProductId", storeProductId);
                request.AddParameter("qty", qty);
                request.AddParameter("byCase", byCase);
                request.AddParameter("attr", attr);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.AddStoreProductToCartAsync");
            }

            return null;
        }

        /// <summary>
        /// Success depends only on IsError. The body is not read, so a non-error reply with no body
        /// still returns true.
        /// </summary>
        public async Task<bool> DeleteCartItemInCartAsync(int shoppingCartId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ClientShoppingCart_DeleteCartItem;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("shoppingCartId", shoppingCartId);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.DeleteCartItemInCartAsync");
            }

            return false;
        }

        /// <summary>
        /// Posts with no parameters and returns the raw reply.
        /// </summary>
        public async Task<string> DeleteAllCartItemsInCartAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ClientShoppingCart_DeleteAllCartItems;
                request.Parameters.Clear();
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.DeleteAllCartItemsInCartAsync");
            }

            return null;
        }

        /// <summary>
        /// shoppingCartId identifies the cart line and qty the new quantity; the raw reply is
        /// returned.
        /// </summary>
        public async Task<string> UpdateQtyInCartAsync(int shoppingCartId, int qty)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ClientShoppingCart_UpdateQtyInCart;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("shoppingCartId", shoppingCartId);
                request.AddParameter("qty", qty);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.UpdateQtyInCartAsync");
            }

            return null;
        }

        /// <summary>
        /// Like UpdateQtyInCartAsync, but the note string is sent in place of a quantity.
        /// </summary>
        public async Task<string> UpdateNoteInCartAsync(int shoppingCartId, string note)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ClientShoppingCart_UpdateNoteInCart;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("shoppingCartId", shoppingCartId);
                request.AddParameter("note", note);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.UpdateNoteInCartAsync");
            }

            return null;
        }

        /// <summary>
        /// The code goes under the name "discountcouponcode". The raw reply is returned, so callers
        /// read any acceptance or rejection message from it.
        /// </summary>
        public async Task<string> ApplyDiscountCoupon(string couponCode)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ShoppingCart_ApplyDiscountCouponJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("discountcouponcode", couponCode);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.ApplyDiscountCoupon");
            }

            return null;
        }

        /// <summary>
        /// Posts with no parameters; the coupon to remove is not named, so the server decides which
        /// one applies.
        /// </summary>
        public async Task<string> RemoveDiscountCoupon()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ShoppingCart_RemoveDiscountCouponJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.RemoveDiscountCoupon");
            }

            return null;
        }

        /// <summary>
        /// The body is parsed as a bare array of strings, not as an envelope.
        /// </summary>
        public async Task<List<String>> GetCartWarnings()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_GetCartWarningsJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    // A body that does not parse as a string array throws into the catch and gives
                    // null, the same result as a failed request.
                    return JsonHelper.Deserialize<List<String>>(responce.Content);
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetCartWarnings");
            }

            return null;
        }

        /// <summary>
        /// customerDeliveryType goes as a named parameter and the whole reply is parsed as the
        /// address model.
        /// </summary>
        public async Task<DTO.CheckoutShippingAddressModel> GetSelectShippingAddressAsync(int customerDeliveryType)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryTimeSlots_SelectShippingAddressJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("customerDeliveryType", customerDeliveryType);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var mod = JsonHelper.Deserialize<DTO.CheckoutShippingAddressModel>(responce.Content);
                    return mod;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetSelectShippingAddressAsync");
            }

            return null;
        }

        /// <summary>
        /// Posts with no parameters and parses the reply directly, without an envelope.
        /// </summary>
        public async Task<CurrentDeliveryInfo> GetCurrentDeliveryInfo()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryTimeSlots_CurrentDeliveryInfoJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var mod = JsonHelper.Deserialize<CurrentDeliveryInfo>(responce.Content);
                    return mod;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetCurrentDeliveryInfo");
            }

            return null;
        }

        /// <summary>
        /// Returns true whenever the request completes without IsError; the body is ignored.
        /// OnError gets the label "StoreClient.GetDeliverySettingsAsync".
        /// </summary>
        public async Task<bool> ResetDeliverySettingsAsync(int addressId, int serviceAreaId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryTimeSlots_ResetDeliverySettings;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("addressId", addressId);
                request.AddParameter("serviceAreaId", serviceAreaId);

                var responce = await _client.ExecuteTaskAsync(request);

                return !responce.IsError;
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetDeliverySettingsAsync");
            }

            return false;
        }

        /// <summary>
        /// isGetAllWeeksTimeSlots defaults to true and, like the three ids, is sent as a named
        /// parameter.
        /// </summary>
        public async Task<DTO.DeliverySettingsModel> GetDeliverySettingsAsync(int addressId, int serviceAreaId, int customerDeliveryType, bool isGetAllWeeksTimeSlots = true)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryTimeSlots_SelectDeliveryTimeSlotJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("addressId", addressId);
                request.AddParameter("serviceAreaId", serviceAreaId);
                request.AddParameter("isGetAllWeeksTimeSlots", isGetAllWeeksTimeSlots);
                request.AddParameter("customerDeliveryType", customerDeliveryType);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    // A successful reply empties the whole product-list cache before parsing, so
                    // lists fetched under earlier delivery settings are fetched again. The wipe
                    // happens even if the parse that follows fails.
                    _storage.Clear();
                    var mod = JsonHelper.Deserialize<DTO.DeliverySettingsModel>(responce.Content);
                    return mod;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetDeliverySettingsAsync");
            }

            return null;
        }

        /// <summary>
        /// All seven values go as named parameters, and the raw reply is returned.
        /// </summary>
        public async Task<string> SetDeliveryDateAsync(int weekNumber, int dayOfWeek, int timeSlotId, int addressId, int serviceAreaId, int customerDeliveryType, bool isShipping)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryTimeSlots_SetDeliveryDate;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("weekNumber", weekNumber);
                request.AddParameter("dayOfWeek", dayOfWeek);
                request.AddParameter("timeSlotId", timeSlotId);
                request.AddParameter("addressId", addressId);
                request.AddParameter("serviceAreaId", serviceAreaId);
                request.AddParameter("customerDeliveryType", customerDeliveryType);
                request.AddParameter("isShipping", isShipping);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    // Same cache wipe as GetDeliverySettingsAsync, done before the raw reply is
                    // returned.
                    _storage.Clear();
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SetDeliveryDateAsync");
            }

            return null;
        }

        /// <summary>
        /// A GET that parses the reply straight into the shipping address model, the same type
        /// GetSelectShippingAddressAsync returns.
        /// </summary>
        public async Task<DTO.CheckoutShippingAddressModel> GetShippingFormAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_OpcShippingFormJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var mod = JsonHelper.Deserialize<DTO.CheckoutShippingAddressModel>(responce.Content);
                    return mod;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetShippingFormAsync");
            }

            return null;
        }

        /// <summary>
        /// A GET returning the billing form as raw text.
        /// </summary>
        public async Task<string> GetBillingFormAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_OpcBillingFormJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetBillingFormAsync");
            }

            return null;
        }

        /// <summary>
        /// The DTO is serialized with JsonHelper and sent as a JSON body, and the raw reply goes
        /// back to the caller.
        /// </summary>
        public async Task<string> SaveShippingAsync(DTO.SaveShippingInfoModel dto)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_OpcSaveShippingJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                var data = JsonHelper.Serialize(dto);
                request.AddParameter("application/json", Encoding.UTF8.GetBytes(data), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SaveShippingAsync");
            }

            return null;
        }

        /// <summary>
        /// The choice goes under the name "shippingoption", and the raw reply is returned.
        /// </summary>
        public async Task<string> SaveShippingMethodAsync(string shippingOption)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_OpcSaveShippingMethodJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("shippingoption", shippingOption);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SaveShippingMethodAsync");
            }

            return null;
        }

        /// <summary>
        /// The choice goes under the name "paymentmethod", and the raw reply is returned.
        /// </summary>
        public async Task<string> SavePaymentMethodAsync(string paymentMethod)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_OpcSavePaymentMethodJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("paymentmethod", paymentMethod);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SavePaymentMethodAsync");
            }

            return null;
        }

        /// <summary>
        /// Same pattern as SaveShippingAsync: the DTO is serialized with JsonHelper, posted as a
        /// JSON body, and the raw reply returned.
        /// </summary>
        public async Task<string> SavePaymentInfoAsync(DTO.CheckoutPaymentModel dto)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_OpcSavePaymentInfoJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                var data = JsonHelper.Serialize(dto);
                request.AddParameter("application/json", Encoding.UTF8.GetBytes(data), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SavePaymentInfoAsync");
            }

            return null;
        }

        /// <summary>
        /// Every value goes as a named parameter. specialInstructions is sent under
        /// "specialInstruction", without the final s; the other names match the argument names, and
        /// both tips are whole numbers. The raw reply is returned.
        /// </summary>
        public async Task<string> ConfirmOrderAsync(string specialInstructions, string cashierInstructions, string deliveryInstructions, string orderName, string OutOfStockProductOption, string OutOfStockProductOptionsId, string serializedPayment, string platform, string orderInstructions, int personalShopperTip, int drivertip)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_OpcConfirmOrderJSONWithTips;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("specialInstruction", specialInstructions);
                request.AddParameter("cashierInstructions", cashierInstructions);
                request.AddParameter("deliveryInstructions", deliveryInstructions);
                request.AddParameter("orderName", orderName);
                request.AddParameter("OutOfStockProductOption", OutOfStockProductOption);
                request.AddParameter("OutOfStockProductOptionsId", OutOfStockProductOptionsId);
                request.AddParameter("serializedPayment", serializedPayment);
                request.AddParameter("platform", platform);
                request.AddParameter("orderInstructions", orderInstructions);
                request.AddParameter("personalShopperTip", personalShopperTip);
                request.AddParameter("drivertip", drivertip);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.ConfirmOrderAsync");
            }

            return null;
        }

        /// <summary>
        /// A GET that parses the reply directly into the notice model, without an envelope.
        /// </summary>
        public async Task<Models.OrderPlacedNoticeModel> GetOrderPlacedNoticeAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_GetOrderPlacedNotice;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return JsonHelper.Deserialize<Models.OrderPlacedNoticeModel>(responce.Content);

                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetOrderPlacedNoticeAsync");
            }

            return null;
        }

        /// <summary>
        /// A GET on Customer_InfoJSON; SaveCustomerInformationAsync posts to the same resource.
        /// </summary>
        public async Task<DTO.CustomerInfoModel> GetCustomerInformationAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_InfoJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var mod = JsonHelper.Deserialize<DTO.CustomerInfoModel>(responce.Content);
                    return mod;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetCustomerInformationAsync");
            }

            return null;
        }

        /// <summary>
        /// Posts the JSON in info to the resource GetCustomerInformationAsync reads and returns the
        /// parsed envelope whole, so callers check its Success themselves.
        /// </summary>
        public async Task<JsonOperationResult<String>> SaveCustomerInformationAsync(string info)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_InfoJSON;
                request.Parameters.Clear();
                request.Method = "POST";
                request.AddParameter("application/json", Encoding.UTF8.GetBytes(info), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SaveCustomerInformationAsync");
            }

            return null;
        }

        /// <summary>
        /// Returns the envelope whole so the caller can read Success and Message. Nothing local,
        /// such as the Authorization header or the cache, is cleared here.
        /// </summary>
        public async Task<JsonOperationResult<String>> DeleteAccountAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_DeleteCurrentCustomer;
                request.Parameters.Clear();
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.DeleteAccountAsync");
            }

            return null;
        }

        /// <summary>
        /// countryId is placed into the query string as given, and the bool is formatted by
        /// string.Format as "True" or "False". Example: countryId "1" with the default gives the
        /// resource followed by "?countryid=1&amp;addEmptyStateIfRequired=True".
        /// </summary>
        public async Task<List<DTO.StateModel>> GetStatesByCountry(string countryId, bool addEmptyStateIfRequired = true)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = string.Format("{0}?countryid={1}&addEmptyStateIfRequired={2}", ApiUrl.Country_GetStatesByCountryId, countryId, addEmptyStateIfRequired);
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<List<DTO.StateModel>>(responce.Content);
                    return res;

                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetStatesByCountry");
            }

            return null;
        }

        /// <summary>
        /// Posts with no parameters and parses the reply as the address list model.
        /// </summary>
        public async Task<DTO.CustomerAddressListModel> GetAddressesAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_AddressesJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.CustomerAddressListModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetAddressesAsync");
            }

            return null;
        }

        /// <summary>
        /// A GET for an empty address form model; AddAddressAsync then posts the filled-in address.
        /// </summary>
        public async Task<DTO.CustomerAddressEditModel> GetAddAddressAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_AddressGetNewJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.CustomerAddressEditModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetAddAddressAsync");
            }
            return null;
        }

        /// <summary>
        /// Returns the envelope's Success. Any failure or unparseable reply gives false, the same
        /// as a rejected address.
        /// </summary>
        public async Task<Boolean> ValidateAddressAsync(string newAddress)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_ValidateDeliveryAddress;
                request.Parameters.Clear();
                request.Method = "POST";
                // The address goes as a form-urlencoded body, while AddAddressAsync and
                // SaveEditAddressAsync send theirs as JSON.
                request.AddParameter("application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(newAddress), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<Object>>(responce.Content);
                    if (res != null)
                    {
                        return res.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.ValidateAddressAsync");
            }

            return false;
        }

        /// <summary>
        /// Posts newAddress as a JSON body and returns the edit model the server replies with, so
        /// callers can show any validation it carries.
        /// </summary>
        public async Task<DTO.CustomerAddressEditModel> AddAddressAsync(string newAddress)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_AddressAddJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("application/json", Encoding.UTF8.GetBytes(newAddress), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.CustomerAddressEditModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.AddAddressAsync");
            }

            return null;
        }

        /// <summary>
        /// addressId goes as a named parameter here, while SaveEditAddressAsync puts it in the
        /// query string.
        /// </summary>
        public async Task<DTO.CustomerAddressEditModel> GetEditAddressAsync(int addressId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_AddressGetJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("addressId", addressId);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.CustomerAddressEditModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetEditAddressAsync");
            }

            return null;
        }

        public async Task<DTO.CustomerAddressEditModel> SaveEditAddressAsync(int addressId, string address)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                // Example: addressId 7 gives the resource followed by "?addressId=7"; the edited
                // address goes as the JSON body.
                request.Resource = string.Format("{0}?addressId={1}", ApiUrl.Customer_AddressEditJSON, addressId);
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("application/json", Encoding.UTF8.GetBytes(address), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.CustomerAddressEditModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SaveEditAddressAsync");
            }

            return null;
        }

        /// <summary>
        /// addressId goes as a named parameter and the raw reply is returned.
        /// </summary>
        public async Task<string> DeleteAddressAsync(int addressId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_AddressDeleteJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("addressId", addressId);

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.DeleteAddressAsync");
            }

            return null;
        }

        /// <summary>
        /// Posts with no parameters and parses the card list model.
        /// </summary>
        public async Task<DTO.CustomerCardListModel> GetCardsAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_CardsJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.CustomerCardListModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetCardsAsync");
            }

            return null;
        }

        /// <summary>
        /// A GET for a payment form model on the resource AddCardAsync posts to.
        /// </summary>
        public async Task<DTO.PaymentInfoModel> GetAddCardAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_CardAddJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.PaymentInfoModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetAddCardAsync");
            }

            return null;
        }

        /// <summary>
        /// Uses a separate base URL and a client of its own on the same transport, so the
        /// Authorization default header set by sign-in is not sent to the payment host.
        /// </summary>
        public async Task<DTO.IFieldsTokenResponseModel> RequestTokenFromIFieldsAsync(string requestPayload)
        {
            // The request targets ApiUrl.iFieldsBaseUrl rather than the store's base URL, and the
            // payload is posted as JSON.
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.iFieldsBaseUrl);

                request.Resource = ApiUrl.iFields_GET_TOKEN;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("application/json", Encoding.UTF8.GetBytes(requestPayload), ParameterType.RequestBody);

                // A new client is built on every call, so its events are not forwarded to
                // OnUnauthorized or OnFailed, and the Timeout set on _client is not applied to it.
                // Without a stored handler a fresh HttpClientHandler is used.
                var responce = await new QUARENEXRestClient(_handler ?? new HttpClientHandler()).ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.IFieldsTokenResponseModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                // Reported under the label "StoreClient.AddCardAsync", which AddCardAsync also
                // uses.
                OnError?.Invoke(ex, "StoreClient.AddCardAsync");
            }

            return null;
        }

        /// <summary>
        /// Posts the card details as JSON to the resource GetAddCardAsync reads with GET, and
        /// returns the raw reply.
        /// </summary>
        public async Task<string> AddCardAsync(string paymentInfo)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_CardAddJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("application/json", Encoding.UTF8.GetBytes(paymentInfo), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.AddCardAsync");
            }

            return null;
        }

        /// <summary>
        /// The card id goes under "ccId", and the reply is parsed as the same payment model
        /// GetAddCardAsync returns.
        /// </summary>
        public async Task<DTO.PaymentInfoModel> GetEditCardAsync(int ccId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_CardsGetJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("ccId", ccId);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.PaymentInfoModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetEditCardAsync");
            }

            return null;
        }

        /// <summary>
        /// Posts the edited card as JSON and returns the raw reply.
        /// </summary>
        public async Task<string> SaveEditCardAsync(string paymentInfo)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_CardsEditJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("application/json", Encoding.UTF8.GetBytes(paymentInfo), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SaveEditCardAsync");
            }
            return null;
        }

        /// <summary>
        /// The card id goes under "ccId", and the raw reply is returned.
        /// </summary>
        public async Task<string> DeleteCardAsync(int ccId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_CardsDeleteJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("ccId", ccId);

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.DeleteCardAsync");
            }

            return null;
        }

        /// <summary>
        /// Posts with no parameters and parses the order list model.
        /// </summary>
        public async Task<DTO.CustomerOrderListModel> GetOrdersAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_OrdersJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.CustomerOrderListModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetOrdersAsync");
            }

            return null;
        }

        /// <summary>
        /// The order id goes under "orderId", and the reply is parsed directly as the details
        /// model.
        /// </summary>
        public async Task<DTO.OrderDetailsModel> GetOrderDetailAsync(int orderId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Order_DetailsJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("orderId", orderId);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.OrderDetailsModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetOrderDetailAsync");
            }

            return null;
        }

        public async Task<DTO.ReceiptModel> GetReceipt(int orderId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Order_ViewReceiptJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                // The order id goes under "orderid" in lower case, while GetOrderDetailAsync uses
                // "orderId".
                request.AddParameter("orderid", orderId);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<DTO.ReceiptModel>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetReceipt");
            }

            return null;
        }

        /// <summary>
        /// Both values go as named parameters, and the raw reply is returned.
        /// </summary>
        public async Task<string> SetOrderNameAsync(int orderId, string orderName)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Order_SetOrderName;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("orderId", orderId);
                request.AddParameter("orderName", orderName);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SetOrderNameAsync");
            }

            return null;
        }

        /// <summary>
        /// The old and new passwords go as named parameters, and the reply is parsed straight into
        /// ResultModel, without an envelope.
        /// </summary>
        public async Task<DTO.ResultModel> ChangePasswordAsync(string oldPassword, string newPassword)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_ChangePasswordJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("oldPassword", oldPassword);
                request.AddParameter("newPassword", newPassword);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var result = JsonHelper.Deserialize<DTO.ResultModel>(responce.Content);
                    return result;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.ChangePasswordAsync");
            }

            return null;
        }

        public async Task<DTO.CatalogModel> GetRecipesAsync(bool disableEdit = true, long CategoryId = -1, long RecipeId = -1, long ChefId = -1, string SearchString = null)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.RecipesService_Recipes_GetByNavigationContext;
                request.Parameters.Clear();
                request.Method = "POST";

                // CategoryId, RecipeId and ChefId use -1 to mean "not sent", so only other values
                // are added. SearchString is skipped only when null, so an empty string is still
                // sent. Example: GetRecipesAsync(CategoryId: 5) posts just CategoryId=5.
                if (CategoryId != -1)
                {
                    request.AddParameter("CategoryId", CategoryId);
                }
                if (RecipeId != -1)
                {
                    request.AddParameter("RecipeId", RecipeId);
                }

                if (ChefId != -1)
                {
                    request.AddParameter("ChefId", ChefId);
                }

                if (SearchString != null)
                {
                    request.AddParameter("SearchString", SearchString);
                }

                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    var result = JsonHelper.Deserialize<JsonOperationResult<DTO.CatalogModel>>(response.Content);
                    if (result != null)
                    {
                        return result.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetRecipesAsync");
            }

            return null;
        }

        /// <summary>
        /// The envelope's Data is a chef model, and only its Chef details are returned; a null Data
        /// gives null.
        /// </summary>
        public async Task<DTO.RecipeAuthorDetailsModel> GetChefDetailAsync(long chefId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.RecipesService_Recipes_GetChefDetails;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("chefId", chefId);

                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    var result = JsonHelper.Deserialize<JsonOperationResult<DTO.ChefModel>>(response.Content);
                    if (result != null && result.Data is not null)
                    {
                        return result.Data.Chef;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetChefDetailAsync");
            }

            return null;
        }

        /// <summary>
        /// A GET on Customer_RegisterJSON fetches the form model; RegisterAsync posts to the same
        /// resource.
        /// </summary>
        public async Task<DTO.RegisterModel> GetRegisterAsync()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_RegisterJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.RegisterModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetRegisterAsync");
            }

            return null;
        }

        public async Task<DTO.RegisterResultModel> RegisterAsync(string registerInfo)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_RegisterJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("application/json", Encoding.UTF8.GetBytes(registerInfo), ParameterType.RequestBody);


                var response = await _client.ExecuteTaskAsync(request);

                if (!response.IsError && response.Content != null)
                {
                    DTO.RegisterResultModel res = null;
                    // A reply that is empty once quotes, spaces and apostrophes are trimmed from
                    // both ends gets a new default RegisterResultModel instead of a parse.
                    // Example: a body made of two double quotes trims to an empty string and
                    // yields the default model, while a JSON object is parsed normally.
                    if (string.IsNullOrEmpty(response.Content.Trim(new char[] { '"', ' ', '\'' })))
                    {
                        res = new DTO.RegisterResultModel();
                    }
                    else
                    {
                        res = JsonHelper.Deserialize<DTO.RegisterResultModel>(response.Content);
                    }

                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.RegisterAsync");
            }

            return null;
        }

        /// <summary>
        /// The zip code goes as a named parameter, and the raw reply is returned.
        /// </summary>
        public async Task<string> ValidateZipCodeAsync(string zipCode)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryTimeSlots_ValidateZipCode;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("zipCode", zipCode);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.ValidateZipCodeAsync");
            }

            return null;
        }

        public async Task<JsonOperationResult<string>> ValidateStoreZipCodeAsync(string zipCode)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Catalog_IsAvailableZipCode;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("zipCode", zipCode);
                // The store id comes from WorkContext.Instance at call time, so the check applies
                // to the currently selected store. OnError gets ValidateZipCodeAsync's label.
                request.AddParameter("storeId", WorkContext.Instance.StoreId);

                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<string>>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.ValidateZipCodeAsync");
            }

            return null;
        }

        /// <summary>
        /// Returns the envelope's Message for both outcomes, and null when the request fails or the
        /// reply does not parse.
        /// </summary>
        public async Task<string> PasswordRecoveryAsync(string email)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_PasswordRecoveryAjaxSend;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("Email", email);

                var response = await _client.ExecuteTaskAsync(request);

                if (!response.IsError && response.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<Object>>(response.Content);

                    if (res != null)
                    {

                        return res.Message;
                    }

                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.PasswordRecoveryAsync");

            }

            return null;
        }

        /// <summary>
        /// Sends a password grant as named parameters to the token resource. Before the token is
        /// used, the reply must be non-error, must parse, and must carry a non-empty access_token.
        /// </summary>
        public async Task<LoginResultModel> SignIn(string login, string password)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);
                request.Resource = ApiUrl.TokenUrl;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("grant_type", "password");
                request.AddParameter("username", login);
                request.AddParameter("password", password);

                var response = await _client.ExecuteTaskAsync(request);

                if (!response.IsError && response.Content != null)
                {
                    var res = JsonHelper.Deserialize<LoginResultModel>(response.Content);
                    if (res != null)
                    {
                        if (!string.IsNullOrEmpty(res.access_token))
                        {
                            // The default named Authorization is removed before the Bearer header
                            // is added. The new token then goes on every later request made
                            // through _client.
                            _client.RemoveDefaultParameter("Authorization");
                            _client.AddDefaultHeader("Authorization", $"Bearer {res.access_token}");
                        }
                    }

                    // The cache is cleared on any successful reply, even one without a token, so
                    // product lists fetched in an earlier session are not reused.
                    _storage.Clear();
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SignIn");
            }

            return null;
        }

        public async Task<LoginResultModel> SignInWithFacebook(string accessToken)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.TokenUrl;
                request.Parameters.Clear();
                request.Method = "POST";

                // Same token resource as SignIn, but with grant_type "facebook" and the external
                // token under "token".
                request.AddParameter("grant_type", "facebook");
                request.AddParameter("token", accessToken);

                var response = await _client.ExecuteTaskAsync(request);

                if (!response.IsError && response.Content != null)
                {
                    var res = JsonHelper.Deserialize<LoginResultModel>(response.Content);

                    // res is used without a null check, so a reply that parses to null throws
                    // here, and the catch reports it and returns null.
                    if (!string.IsNullOrEmpty(res.access_token))
                    {
                        _client.RemoveDefaultParameter("Authorization");
                        _client.AddDefaultHeader("Authorization", $"Bearer {res.access_token}");
                    }

                    _storage.Clear();
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SignInWithFacebook");
            }
            return null;
        }

        public async Task<LoginResultModel> SignInWithApple(string userid, string email)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.TokenUrl;
                request.Parameters.Clear();
                request.Method = "POST";

                // Same token flow as SignInWithFacebook, with grant_type "apple" and the user id
                // under "userid".
                request.AddParameter("grant_type", "apple");
                request.AddParameter("userid", userid);

                if (!string.IsNullOrEmpty(email)) //sends only email on first Authorization Code. Subsequent Auth codes don't have email field
                {
                    request.AddParameter("email", email);
                }

                var response = await _client.ExecuteTaskAsync(request);

                if (!response.IsError && response.Content != null)
                {
                    var res = JsonHelper.Deserialize<LoginResultModel>(response.Content);

                    if (!string.IsNullOrEmpty(res.access_token))
                    {
                        _client.RemoveDefaultParameter("Authorization");
                        _client.AddDefaultHeader("Authorization", $"Bearer {res.access_token}");
                    }

                    _storage.Clear();
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SignInWithApple");
            }
            return null;
        }

        public void SignOut()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);
                request.Resource = ApiUrl.TokenUrl;
                request.Parameters.Clear();
                request.Method = "POST";

                // Sign-out is local: no request is executed. Removing the Authorization default
                // means later calls go out without the Bearer header, and clearing the cache makes
                // the next product lists come from the server.
                _client.RemoveDefaultParameter("Authorization");
                _storage.Clear();
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SignOut");
            }
        }

        /// <summary>
        /// Requires Success and a non-null Data. The DTO is then mapped to the app's
        /// WorkContextModel with ExpressMapper, and the result is returned, not stored in
        /// WorkContext.Instance.
        /// </summary>
        public async Task<Models.WorkContextModel> GetWorkContext()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.MobileApplication_GetWorkContext;
                request.Parameters.Clear();
                request.Method = "POST";

                var response = await _client.ExecuteTaskAsync(request);

                if (!response.IsError && response.Content != null)
                {
                    var resData = JsonHelper.Deserialize<JsonOperationResult<DTO.WorkContextModel>>(response.Content);
                    if (resData != null && resData.Success && resData.Data != null)
                    {
                        Models.WorkContextModel res = Mapper.Map<DTO.WorkContextModel, Models.WorkContextModel>(resData.Data);
                        return res;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetWorkContext");
            }

            return null;
        }

        public async Task<string> GetAboutUs()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Common_AboutUsJSON;
                request.Parameters.Clear();
                request.Method = "POST";
                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    // The reply is a JSON string literal. Its first and last characters, the
                    // quotes, are cut off, and Regex.Unescape turns escapes such as \n back into
                    // characters. Example: a quoted body Hi\nthere becomes Hi, a line break, then
                    // there. A body shorter than two characters makes Substring throw into the
                    // catch.
                    string info = response.Content.Substring(1, response.Content.Length - 2);

                    return System.Text.RegularExpressions.Regex.Unescape(info);
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetAboutUs");
            }

            return null;
        }

        public async Task<string> GetKashrus()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Common_KashrusJSON;
                request.Parameters.Clear();
                request.Method = "POST";
                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {

                    // Same quote stripping and unescaping as GetAboutUs, with the same need for a
                    // body of at least two characters.
                    string info = response.Content.Substring(1, response.Content.Length - 2);

                    return System.Text.RegularExpressions.Regex.Unescape(info);
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetKashrus");
            }

            return null;
        }

        public async Task<string> GetDeliveryInformation()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Topic_DeliveryJSON;
                request.Parameters.Clear();
                request.Method = "POST";
                var response = await _client.ExecuteTaskAsync(request);
                // The Length > 1 check keeps Substring from throwing: a one-character body returns
                // null without raising OnError, and a two-character body such as an empty quoted
                // string gives an empty string.
                if (!response.IsError && response.Content != null && response.Content.Length > 1)
                {
                    string info = response.Content.Substring(1, response.Content.Length - 2);
                    return System.Text.RegularExpressions.Regex.Unescape(info);
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetDeliveryInformation");
            }

            return null;
        }

        public async Task<string> GetTermsAndConditions()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Subscription_Terms;
                request.Parameters.Clear();
                request.Method = "POST";
                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    // Unlike the other text calls, the whole body is unescaped with nothing
                    // removed, so quotes around a quoted reply stay in the result. OnError gets
                    // GetAboutUs's label.
                    string info = response.Content;

                    return System.Text.RegularExpressions.Regex.Unescape(info);
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetAboutUs");
            }

            return null;
        }

        /// <summary>
        /// A GET on the resource SendContactMessage posts to; the raw reply is returned.
        /// </summary>
        public async Task<string> GetContactUs()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Common_ContactUsSendJSON;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {

                    return responce.Content;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetContactUs");
            }

            return null;
        }

        public async Task<Boolean> SendContactMessage(string contactInfo)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Common_ContactUsSendJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("application/json", Encoding.UTF8.GetBytes(contactInfo), ParameterType.RequestBody);

                var responce = await _client.ExecuteTaskAsync(request);
                // true means only that the inner client saw no error; the body is not read.
                if (!responce.IsError)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SendContactMessage");
            }

            return false;
        }

        public async Task<Boolean> Reorder(int orderId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Order_ReOrderJSON;
                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("orderId", orderId);

                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                    // white space. Any other body, including a JSON-quoted value, throws into the
                    // catch, and the method returns false, the same as a refused reorder.
                    var res = bool.Parse(response.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.Reorder");
            }

            return false;
        }

        /// <summary>
        /// Returns the envelope whole; OnError gets Reorder's label.
        /// </summary>
        public async Task<JsonOperationResult<String>> CancelOrder(int orderId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_CancelOrder;
                request.Parameters.Clear();
                request.Method = "POST";
                request.AddParameter("orderId", orderId);
                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(response.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.Reorder");
            }
            return null;
        }

        /// <summary>
        /// Never returns null. A parsed result is marked Success true, and every failure path,
        /// exceptions included, returns a new empty BannersModelDTO whose Success keeps the type's
        /// default.
        /// </summary>
        public async Task<DTO.BannersModelDTO> GetBannersAsync(int bannersCount, string bannerGroup)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Catalog_BannersJSON;
                request.Parameters.Clear();
                // The count and group are added before Method is set; the order does not matter,
                // since both are applied only when the request is executed.
                request.AddParameter("bannersCount", bannersCount);
                request.AddParameter("bannerGroup", bannerGroup);
                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.BannersModelDTO>(responce.Content);
                    if (res != null)
                    {
                        res.Success = true;
                        return res;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetBannersAsync");
            }


            return new BannersModelDTO { };
        }

        public async Task<DTO.SliderModel> GetSlidersAsync(string bannerGroup)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                // bannerGroup is appended to the query as given, without escaping. Example: group
                // "top" gives the resource followed by "?groupName=top". A failure returns a new
                // empty SliderModel rather than null, and OnError gets GetBannersAsync's label.
                request.Resource = ApiUrl.Catalog_GroupSliderImagesJson + "?groupName=" + bannerGroup;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.SliderModel>(responce.Content);
                    if (res != null)
                    {
                        return res;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetBannersAsync");
            }


            return new SliderModel { };
        }

        public async Task<Boolean> UpdateNotificationDeviceInfo(string customerEmail, CustomerDeviceType deviceType, string deviceInfo, string deviceId, string platform)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.MobileApplication_UpdateNotificationDeviceInfo;
                request.Parameters.Clear();
                request.Method = "POST";

                // customerId is read from WorkContext.Instance.Customer.Id with no null check, so
                // with no customer set the access throws and the method returns false after
                // OnError, which gets SendContactMessage's label.
                request.AddParameter("customerId", WorkContext.Instance.Customer.Id);
                // SessionId is made on the first call and reused, so every update from this client
                // sends the same session id.
                request.AddParameter("sessionId", SessionId);
                request.AddParameter("customerEmail", customerEmail);
                request.AddParameter("deviceType", deviceType);
                request.AddParameter("deviceInfo", deviceInfo);
                request.AddParameter("deviceId", deviceId);
                request.AddParameter("platform", platform);

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SendContactMessage");
            }

            return false;
        }

        public async Task<int> SaveSelectedStore(int storeId)
        {
            // Stays null unless a non-error reply with a body parses; the final line turns that
            // into -1.
            DTO.SaveStoreSettingsResult result = null;
            // The request is built before the try block, so a failure while constructing it
            // reaches the caller instead of OnError.
            var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

            string resource = ApiUrl.Multistore_SaveStoreSettings;
            try
            {

                request.Resource = resource;
                request.Parameters.Clear();
                request.AddParameter("storeId", storeId);

                request.Method = "POST";

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    result = JsonHelper.Deserialize<DTO.SaveStoreSettingsResult>(responce.Content);
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SaveSelectedStore");
            }

            // Returns the StoreId the server reports, or -1 when the request fails, the body is
            // missing, or the parse throws.
            return result != null ? result.StoreId : -1;
        }

        public async Task<DTO.OrderUpdateResult> OrderUpdateAsync(int orderId)
        {
            DTO.OrderUpdateResult result;

            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Order_OrderUpdateJSON;
                request.Parameters.Clear();
                request.Method = "POST";
                request.AddParameter("orderId", orderId);

                var responce = await _client.ExecuteTaskAsync(request);
                // The body is deserialized whatever IsError reports; only an exception sets the
                // result to null, after OnError.
                result = JsonHelper.Deserialize<DTO.OrderUpdateResult>(responce.Content);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.OrderUpdateAsync");
                result = null;
            }

            return result;
        }

        public async Task<DTO.OrderUpdateResult> AddMoreProductsToLastOrderAsync()
        {
            DTO.OrderUpdateResult result;

            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ShoppingCart_AddMoreProductsToLastOrder;
                request.Parameters.Clear();
                request.Method = "POST";


                // Posts with no parameters, and like OrderUpdateAsync parses the body without
                // checking IsError.
                var responce = await _client.ExecuteTaskAsync(request);
                result = JsonHelper.Deserialize<DTO.OrderUpdateResult>(responce.Content);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.AddMoreProductsToLastOrder");
                result = null;
            }

            return result;
        }

        public async Task<DTO.OrderUpdateResult> LastMinuteUpdateOrderAsync()
        {
            DTO.OrderUpdateResult result;

            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ShoppingCart_LastMinuteUpdateOrder;
                request.Parameters.Clear();
                // updateDateTime is always sent as true.
                request.AddParameter("updateDateTime", true);
                request.Method = "POST";


                var responce = await _client.ExecuteTaskAsync(request);
                result = JsonHelper.Deserialize<DTO.OrderUpdateResult>(responce.Content);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.LastMinuteUpdateOrder");
                result = null;
            }

            return result;
        }

        public async Task<int> LastMinuteOrderCancelUpdateAsync()
        {
            int result;

            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ShoppingCart_LastMinuteOrderCancelUpdate;
                request.Parameters.Clear();
                request.Method = "POST";


                var responce = await _client.ExecuteTaskAsync(request);
                // The body is parsed as a bare integer without checking IsError; an exception
                // gives -3 after OnError.
                result = JsonHelper.Deserialize<int>(responce.Content);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.LastMinuteOrderCancelUpdate");
                result = -3;
            }

            return result;
        }

        public async Task<string> ValidateOrderUpdateStatus()
        {
            string result;

            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.ShoppingCart_ValidateOrderUpdateStatus;
                request.Parameters.Clear();
                request.Method = "GET";

                var responce = await _client.ExecuteTaskAsync(request);
                // The raw body is returned even when IsError is set. Only an exception gives the
                // literal "Error", with OnError under the LastMinuteOrderCancelUpdate label.
                result = responce.Content;
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.LastMinuteOrderCancelUpdate");
                result = "Error";
            }

            return result;
        }

        public async Task<System.IO.Stream> GetStream(string url)
        {
            System.IO.Stream result = null;
            try
            {

                // A url with no "http" anywhere in it is treated as relative and joined to
                // ApiUrl.BaseUrl with Path.Combine. Path.Combine adds the platform's directory
                // separator when BaseUrl lacks a trailing one, and returns url alone when url is
                // rooted. Example: on a platform whose separator is a slash, "images/p.jpg"
                // becomes BaseUrl, a slash, then images/p.jpg. A null url throws into the catch,
                // and null is returned.
                if (!url.Contains("http"))
                {
                    url = System.IO.Path.Combine(ApiUrl.BaseUrl, url);

                }

                result = await _client.GetStreamByUrlAsync(url);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetStream");
            }

            return result;
        }

        /// <summary>
        /// selectedAddressId defaults to -3 and zipCode to an empty string; both are always sent.
        /// </summary>
        public async Task<SelectSubscriptionModel> GetSubscriptionsForCheckout(int selectedAddressId = -3, string zipCode = "")
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Checkout_SubscriptionJSON;
                request.Method = "POST";
                request.Parameters.Clear();
                request.AddParameter("selectedAddressId", selectedAddressId);
                request.AddParameter("zipCode", zipCode);
                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<SelectSubscriptionModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetSubscriptionsForCheckout");
            }

            return null;
        }

        /// <summary>
        /// Posts with no parameters and parses the current subscription model; OnError gets
        /// GetSubscriptionsForCheckout's label.
        /// </summary>
        public async Task<CustomerSubscriptionModel> GetCustomerSubscription()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_SubscriptionJSON;
                request.Method = "POST";
                request.Parameters.Clear();
                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<CustomerSubscriptionModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetSubscriptionsForCheckout");
            }

            return null;
        }

        /// <summary>
        /// The subscription id goes under "Id", and the updated subscription model is returned.
        /// </summary>
        public async Task<CustomerSubscriptionModel> CancelCustomerSubscription(int Id)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_CancelRenewalJSON;
                request.Method = "POST";
                request.Parameters.Clear();
                request.AddParameter("Id", Id);
                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<CustomerSubscriptionModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.CancelCustomerSubscription");
            }

            return null;
        }

        /// <summary>
        /// Differs from CancelCustomerSubscription only in its resource. OnError gets
        /// CancelCustomerSubscription's label from this method too.
        /// </summary>
        public async Task<CustomerSubscriptionModel> RenewCustomerSubscription(int Id)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_RestoreRenewalJSON;
                request.Method = "POST";
                request.Parameters.Clear();
                request.AddParameter("Id", Id);
                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<CustomerSubscriptionModel>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.CancelCustomerSubscription");
            }

            return null;
        }

        /// <summary>
        /// A GET that parses the store account data directly, without an envelope.
        /// </summary>
        public async Task<StoreAccountData> GetStoreAccountData()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Customer_GetStoreAccountData;
                request.Method = "GET";
                request.Parameters.Clear();
                var responce = await _client.ExecuteTaskAsync(request);

                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<StoreAccountData>(responce.Content);
                    return res;
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetStoreAccountData");
            }

            return null;
        }

        /// <summary>
        /// Sends an error report and never raises OnError: every exception is swallowed and gives
        /// false. A reply with any body counts as sent, even when IsError is set, and its text goes
        /// to OnTrackError as sender.
        /// </summary>
        public async Task<Boolean> TrackError(string subject, string method, string server, string deviceInfo, string message, string stackTrace, string date)
        {

            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);
                request.Resource = ApiUrl.COMMON_TRACKERROR;
                request.Method = "POST";
                request.Parameters.Clear();
                // Customer?.Id lets a report go out before a customer is known, with a null
                // customerId.
                request.AddParameter("customerId", WorkContext.Instance.Customer?.Id);
                request.AddParameter("subject", subject);
                request.AddParameter("method", method);
                request.AddParameter("server", server);
                request.AddParameter("deviceInfo", deviceInfo);
                // message and stackTrace are HTML-encoded, so characters such as < and & reach the
                // server as entities. date is sent exactly as the caller formatted it.
                request.AddParameter("message", WebUtility.HtmlEncode(message));
                request.AddParameter("stackTrace", WebUtility.HtmlEncode(stackTrace));
                request.AddParameter("date", date);

                var responce = await _client.ExecuteTaskAsync(request);
                if (responce.Content != null)
                {
                    OnTrackError?.Invoke(responce.Content, null);
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Returns the envelope's Data on success and an empty string, not null, on any failure.
        /// Customer.Id is read without a null check, so with no current customer the call ends in
        /// the catch.
        /// </summary>
        public async Task<String> SetAppVersions(string currentAndroidVersion, string currentIOSVersion, string minimumAndroidVersion, string minimumIOSVersion)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.MOBILEAPPLICATION_SETAPPVERSIONS;
                request.Method = "POST";
                request.Parameters.Clear();

                request.AddParameter("customerId", WorkContext.Instance.Customer.Id);
                request.AddParameter("currentAndroidVersion", currentAndroidVersion);
                request.AddParameter("currentIOSVersion", currentIOSVersion);
                request.AddParameter("minimumAndroidVersion", minimumAndroidVersion);
                request.AddParameter("minimumIOSVersion", minimumIOSVersion);

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    if (res != null)
                    {

                        return res.Data;
                    }

                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SetAppVersions");
            }
            return string.Empty;
        }

        /// <summary>
        /// Failures are silent: no OnError is raised, and the method simply returns null.
        /// </summary>
        public async Task<AppVersionsModel> GetAppVersions()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.MOBILEAPPLICATION_GETAPPVERSIONS;

                request.Parameters.Clear();
                request.Method = "POST";
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<AppVersionsModel>>(responce.Content);
                    if (res != null)
                    {

                        return res.Data;
                    }

                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Same silent failure handling as GetAppVersions; the envelope's Data is returned when the
        /// reply parses.
        /// </summary>
        public async Task<GitBranchModel> GetBackendGitBranch()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.MOBILEAPPLICATION_GETWEBGITINFO;

                request.Parameters.Clear();
                request.Method = "GET";
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<GitBranchModel>>(responce.Content);
                    if (res != null)
                    {

                        return res.Data;
                    }

                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public async Task<string> GetSpecialsMessage()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.SERVICEAREA_GETSPECIALSMESSAGE;

                request.Parameters.Clear();
                request.Method = "POST";
                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    // Same quote stripping and unescaping as GetAboutUs, with the same need for a
                    // body of at least two characters.
                    string info = response.Content.Substring(1, response.Content.Length - 2);

                    return System.Text.RegularExpressions.Regex.Unescape(info);
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetSpecialsMessage");
            }

            return null;
        }

        /// <summary>
        /// The driver id goes under "driverId", and the trip details come from the envelope's Data.
        /// </summary>
        public async Task<DTO.DeliveryTripDetailsModel> GetDeliveryManDetails(int driverId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_GetDeliveryManDetails;

                request.Parameters.Clear();
                request.Method = "POST";
                request.AddParameter("driverId", driverId);
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<DTO.DeliveryTripDetailsModel>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetDeliveryManDetails");
            }

            return null;
        }

        /// <summary>
        /// Returns the envelope's Success, and false on any failure.
        /// </summary>
        public async Task<Boolean> NavigateToDeliveryAddress(int deliveryId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_NavigateToDeliveryAddress;

                request.Parameters.Clear();
                request.Method = "POST";
                request.AddParameter("deliveryId", deliveryId);
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    if (res != null)
                    {
                        return res.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.NavigateToDeliveryAddress");
            }

            return false;
        }

        public async Task<Boolean> SetDeliveryPosition(int deliveryId, string latlng)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_SetDeliveryPosition;

                request.Parameters.Clear();
                request.Method = "POST";
                request.AddParameter("deliveryId", deliveryId);
                // latlng is sent as one string, in whatever format the caller uses; the result is
                // the envelope's Success.
                request.AddParameter("latlng", latlng);
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    if (res != null)
                    {
                        return res.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SetDeliveryPosition");
            }

            return false;
        }

        public async Task<Boolean> SetDeliveryManPositions(string parametersJson)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_SetDeliveryManPositions;

                request.Parameters.Clear();
                request.Method = "POST";

                // Positions go as a JSON body built by the caller from parametersJson; a null
                // string makes GetBytes throw into the catch.
                request.AddParameter("application/json", Encoding.UTF8.GetBytes(parametersJson), ParameterType.RequestBody);
                var responce = await _client.ExecuteTaskAsync(request);
                if (responce.Content != null && !responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    if (res != null)
                    {
                        return res.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SetDeliveryManPositions");
            }

            return false;
        }

        /// <summary>
        /// Starts a trip with no parameters and returns the trip details from Data.
        /// </summary>
        public async Task<DTO.DeliveryTripDetailsModel> StartDelivery()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_StartDelivery;

                request.Parameters.Clear();
                request.Method = "POST";
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<DTO.DeliveryTripDetailsModel>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.StartDelivery");
            }

            return null;
        }

        /// <summary>
        /// The trip id goes under "deliveryTripId", and the updated trip details come from Data.
        /// </summary>
        public async Task<DTO.DeliveryTripDetailsModel> StopDelivery(int deliveryTripId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_StopDeliveryTrip;

                request.Parameters.Clear();
                request.Method = "POST";
                request.AddParameter("deliveryTripId", deliveryTripId);
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<DTO.DeliveryTripDetailsModel>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reported under StartDelivery's label.
                OnError?.Invoke(ex, "StoreClient.StartDelivery");
            }

            return null;
        }

        public async Task<DTO.DeliveryModel> SetDeliveryItemStatus(int deliveryItemId, DTO.Delivery_Status status)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_SetDeliveryItemStatus;

                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("deliveryItemId", deliveryItemId);
                // status is added as the enum value; how it is written into the request is up to
                // the request class.
                request.AddParameter("status", status);
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<DTO.DeliveryModel>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SetDeliveryItemStatus");
            }
            return null;
        }

        public async Task<Boolean> SetDeliveryItemNote(int entityId, String note)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_SetDeliveryItemNote;

                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("entityId", entityId);
                // The note goes under the name "text", and entityId under its own name.
                request.AddParameter("text", note);
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    if (res != null)
                    {
                        return res.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SetDeliveryItemNote");
            }
            return false;
        }

        /// <summary>
        /// Five named parameters, isDelivered and geolocation among them; the result is the
        /// envelope's Success.
        /// </summary>
        public async Task<Boolean> SaveDeliveryBox(int deliveryId, int driverId, string boxNumber, Boolean isDelivered, string geolocation)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_SaveDeliveryBox;

                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("deliveryId", deliveryId);
                request.AddParameter("driverId", driverId);
                request.AddParameter("boxNumber", boxNumber);
                request.AddParameter("isDelivered", isDelivered);
                request.AddParameter("geolocation", geolocation);

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    if (res != null)
                    {
                        return res.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.SaveDeliveryBox");
            }
            return false;
        }

        /// <summary>
        /// The trip id goes under "deliveryTripId", and the result is the envelope's Success.
        /// </summary>
        public async Task<Boolean> UpdateLastDelivery(int deliveryTripId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_UpdateLastDeliveryUtc;

                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("deliveryTripId", deliveryTripId);

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    if (res != null)
                    {
                        return res.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.UpdateLastDelivery");
            }
            return false;
        }

        /// <summary>
        /// Same shape as UpdateLastDelivery, posted to the return-to-store resource.
        /// </summary>
        public async Task<Boolean> UpdateReturnToStore(int deliveryTripId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_UpdateReturnToStoreUtc;

                request.Parameters.Clear();
                request.Method = "POST";

                request.AddParameter("deliveryTripId", deliveryTripId);

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    if (res != null)
                    {
                        return res.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.UpdateReturnToStore");
            }
            return false;
        }

        public async Task<DTO.DeliveryPicture> UploadDeliveryPicture(int deliveryId, MediaFile mediaFile)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_UploadDeliveryPicture;

                request.Parameters.Clear();
                request.Method = "POST";

                // Builds a multipart form by hand instead of named parameters: a deliveryId text
                // field and a picture part carrying the file's stream.
                MultipartFormDataContent form = new MultipartFormDataContent();

                form.Add(new StringContent($"{deliveryId}"), "deliveryId");

                StreamContent content = new StreamContent(mediaFile.GetStream());
                // The picture part is always labelled image/jpeg, whatever the file's real format.
                content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/jpeg");

                // The part's file name is the last segment of mediaFile.Path. Example: a path
                // ending in /DCIM/img_1.jpg gives img_1.jpg.
                form.Add(content, "picture", System.IO.Path.GetFileName(mediaFile.Path));

                // The request carries the form as its content, so this call makes no AddParameter
                // calls.
                request.Content = form;

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<DTO.DeliveryPicture>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.UploadDeliveryPicture");
            }
            return null;
        }

        public async Task<Boolean> DeleteDeliveryPicture(int pictureId)
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.DeliveryService_DeleteDeliveryPicture;

                request.Parameters.Clear();
                request.Method = "POST";

                // The id goes under the name "deliveryPictureId", and the result is the envelope's
                // Success.
                request.AddParameter("deliveryPictureId", pictureId);

                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<String>>(responce.Content);
                    if (res != null)
                    {
                        return res.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.DeleteDeliveryPicture");
            }
            return false;
        }

        /// <summary>
        /// Posts with no parameters and returns the envelope's Data.
        /// </summary>
        public async Task<Models.CandleLightingModel> GetCandleLighting()
        {
            try
            {
                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);

                request.Resource = ApiUrl.Common_GetCandleLighting;

                request.Parameters.Clear();
                request.Method = "POST";
                var responce = await _client.ExecuteTaskAsync(request);
                if (!responce.IsError && responce.Content != null)
                {
                    var res = JsonHelper.Deserialize<JsonOperationResult<Models.CandleLightingModel>>(responce.Content);
                    if (res != null)
                    {
                        return res.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex, "StoreClient.GetCandleLighting");
            }

            return null;
        }

        public async Task<bool> CheckServerResponse(string serverUrl)
        {
            // Returns true at once without contacting serverUrl. The method contains no await, so
            // its task is already complete when returned.
            return true;
        }

        /// <summary>
        /// Only marks this object disposed, so HasInstance turns false and CreateInstance builds a
        /// replacement. _client, its handler and the cache are left as they are, and the request
        /// methods still run on a disposed object.
        /// </summary>
        public void Dispose()
        {
            _isDisposed = true;
        }

        public async Task<DTO.sSearchTermAutoComplete> SearchTermAutoCompleteAsync(string term)
        {
            // Computed before the try, from the same passover flag the catalog calls use.
            string filterMode = Models.ProductCatalogViewModel.Instance.IsPassover ? "000001" : "000000";

            try
            {

                var request = new QUARENEXRestClientRequest(ApiUrl.BaseUrl);
                // term is percent-encoded with Uri.EscapeDataString, so spaces and ampersands
                // cannot break the query. Example: "milk & eggs" becomes milk%20%26%20eggs. A null
                // term throws into the catch.
                var resource = ApiUrl.Catalog_SearchTermAutoComplete + "?term=" + Uri.EscapeDataString(term) + "&filterMode=" + filterMode;
                request.Resource = resource;

                request.Parameters.Clear();
                request.Method = "GET";
                var response = await _client.ExecuteTaskAsync(request);
                if (!response.IsError && response.Content != null)
                {
                    var res = JsonHelper.Deserialize<DTO.sSearchTermAutoComplete>(response.Content);
                    // As in GetProductListAsync, the products arrive as an embedded JSON string
                    // and are parsed into productsList when present. The result is returned even
                    // when it holds no products.
                    if (res != null && !string.IsNullOrEmpty(res.productsJson))
                    {
                        res.productsList = JsonHelper.Deserialize<List<DTO.sPM>>(res.productsJson);
                    }

                    return res;
                }
            }
            catch (Exception ex)
            {
                // Reported under GetDeliMenuListAsync's label.
                OnError?.Invoke(ex, "StoreClient.GetDeliMenuListAsync");
            }

            return null;
        }

        #endregion
    }
}
