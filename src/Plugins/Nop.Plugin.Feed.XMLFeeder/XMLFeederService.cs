/*
 * Builds a product price-comparison XML feed for one store and also acts as the plugin that
 * installs settings, locale texts and a scheduled task, plus a head-tag widget. GenerateStaticFile
 * runs GenerateFeed into a memory stream and writes the bytes to a per-store file under the web
 * root. GenerateFeed first checks a "running" flag stored as a generic attribute on the in-memory
 * _xmlFeeder entity, sets it, and pages through products. It expands grouped products, splits
 * products with colour combinations into one entry per colour, and writes each entry with price,
 * shipping, images and category path. At the end, or on any exception, it clears the flag again.
 * The licence type found in the constructor limits how many products a demo installation exports.
 */
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Directory;
using Nop.Plugin.Feed.XMLFeeder.Models;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Services.Seo;
using Nop.Services.Tax;
using TeldeLor.Licence;
using Microsoft.AspNetCore.Hosting;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Logging;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.ScheduleTasks;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.ScheduleTasks;
using Nop.Services.Shipping.Date;
using Nop.Web.Framework.Infrastructure;
using Nop.Services;
using Nop.Services.Cms;
using Nop.Services.Html;
using Nop.Plugin.Feed.XMLFeeder.Components;

namespace Nop.Plugin.Feed.XMLFeeder
{
    /// <summary>
    /// Plugin class that generates the feed and also supplies a widget; one instance holds the
    /// licence result and the _xmlFeeder key entity for the length of its lifetime.
    /// </summary>
    public class XMLFeederService : BasePlugin, IMiscPlugin, IWidgetPlugin
    {
        private readonly IScheduleTaskService _scheduleTaskService;
        private readonly IProductService _productService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IPictureService _pictureService;
        private readonly ICurrencyService _currencyService;
        private readonly IWebHelper _webHelper;
        private readonly ISettingService _settingService;
        /// <summary>
        /// Settings snapshot injected at construction; GenerateFeed reads page size, limits,
        /// selections, labels and shipping values from it throughout one run.
        /// </summary>
        private readonly XMLFeederSettings _XMLFeederSettings;
        private readonly CurrencySettings _currencySettings;
        private readonly Nop.Services.Shipping.Date.IDateRangeService _dateRangeService;
        private readonly Nop.Services.Catalog.IProductAttributeService _attributeService;
        private readonly Nop.Core.IWorkContext _workContext;
        private readonly Nop.Services.Tax.ITaxService _taxService;
        private readonly Nop.Services.Customers.ICustomerService _customerService;
        private readonly Nop.Services.Logging.ILogger _logger;
        private readonly IHostingEnvironment _hostingEnvironment;
        private readonly Nop.Services.Seo.IUrlRecordService _urlRecordService;
        private readonly Nop.Services.Localization.ILocalizationService _localizationService;
        private readonly Nop.Services.Catalog.IProductAttributeService _productAttributeService;
        private readonly Nop.Services.Localization.ILanguageService _languageService;
        private readonly Nop.Services.Catalog.IProductAttributeParser _productAttributeParser;
        private readonly Nop.Services.Common.IGenericAttributeService _genericAttributeService;
        /// <summary>
        /// Set once in the constructor; GenerateFeed only checks it for the Demo value, which caps
        /// the export at 11 counted products.
        /// </summary>
        private LicType _LicenceType;
        private readonly IHtmlFormatter _htmlFormatter;
        /// <summary>
        /// Entity used only as the owner of the generic attributes below; its Id of 1 and its type
        /// form the lookup key, so every instance shares the same persisted running flag, counter
        /// and finish date.
        /// </summary>
        private XMLFeeder _xmlFeeder;
        /// <summary>
        /// Persisted attribute keys, used exactly as spelled; renaming them would leave earlier
        /// stored values under the old keys and reset the running flag to its default.
        /// </summary>
        private const string ALREADY_PROCESSED_ATTRIBUTE_NAME = "XmlFeeder_Is_Runnging";
        private const string ALREADY_PROCESSED_ATTRIBUTE_COUNT = "XmlFeeder_Runnging_Count";
        private const string ALREADY_PROCESSED_ATTRIBUTE_DATE = "XmlFeeder_Runnging_Date";


        /// <summary>
        /// Module name passed to the licence check together with the store URL and activation code.
        /// </summary>
        private readonly string ModuleName = "XMLFeeder Module";

        /// <summary>
        /// Most dependencies arrive by injection, but the date range, attribute and work context
        /// services are resolved from the engine, and the licence check runs here on every
        /// construction.
        /// </summary>
        public XMLFeederService(IProductService productService,
            ICategoryService categoryService,
            IManufacturerService manufacturerService,
            IPictureService pictureService,
            ICurrencyService currencyService,
            IWebHelper webHelper,
            Nop.Services.Localization.ILocalizationService localizationService,
            Nop.Services.Tax.ITaxService taxService,
            Nop.Services.Customers.ICustomerService customerService,
            Nop.Services.Seo.IUrlRecordService urlRecordService,
            ISettingService settingService,
            Nop.Services.Logging.ILogger logger,
            IHostingEnvironment hostingEnvironment,
            Nop.Services.Catalog.IProductAttributeService productAttributeService,
            Nop.Services.Localization.ILanguageService languageService,
            Nop.Services.Catalog.IProductAttributeParser productAttributeParser,
            XMLFeederSettings XMLFeederSettings,
            CurrencySettings currencySettings,
            IScheduleTaskService scheduleTaskService,
            Nop.Services.Html.IHtmlFormatter htmlFormatter, Nop.Services.Common.IGenericAttributeService genericAttributeService)
        {
            _productService = productService;
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _pictureService = pictureService;
            _currencyService = currencyService;
            _webHelper = webHelper;
            _settingService = settingService;
            _XMLFeederSettings = XMLFeederSettings;
            _currencySettings = currencySettings;
            _scheduleTaskService = scheduleTaskService;
            _taxService = taxService;
            _customerService = customerService;
            _logger = logger;
            // These three services come from the engine's service locator instead of constructor
            // parameters, so they resolve within whatever scope is current when the plugin is
            // built.
            _dateRangeService = EngineContext.Current.Resolve<IDateRangeService>();
            _attributeService = EngineContext.Current.Resolve<IProductAttributeService>();
            _workContext = EngineContext.Current.Resolve<IWorkContext>();
            // The licence result depends on the store location and the activation code as they are
            // at construction time; a changed code takes effect only for a newly built instance.
            _LicenceType = LicStatus.Check(_webHelper.GetStoreLocation(),ModuleName, _XMLFeederSettings.ActivationCode);
            _hostingEnvironment = hostingEnvironment;
            _urlRecordService = urlRecordService;
            _localizationService = localizationService;
            _productAttributeService = productAttributeService;
            _languageService = languageService;
            _productAttributeParser = productAttributeParser;
            _htmlFormatter = htmlFormatter;
            _genericAttributeService = genericAttributeService;
            // A fresh key entity with Id 1 and IsRunning false; the persisted flag, not IsRunning,
            // is what GenerateFeed checks to refuse a second run.
            _xmlFeeder = new XMLFeeder();
            _xmlFeeder.IsRunning = false;
            _xmlFeeder.Id = 1;
        }
        /// <summary>
        /// Turns HTML into plain text in four ordered steps: collapse non-word runs between tags,
        /// turn br tags into newlines, strip every tag, then decode entities. Decoding last keeps
        /// an encoded "&amp;lt;" from being stripped as a tag. Example: "&lt;p&gt;A &amp;amp;
        /// B&lt;/p&gt;\n&lt;br/&gt;C" becomes "&lt;p&gt;A &amp;amp; B&lt;/p&gt;&lt;br/&gt;C", then
        /// "&lt;p&gt;A &amp;amp; B&lt;/p&gt;" + newline + "C", then "A &amp;amp; B" + newline +
        /// "C", and finally "A &amp; B" + newline + "C". Null or empty input returns an empty
        /// string.
        /// </summary>
        string HtmlToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html)) return string.Empty;

            var newLineRegex = new Regex(@"<(br|BR)\s{0,1}\/{0,1}>", RegexOptions.Multiline);
            // Matches a tag up to its closing bracket or, when unclosed, up to the end of the
            // line, so a broken trailing tag is removed too.
            var stripFormattingRegex = new Regex(@"<[^>]*(>|$)", RegexOptions.Multiline);
            var excessSpaces = new Regex(@"(>|$)(\W|\n|\r)+<", RegexOptions.Multiline);

            string text = html;

            text = excessSpaces.Replace(text, "><");
            text = newLineRegex.Replace(text, Environment.NewLine);
            text = stripFormattingRegex.Replace(text, string.Empty);
            text = System.Net.WebUtility.HtmlDecode(text);

            return text;
        }
        /// <summary>
        /// Removes the three fraction characters and turns characters 31, 28 and 6 into spaces.
        /// When the input is HTML-encoded it is decoded first and re-encoded after, so the
        /// replacements act on real characters rather than entity text. Example: "a" + (char)31 +
        /// "b½" becomes "a b". Null, empty or whitespace-only input is returned unchanged.
        /// </summary>
        string StripInvalidChars(string input, bool isHtmlEncoded)
        {
            if (string.IsNullOrWhiteSpace(input)) return input;

            if (isHtmlEncoded)
                input = System.Web.HttpUtility.HtmlDecode(input);

            char[] badchars = { (char)31, (char)28, (char)6 };
            char[] replaceChar = { (char)32 };
            input = input.Replace("¼", "");
            input = input.Replace("½", "");
            input = input.Replace("¾", "");
            foreach (var c in badchars)
            {
                input = input.Replace(c, replaceChar[0]);
            }

            if (isHtmlEncoded)
                input = System.Web.HttpUtility.HtmlEncode(input);
            return input;
        }

        /// <summary>
        /// Returns the currency chosen in the plugin settings when it exists and is published,
        /// otherwise the primary store currency; the result is null only if neither lookup finds a
        /// currency.
        /// </summary>
        private async Task<Currency> GetUsedCurrency()
        {
            Currency currency = null;
            currency = await _currencyService.GetCurrencyByIdAsync(_XMLFeederSettings.CurrencyId);
            if (currency == null || !currency.Published)
                currency = await _currencyService.GetCurrencyByIdAsync(_currencySettings.PrimaryStoreCurrencyId);
            return currency;
        }
        /// <summary>
        /// Reports whether every character is allowed in XML by turning the exception from
        /// VerifyXmlChars into false.
        /// </summary>
        bool IsValidXmlString(string text)
        {
            try
            {
                XmlConvert.VerifyXmlChars(text);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Cleans a text value for the feed: null or whitespace gives "", a NUL followed by ";"
        /// becomes "-", and when the string still holds characters XML forbids, those characters
        /// are filtered out one by one. Any exception during cleaning also yields "".
        /// </summary>
        string RemoveSpecChars(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return "";
            try
            {
                if (IsValidXmlString(s))
                {
                    s = s.Replace("\0;","-");
                    return s;
                }
                s = s.Replace("\0;", "-");
                return new string(s.Where(XmlConvert.IsXmlChar).ToArray());
            }
            catch (Exception ) { return ""; }
        }
        /// <summary>
        /// Builds the category path from root to the given category by walking parent ids upward
        /// while each category exists, is not deleted and is published, then reversing. Example:
        /// Shoes with parent Men, whose parent lookup returns null, collects [Shoes, Men] and
        /// returns [Men, Shoes]. An unpublished or deleted ancestor ends the walk there, so only
        /// the part below it is kept. A null argument throws.
        /// </summary>
        IList<Category> GetCategoryBreadCrumb(Category category)
        {
            if (category == null)
                throw new ArgumentNullException("category");

            var categories = new List<Category>();
            while (category != null &&
                   !category.Deleted && category.Published)
            {
                categories.Add(category);
                // Blocks on the async lookup because this helper is synchronous.
                category = _categoryService.GetCategoryByIdAsync(category.ParentCategoryId).Result;
                // Stops when the fetched parent is already in the list, so a loop in the parent
                // chain ends the walk instead of running forever.
                if (categories.Contains(category))
                {
                    break;
                }
            }
            categories.Reverse();
            return categories;
        }


        /// <summary>
        /// Looks up the scheduled task by the same type string InstallAsync registers; it blocks on
        /// the async call and returns null when no such task exists.
        /// </summary>
        private ScheduleTask FindScheduledTask()
        {

            var task = _scheduleTaskService.GetTaskByTypeAsync("Nop.Plugin.Feed.XMLFeeder.StaticFileGenerationTask");
            return task.Result;
        }

        public override string GetConfigurationPageUrl()
        {
            // The admin configuration URL is built from the store location, so it follows the
            // store's configured base address.
            return _webHelper.GetStoreLocation() + "Admin/FeedXMLFeeder/Configure";
        }            

        /// <summary>
        /// Computes the feed price string: a positive price on the first tier price replaces the
        /// given price, then the tax service gives the final price, which is converted from the
        /// primary store currency, rounded to two decimals and given a dot separator. Example: base
        /// 10, tax result 12.40, rate 1.10 gives 13.64, written "13.64".
        /// </summary>
        private async Task<string> GetPrice(Product product, decimal price, Currency currency)
        {

            IList<TierPrice> tierprices = await _productService.GetTierPricesByProductAsync(product.Id);
            if (tierprices.Count > 0)
            {
                if (tierprices[0].Price > decimal.Zero)
                    price = tierprices[0].Price;
            }

            (decimal finalPriceBase, decimal priceBaseWithoutDiscounts) = await _taxService.GetProductPriceAsync(product, price);

            // Rounding happens after the currency conversion, so the shown amount has at most two
            // decimals in the target currency.
            decimal _price = Math.Round(await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(finalPriceBase, currency), 2);
            // The current culture may format the decimal with a comma; the replace forces a dot in
            // the feed.
            return _price.ToString().Replace(",", ".");
        }

        /// <summary>
        /// Generates a feed
        /// </summary>
        /// <param name="stream">Stream</param>
        /// <param name="store">Store</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public async Task GenerateFeed(Stream stream, Store store)
        {

            // Reads the persisted running flag; it stays true from the save below until the end of
            // a run or the catch block clears it, and while it is true any call only logs and
            // returns without writing to the stream.
            bool isRunnging = _genericAttributeService.GetAttributeAsync<bool>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_NAME).Result;
            if (isRunnging)
            {
                MakeLog("XMLFeeder is allready running");
                return;
            }
            // Start time kept in memory only, for the final success or failure log line.
            _xmlFeeder.Started = DateTime.Now;
            var defaultImageUrl = _pictureService.GetDefaultPictureUrlAsync(_XMLFeederSettings.ProductPictureSize);
     
            var settings = new XmlWriterSettings { Encoding = Encoding.UTF8 };
           // The first customer returned is used for every shipping tax calculation; with no
           // customers at all, indexing the empty list throws before the running flag is set.
           Customer _customer = _customerService.GetAllCustomersAsync().Result[0];
           // Sizes, colours and categories are stored in settings as serialized id lists and
           // turned back into List<int> here.
           var SelectedSizeAttributeIds = XMLFeederHelper.Deserialize<List<int>>(_XMLFeederSettings.SelectedSizes.ToString());
           var SelectedColorAttributeIds = XMLFeederHelper.Deserialize<List<int>>(_XMLFeederSettings.SelectedColors.ToString());
           var SelectedCategoryIds = XMLFeederHelper.Deserialize<List<int>>(_XMLFeederSettings.SelectedCategories.ToString());
            // The currency is resolved once per run, so every price and shipping cost in the file
            // uses the same currency.
            var usedCurrency = await GetUsedCurrency();
            // Counts every product taken from productsToProcess, including call-for-price products
            // that are skipped, and the demo and MaxCount limits compare against it.
            int prodCounter = 0;

            try
            {
                // Marks the run as active before any output is written; every exception inside the
                // try reaches the catch, which clears the flag again.
                _genericAttributeService.SaveAttributeAsync<bool>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_NAME, true).Wait();
                using (var writer = XmlWriter.Create(stream, settings))
                {

                    writer.WriteStartDocument();
                    // Root element name comes from the company name with spaces turned into
                    // underscores and encoded into a valid XML name, so "My Shop" gives "My_Shop";
                    // a missing or empty name falls back to "The_Store".
                    string storename = XmlConvert.EncodeLocalName(store.CompanyName?.Replace(" ", "_"));
                    writer.WriteStartElement(String.IsNullOrEmpty(storename) ? "The_Store" : storename);
                    writer.WriteElementString("created_at", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                    writer.WriteStartElement("Products");
                    int returnedItems = 0;
                    // Demo licences stop after 11 counted products; 0 means no demo limit.
                    if (_LicenceType == LicType.Demo)
                        returnedItems = 11;


                    List<int> reverseSelectedCategories = new List<int>();
                    // With reverse selection, every category not in the saved list is exported
                    // instead. Example: saved [1, 2], categories [1, 2, 3] gives [3].
                    if (_XMLFeederSettings.ReverseCategorySelection)
                    {
                        var allCategories =_categoryService.GetAllCategoriesAsync(0).Result;
                        foreach (var item in allCategories)
                        {
                            if(!SelectedCategoryIds.Contains(item.Id))
                                reverseSelectedCategories.Add(item.Id);
                        }
                    }

                    // When reversing leaves no categories, because all were selected or none
                    // exist, the saved list itself is used.
                    var finalSelectedCatelogiesIds = reverseSelectedCategories.Count > 0 ? reverseSelectedCategories : SelectedCategoryIds;
                    
                    // A page size of 0 in settings falls back to 1000 products per page.
                    var pageSize = _XMLFeederSettings.PageSize == 0 ? 1000 : _XMLFeederSettings.PageSize;
                    int pageIndex = 0;
                    bool isTheEnd = false;
                    do
                    {
                        // Fetches one page of products for the chosen categories and this store,
                        // passing true, false and a lower bound of 0.01 as the trailing filter
                        // arguments; the page loop ends only on an empty page or when a count
                        // limit is reached.
                        IPagedList<Product> products = _productService.SearchProductsAsync(pageIndex, pageSize,
                                finalSelectedCatelogiesIds, null, store.Id,0, 0, null, true, false, 0.01M).Result;

                        // Incremented before the log below, so the logged page number is 1-based.
                        pageIndex++;
                        // An empty page sets the end flag; the rest of this pass then has nothing
                        // to process and the do-while exits.
                        if (products.Count == 0)
                            isTheEnd = true;

                        IList<Product> filteredProducts = products;

                        // Keeps products created on or after the first day of the month that lies
                        // GetLastMonths months back. Example: with 2 and a current month of 5, dt
                        // is day 1 of month 3. The filter runs on each fetched page, so a page can
                        // yield fewer products than the page size.
                        if (_XMLFeederSettings.GetLastMonths > 0)
                        {
                            var firstDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                            var dt = firstDay.AddMonths(_XMLFeederSettings.GetLastMonths * -1);
                            filteredProducts = filteredProducts.Where(c => c.CreatedOnUtc >= dt).ToList();
                            if (_XMLFeederSettings.EnableLog)
                                MakeLog("Βρήκαμε στην σελίδα .." + filteredProducts.Count.ToString() + " προιοντα για παραγωγη βάση ημερομηνίας");
                        }

                        if (_XMLFeederSettings.EnableLog)
                            MakeLog("XMLFeeder Σελίδα .." + (pageIndex).ToString());


                        foreach (var _product in filteredProducts)
                        {
                            List<Product> productsToProcess = new List<Product>();

                            // Simple products are exported as they are, grouped products are
                            // replaced by their associated products in this store, and every other
                            // type is skipped without counting.
                            switch (_product.ProductType)
                            {
                                case ProductType.SimpleProduct:
                                    productsToProcess.Add(_product);
                                    break;
                                case ProductType.GroupedProduct:
                                    IList<Product> associatedProducts = _productService.GetAssociatedProductsAsync(_product.Id, store.Id).Result;
                                    productsToProcess.AddRange(associatedProducts);
                                    break;
                                default:
                                    continue;//Not supportable
                            }

                           
                            foreach (var product in productsToProcess)
                            {
                                if (_XMLFeederSettings.EnableLog)
                                    MakeLog("Start proccessing "+product.Id+" "+ product.Name);


                                // Every 50th product (counts 0, 50, 100, …) saves the running
                                // count as a persisted attribute, so progress can be read while
                                // the run is in progress.
                                if ((prodCounter) % 50 == 0)
                                {
                                    if (_XMLFeederSettings.EnableLog)
                                        MakeLog("XMLFeeder Ολοκληρώθηκαν " + (prodCounter).ToString() + " Μέχρι τώρα");
                                    _genericAttributeService.SaveAttributeAsync<int>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_COUNT, prodCounter).Wait();
                                }

                                prodCounter++;
                                // Call-for-price products are counted but produce no entry.
                                if (product.CallForPrice) continue;

                                // The break leaves only the inner loop; the remaining products of
                                // the page each hit this check again, and the set end flag then
                                // stops the page loop.
                                if (returnedItems > 0 && prodCounter > returnedItems)
                                {
                                    isTheEnd = true;
                                    break;
                                }

                                // MaxCount works like the demo limit; 0 disables it.
                                if (_XMLFeederSettings.MaxCount > 0 && prodCounter > _XMLFeederSettings.MaxCount)
                                {
                                    isTheEnd = true;
                                    break;
                                }

                                IList<ProductAttributeCombination> attributesCombinations;

                                // Attribute combinations are loaded only when colour attributes
                                // are selected; otherwise the product gets no colour entries and
                                // is written as a single plain entry.
                                if (SelectedColorAttributeIds.Count > 0)
                                    attributesCombinations = _productAttributeService.GetAllProductAttributeCombinationsAsync(product.Id).Result;
                                else
                                    attributesCombinations = null;

                                // When unavailable items are hidden, combinations with no stock
                                // are dropped before colour entries are built.
                                if (!_XMLFeederSettings.ShowNotAvailable)
                                {
                                    if (attributesCombinations != null && attributesCombinations.Count > 0)
                                        attributesCombinations = attributesCombinations.Where(c => c.StockQuantity > 0).ToList(); ;

                                }

                                // Holds one entry per colour value id found in the combinations;
                                // each entry becomes its own Product element.
                                var attributeLists = new List<ProductAttributeList>();
                                if (attributesCombinations != null && attributesCombinations.Count > 0)
                                {
                                    // Set by the colour pass of a combination and read by its size
                                    // pass; a combination with no colour value keeps the id from
                                    // the previous combination.
                                    var currentColorId = 0;
                                    try
                                    {
                                        foreach (var ac in attributesCombinations)
                                        {
                                            // Both the mappings and the chosen values are parsed
                                            // from the same combination XML so their ids can be
                                            // matched.
                                            IList<ProductAttributeMapping> combination = _productAttributeParser.ParseProductAttributeMappingsAsync(ac.AttributesXml).Result;
                                            IList<ProductAttributeValue> paValues = _productAttributeParser.ParseProductAttributeValuesAsync(ac.AttributesXml).Result;
                                            // Flags each mapping of this combination as colour or
                                            // size by its attribute id and copies the
                                            // combination's codes, picture and stock, so the value
                                            // loops can look them up by mapping id.
                                            var anonProductAttributeMappingIds = combination.Select(c => new
                                            {
                                                ProductAttributeId = c.ProductAttributeId,
                                                Id = c.Id,
                                                isColor = SelectedColorAttributeIds.Any(y => y == c.ProductAttributeId),
                                                isSize = SelectedSizeAttributeIds.Any(y => y == c.ProductAttributeId),
                                                Gtin = ac.Gtin,
                                                ManufacturerPartNumber = ac.ManufacturerPartNumber,
                                                OverriddenPrice = ac.OverriddenPrice,
                                                Sku = ac.Sku,
                                                PictureId = ac.PictureId,
                                                StockQuantity = ac.StockQuantity
                                            }).ToList();
                                            foreach (var paValue in paValues)
                                            {
                                                // First pass over values: a colour value creates its
                                                // entry on first sight, using the picture, SKU,
                                                // GTIN, MPN and stock of the first combination that
                                                // contains that colour, with the combination picture
                                                // preferred over the value picture. Later
                                                // combinations with the same colour only refresh the
                                                // name.
                                                if (anonProductAttributeMappingIds.Any(c => c.isColor && c.Id == paValue.ProductAttributeMappingId))
                                                {
                                                    currentColorId = paValue.Id;
                                                    ProductAttributeList colorAttribute = attributeLists.Find(c => c.ColorAttributeId == currentColorId);
                                                    if (colorAttribute == null)
                                                    {
                                                        var attributeProperties = anonProductAttributeMappingIds.Find(c => c.Id == paValue.ProductAttributeMappingId);
                                                        colorAttribute = new ProductAttributeList
                                                        {
                                                            ColorAttributeId = currentColorId,
                                                            ProductId = product.Id,
                                                            PictureId = attributeProperties.PictureId == 0 ? paValue.PictureId : attributeProperties.PictureId,
                                                            Sku = attributeProperties.Sku,
                                                            Gtin = attributeProperties.Gtin,
                                                            ManufacturerPartNumber = attributeProperties.ManufacturerPartNumber,
                                                            availability = attributeProperties.StockQuantity > 0 ? "Y" : "N",
                                                            Stock = attributeProperties.StockQuantity
                                                        };
                                                        attributeLists.Add(colorAttribute);
                                                    }
                                                    colorAttribute.ColorName = paValue.Name;
                                                    continue;
                                                }
                                            }

                                            // Second pass: each size value of this combination is
                                            // appended to the entry of the current colour; with no
                                            // such entry the size is ignored.
                                            foreach (var paValue in paValues)
                                            {
                                                if (anonProductAttributeMappingIds.Any(c => c.isSize && c.Id == paValue.ProductAttributeMappingId))
                                                {
                                                    ProductAttributeList colorAttribute = attributeLists.Find(c => c.ColorAttributeId == currentColorId);
                                                    if (colorAttribute != null)
                                                        colorAttribute.SizeNumbers.Add(paValue.Name);
                                                }
                                            }

                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Failures while reading attributes are logged with the
                                        // product id; entries built before the failure are still
                                        // exported.
                                        var log = _logger.InsertLogAsync(
                                                Nop.Core.Domain.Logging.LogLevel.Error,
                                                $"Attribute error on Product {product.Id}",
                                                ex.Message).Result;
                                    }
                                }


                                // Plain product id, used for the entry written when no colour
                                // entries exist.
                                string pluID = product.Id.ToString();


                                //manufacturer
                                IList<ProductManufacturer> productManufacturers = _manufacturerService.GetProductManufacturersByProductIdAsync(product.Id).Result;
                                string manufacturerName = string.Empty;
                                if (productManufacturers.Count > 0)
                                    manufacturerName = _manufacturerService.GetManufacturerByIdAsync(productManufacturers[0].ManufacturerId).Result.Name;


                                string manufacturerPartNumber = product.ManufacturerPartNumber;
                                string productTitle = product.Name;
                                string productISBN = product.Gtin;
                                // Product link is the store location followed by the product's SEO
                                // name.
                                string productUrl = string.Format("{0}{1}", _webHelper.GetStoreLocation(), await _urlRecordService.GetSeNameAsync(product));
                                string imageUrl = string.Empty;

                                bool ShowShipping;
                                // The shipping element is left out only when the flat cost,
                                // free-shipping threshold and product extra charge are all zero
                                // and the product is not marked free shipping.
                                if ((_XMLFeederSettings.FreeShippingCost == decimal.Zero) && (_XMLFeederSettings.ShippingCost == decimal.Zero) && (product.AdditionalShippingCharge == decimal.Zero) && !product.IsFreeShipping)
                                {
                                    ShowShipping = false;
                                }
                                else
                                {
                                    ShowShipping = true;
                                }
                                // Shipping cost is decided by steps that override each other in
                                // order: flat cost for products with no extra charge, the
                                // product's extra charge when set, zero when the base price
                                // exceeds a non-zero free-shipping threshold, flat cost again when
                                // there is no threshold and no extra charge, and zero for
                                // free-shipping or downloadable products. Example: flat 3,
                                // threshold 50, price 60 gives 0; price 30 gives 3; price 30 with
                                // extra charge 5 gives 5.
                                decimal ShippingCosts = 0.0M;
                                //Setting Free Shipping 
                                if (_XMLFeederSettings.ShippingCost != Decimal.Zero && !product.IsFreeShipping && product.AdditionalShippingCharge == Decimal.Zero) ShippingCosts = _XMLFeederSettings.ShippingCost;    //Shipping Set to Config
                                if (product.AdditionalShippingCharge != Decimal.Zero || (product.AdditionalShippingCharge != Decimal.Zero && _XMLFeederSettings.ShippingCost == Decimal.Zero)) ShippingCosts = product.AdditionalShippingCharge;   // Shipping set to Product
                                if (product.Price > _XMLFeederSettings.FreeShippingCost && _XMLFeederSettings.FreeShippingCost != decimal.Zero) ShippingCosts = 0.0M; // Final Check if shippingCost result overlimit.
                                if (_XMLFeederSettings.FreeShippingCost == decimal.Zero && _XMLFeederSettings.ShippingCost != Decimal.Zero && product.AdditionalShippingCharge == decimal.Zero) ShippingCosts = _XMLFeederSettings.ShippingCost; // No Free Shipping.
                                                                                                                                                                                                                                         //if product has IsFreeShipping or isDownloadable
                                if (product.IsFreeShipping || product.IsDownload) ShippingCosts = 0;
                                // Converted into the feed currency before tax is applied at write
                                // time.
                                ShippingCosts = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(ShippingCosts, usedCurrency);

                                string description = product.ShortDescription;

                                string fullDescription = "";
                                // Full description is converted from HTML and cleaned only when it
                                // will be exported.
                                if (_XMLFeederSettings.ExportFullDescription)
                                {
                                    fullDescription = RemoveSpecChars(HtmlToPlainText(product.FullDescription));
                                }
                                //Παραγωγή τιμών
                                string gtin = product.Gtin;


                                // One price string per product; every colour entry of the product
                                // uses this same value.
                                string price = GetPrice(product,product.Price,usedCurrency).Result;

                                //availability flag Y or N
                                string availability = product.StockQuantity > 0 ? "Y" : "N";

                                //Αvailable Days in INT Id
                                int availabilityInDaysId = product.DeliveryDateId;
                                // Starts with the configured in-stock label and takes the delivery
                                // date name instead when the product has a delivery date that the
                                // lookup finds.
                                string availabilityInDays = _XMLFeederSettings.AvailableStockName;

                                if (availabilityInDaysId != 0)  //if we have a value 
                                {
                                    availabilityInDays = _dateRangeService.GetDeliveryDateByIdAsync(availabilityInDaysId).Result?.Name ?? availabilityInDays;
                                }


                                // Kept when categories are skipped or the product has no category
                                // mapping.
                                string categorization = "no category";
                                if (String.IsNullOrEmpty(description))
                                {
                                    description = product.Name;
                                }
                                // Uses only the first category mapping and joins its breadcrumb
                                // with ">", trimming the trailing separator, e.g. "Men>Shoes".
                                if (!_XMLFeederSettings.SkipCategories)
                                {
                                    var productCategories = _categoryService.GetProductCategoriesByProductIdAsync(product.Id).Result;
                                    if (productCategories.Count > 0)
                                    {

                                        Category firstCategory = _categoryService.GetCategoryByIdAsync(productCategories[0].CategoryId).Result;
                                        var sb = new StringBuilder();
                                        var breadcrump = GetCategoryBreadCrumb(firstCategory);
                                        foreach (Category cat in breadcrump)
                                        {

                                            sb.AppendFormat("{0}>", cat.Name);
                                        }
                                        if (sb.Length > 0)
                                            sb.Length -= 1;
                                        categorization = sb.ToString();
                                    }
                                }
                                // All text fields go through the XML cleaning before writing; the
                                // description has its HTML tags stripped first.
                                productTitle = RemoveSpecChars(productTitle);
                                manufacturerPartNumber = RemoveSpecChars(manufacturerPartNumber);
                                description = RemoveSpecChars(_htmlFormatter.StripTags(description));
                                categorization = RemoveSpecChars(categorization);
                                // All pictures of the product are fetched once here for the
                                // alt-text matching inside the colour loop.
                                IList<Picture> totalPictures = _pictureService.GetPicturesByProductIdAsync(product.Id).Result;
                                // Writes one Product element per colour entry, but only for
                                // entries whose first combination had stock.
                                foreach (ProductAttributeList item in attributeLists)
                                {

                                    if (item.availability == "Y")
                                    {


                                        writer.WriteStartElement("Product");
                                        // Colour entries use their own id instead of the product
                                        // id, so each colour is a separate item in the feed.
                                        writer.WriteElementString("id", item.UniqueId);
                                        writer.WriteStartElement("name");
                                        // The colour name is appended to the title, so "T-shirt"
                                        // in Red becomes "T-shirt Red".
                                        writer.WriteCData(productTitle + " " + item.ColorName);
                                        writer.WriteEndElement();
                                        if (_XMLFeederSettings.ExportFullDescription)
                                        {
                                            writer.WriteStartElement("FullDescription");
                                            writer.WriteCData(fullDescription);
                                            writer.WriteEndElement();
                                        }
                                        writer.WriteStartElement("Description");
                                        writer.WriteCData(description);
                                        writer.WriteEndElement();
                                        writer.WriteStartElement("link");
                                        writer.WriteCData(productUrl);
                                        writer.WriteEndElement();
                                        // Remembers the attribute picture id so the alt-text
                                        // matching below does not repeat it as an additional
                                        // image.
                                        int firstPicture = 0;
                                        // A colour entry with its own picture uses that picture as
                                        // the main image; if the URL lookup fails the element is
                                        // still written, empty.
                                        if (item.PictureId > 0)
                                        {
                                            try
                                            {
                                                imageUrl = _pictureService.GetPictureUrlAsync(item.PictureId, _XMLFeederSettings.ProductPictureSize).Result;
                                                firstPicture = item.PictureId;
                                            }
                                            catch (Exception)
                                            {
                                                MakeLog("Error on Getting Image from attribute XML Feeder Product id-attribute = " + item.UniqueId);
                                                imageUrl = "";
                                            }
                                            writer.WriteStartElement("image");
                                            writer.WriteCData(imageUrl);
                                            writer.WriteEndElement();
                                        }
                                        else if (item.PictureId == 0 && !_XMLFeederSettings.GetPicturesByAltitudeName)
                                        {
                              
                                            // Without an attribute picture and without alt
                                            // matching, the product's first picture is the image,
                                            // or an empty image element when the product has none.
                                            IList<Picture> attributePictures = _pictureService.GetPicturesByProductIdAsync(product.Id).Result;
                                            if (attributePictures.Count > 0)
                                            {
                                                try
                                                {
                                                    imageUrl = _pictureService.GetPictureUrlAsync(attributePictures[0].Id, _XMLFeederSettings.ProductPictureSize).Result;
                                                }
                                                catch (Exception)
                                                {
                                                    MakeLog("Error on Getting Image XML Feeder Product id = " + product.Id.ToString());
                                                    imageUrl = "";
                                                }
                                                writer.WriteStartElement("image");
                                                writer.WriteCData(imageUrl);
                                                writer.WriteEndElement();

                                                attributePictures.Remove(attributePictures[0]);

                                            }
                                            else
                                            {
                                                imageUrl = "";
                                                writer.WriteStartElement("image");
                                                writer.WriteCData(imageUrl);
                                                writer.WriteEndElement();
                                            }

                                        }
                                        // With alt matching, every product picture whose alt text
                                        // contains the colour name, ignoring case, is written as
                                        // an additional image, skipping the main attribute
                                        // picture. Example: colour "Red" matches alt "red shoe
                                        // front". When nothing matches and there is no attribute
                                        // picture, an empty image element is written.
                                        if (_XMLFeederSettings.GetPicturesByAltitudeName)
                                        {
                                            List<Picture> totalColorPictures = totalPictures.Where(c => c.AltAttribute != null).Where(c => c.AltAttribute.Contains(item.ColorName, StringComparison.CurrentCultureIgnoreCase)).ToList();

                                            if(totalColorPictures.Count >0)
                                            {
                                                foreach(Picture pics in totalColorPictures)
                                                {
                                                    if(firstPicture!= pics.Id)
                                                    {
                                                        try
                                                        {
                                                            imageUrl = _pictureService.GetPictureUrlAsync(pics.Id, _XMLFeederSettings.ProductPictureSize).Result;
                                                        }
                                                        catch (Exception)
                                                        {
                                                            MakeLog("Error on Getting additional Images XML Feeder Product id = " + product.Id.ToString());
                                                            imageUrl = "-";
                                                        }
                                                        writer.WriteStartElement("additional_imageurl");
                                                        writer.WriteCData(imageUrl);
                                                        writer.WriteEndElement();
                                                    }
                                                       
                                                }
                                            }
                                            else if (item.PictureId == 0)
                                            {
                                                imageUrl = "";
                                                writer.WriteStartElement("image");
                                                writer.WriteCData(imageUrl);
                                                writer.WriteEndElement();
                                            }
                                        }

                                        writer.WriteStartElement("category");
                                        writer.WriteCData(categorization);
                                        writer.WriteEndElement();
                                       
                                        // Colour and size list come from the entry; the size
                                        // string format is decided by GetSizes.
                                        writer.WriteElementString("Color", item.ColorName);
                                        writer.WriteElementString("Sizes", item.GetSizes());

                                        writer.WriteElementString("price", price);

                                        if (!String.IsNullOrWhiteSpace(manufacturerPartNumber)) writer.WriteElementString("mpn", manufacturerPartNumber);
                                        // Weight is written only when positive, with at most two
                                        // decimals and a "Kg" suffix, e.g. 1.5 becomes "1.5Kg".
                                        if (product.Weight > decimal.Zero) writer.WriteElementString("Weight", product.Weight.ToString("0.##") + "Kg");
                                        if (!String.IsNullOrEmpty(manufacturerName)) writer.WriteElementString("manufacturer", manufacturerName);
                                        if (!String.IsNullOrEmpty(productISBN)) writer.WriteElementString("GTIN", productISBN);                                       
                                        if (!String.IsNullOrEmpty(product.Sku)) writer.WriteElementString("SKU", product.Sku);

                                        // Stock flag and quantity come from the colour entry, not
                                        // from the product totals.
                                        writer.WriteElementString("instock", item.availability);
                                        writer.WriteElementString("stock", item.Stock.ToString());
                                        writer.WriteElementString("availability", item.availability == "N" ? _XMLFeederSettings.AvailableNameOnNoStock : availabilityInDays);

                                        // The shipping cost goes through the tax service for the
                                        // first customer, is rounded to two decimals and given a
                                        // dot; a zero cost is written as "0.0".
                                        if (ShowShipping)
                                        {
                                            if (ShippingCosts != decimal.Zero)
                                            {
                                                var _sPirce = _taxService.GetShippingPriceAsync(ShippingCosts, _customer).Result.Item1;
                                                string _sPrice = Math.Round(_sPirce, 2).ToString().Replace(",", ".");
                                                writer.WriteElementString("shipping_cost", _sPrice);
                                            }
                                            else
                                            {
                                                writer.WriteElementString("shipping_cost", "0.0");
                                            }
                                        }

                                        writer.WriteEndElement();
                                    }
                                }
                                //Καθαρή Προιόντα Χωρίς τις διαφοροποιήσεις (κυρίως τρέχει αν δέν έχει εμφανιστέι προϊον με το χρώμα)
                                if (_XMLFeederSettings.ShowNotAvailable || (!_XMLFeederSettings.ShowNotAvailable && availability == "Y"))
                                {
                                    if (attributeLists.Count == 0)
                                    {
                                        writer.WriteStartElement("Product");
                                        writer.WriteElementString("id", pluID);
                                        writer.WriteStartElement("name");
                                        writer.WriteCData(productTitle);
                                        writer.WriteEndElement();
                                        if (_XMLFeederSettings.ExportFullDescription)
                                        {
                                            writer.WriteStartElement("FullDescription");
                                            writer.WriteCData(fullDescription);
                                            writer.WriteEndElement();
                                        }
                                        writer.WriteStartElement("Description");
                                        writer.WriteCData(description);
                                        writer.WriteEndElement();
                                        writer.WriteStartElement("link");
                                        writer.WriteCData(productUrl);
                                        writer.WriteEndElement();
                                        // For plain entries the first picture is the main image
                                        // and every other picture becomes an additional image; a
                                        // failed additional lookup writes "-".
                                        IList<Picture> pictures = _pictureService.GetPicturesByProductIdAsync(product.Id).Result;
                                        if (pictures.Count > 0)
                                        {
                                            try
                                            {
                                                imageUrl = _pictureService.GetPictureUrlAsync(pictures[0].Id, _XMLFeederSettings.ProductPictureSize).Result;
                                            }
                                            catch (Exception)
                                            {
                                                MakeLog("Error on Getting Image XML Feeder Product id = " + product.Id.ToString());
                                                imageUrl = "";
                                            }
                                            writer.WriteStartElement("image");
                                            writer.WriteCData(imageUrl);
                                            writer.WriteEndElement();

                                            pictures.Remove(pictures[0]);

                                            foreach (Picture pics in pictures)
                                            {
                                                try
                                                {
                                                    imageUrl = _pictureService.GetPictureUrlAsync(pics.Id, _XMLFeederSettings.ProductPictureSize).Result;
                                                }
                                                catch (Exception)
                                                {
                                                    MakeLog("Error on Getting additional Images XML Feeder Product id = " + product.Id.ToString());
                                                    imageUrl = "-";
                                                }
                                                writer.WriteStartElement("additional_imageurl");
                                                writer.WriteCData(imageUrl);
                                                writer.WriteEndElement();
                                            }

                                        }
                                        else
                                        {
                                            imageUrl = "";
                                            writer.WriteStartElement("image");
                                            writer.WriteCData(imageUrl);
                                            writer.WriteEndElement();
                                        }

                                        writer.WriteStartElement("category");
                                        writer.WriteCData(categorization);
                                        writer.WriteEndElement();

                                        writer.WriteElementString("price", price);

                                        if (!String.IsNullOrWhiteSpace(manufacturerPartNumber)) writer.WriteElementString("mpn", manufacturerPartNumber);
                                        if (product.Weight > decimal.Zero) writer.WriteElementString("Weight", product.Weight.ToString("0.##") + "Kg");
                                        if (!String.IsNullOrEmpty(manufacturerName)) writer.WriteElementString("manufacturer", manufacturerName);
                                        if (!String.IsNullOrEmpty(productISBN)) writer.WriteElementString("GTIN", productISBN);
                                        if (!String.IsNullOrEmpty(product.Sku)) writer.WriteElementString("SKU", product.Sku);

                                        // Plain entries take stock from the product itself; the
                                        // out-of-stock label replaces the availability text when
                                        // the flag is "N".
                                        writer.WriteElementString("instock", availability);
                                        writer.WriteElementString("stock", product.StockQuantity.ToString());
                                        writer.WriteElementString("availability", availability == "N" ? _XMLFeederSettings.AvailableNameOnNoStock : availabilityInDays);

                                        // Same shipping formatting as for colour entries.
                                        if (ShowShipping)
                                        {
                                            if (ShippingCosts != decimal.Zero)
                                            {
                                                var _sPirce = _taxService.GetShippingPriceAsync(ShippingCosts, _customer).Result.Item1;
                                                string _sPrice = Math.Round(_sPirce, 2).ToString().Replace(",", ".");
                                                writer.WriteElementString("shipping_cost", _sPrice);
                                            }
                                            else
                                            {
                                                writer.WriteElementString("shipping_cost", "0.0");
                                            }
                                        }
                                        writer.WriteEndElement();
                                    }
                                }
                            }
                        }
                    } while (!isTheEnd);

                    // Closes Products and the store root, logs the total count and start and end
                    // times, saves the count, clears the running flag and records the finish time,
                    // all before the writer is disposed.
                    writer.WriteEndElement(); //.Products
                    writer.WriteEndElement(); //.Store
                    writer.WriteEndDocument();
                    MakeLog($"To Αρχείο XMLFeed ολοκληρώθηκε με { prodCounter.ToString() } Προιόντα στο σύνολο , Start : {_xmlFeeder.Started} , End {DateTime.Now}");
                    _genericAttributeService.SaveAttributeAsync<int>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_COUNT, prodCounter).Wait();
                    _genericAttributeService.SaveAttributeAsync<bool>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_NAME, false).Wait();
                    _genericAttributeService.SaveAttributeAsync<DateTime>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_DATE, DateTime.Now).Wait();
                }
            }
            catch (Exception ex)
            {
                // On any failure the count reached and the error message are logged, the running
                // flag is cleared so the next run can start, and the exception is rethrown so no
                // file gets written.
                MakeLog($"To Αρχείο XMLFeed δεν ολοκληρώθηκε με { prodCounter.ToString() } Προιόντα στο σύνολο ," +
                    $" Start : {_xmlFeeder.Started} , End {DateTime.Now}" + " --  "+ex.Message);
                _genericAttributeService.SaveAttributeAsync<bool>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_NAME, false).Wait();
                throw;
            }
        }

        private void MakeLog(String msg)
        {
            // Logs at information level with the message prefixed in the short text and unprefixed
            // in the full text, blocking until the insert finishes.
            _logger.InsertLogAsync(Nop.Core.Domain.Logging.LogLevel.Information, "XMLFeeder Service " + msg, msg, null).Wait();
        }
        /// <summary>
        /// Install plugin
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public override async Task InstallAsync()
        {
            // The working language at install time picks the default stock labels: "en-US" gets
            // English labels, any other culture gets the non-English ones.
            string systemLanguage = _workContext.GetWorkingLanguageAsync().Result.LanguageCulture;
            // Default settings saved at install: demo activation code, 350 px pictures, zero
            // shipping values, page size 1000, no limits, logging off, and analytics script
            // templates whose brace placeholders are left as written.
            var settings = new XMLFeederSettings
            {
                ProductPictureSize = 350,
                ActivationCode = "demo",
                FreeShippingCost = decimal.Zero,
                CashOnDeliveryCost = decimal.Zero,
                ShippingCost = decimal.Zero,
                AvailableNameOnNoStock = systemLanguage != "en-US" ? "Χωρίς Διαθεσιμότητα" : "Out of stock",
                AvailableStockName = systemLanguage != "en-US" ? "Άμεση Παραλαβή" : "In stock",
                StaticFileName = "XMLFeeder-products.xml",
                ShowNotAvailable = false,
                ExportFullDescription = false,
                GetPicturesByAltitudeName = false,
                GetLastMonths = 0,
                PageSize = 1000,
                EnableLog = false,
                MaxCount = 0,
                SkipCategories = false,
                EnableSkroutzAnalytics = false,
                JSmainScript = "<script>(function(a,b,c,d,e,f,g){a['SkroutzAnalyticsObject']=e;a[e]= a[e] || function(){(a[e].q = a[e].q || []).push(arguments);};f=b.createElement(c);f.async=true;f.src=d;g=b.getElementsByTagName(c)[0];g.parentNode.insertBefore(f,g);})(window,document,'script','https://analytics.skroutz.gr/analytics.min.js','skroutz_analytics');skroutz_analytics('session', 'connect', 'SA-XXXX-YYYY');</script>",
                TrackingOrderScript = "<script>  skroutz_analytics('ecommerce', 'addOrder', {    order_id:      '{ORDERID}',    revenue:       '{REVENUE}',    shipping:      '{SHIPPING}',    tax:           '{TAX}',    paid_by:       '{PAYBY}',    paid_by_descr: '{PAYDESCRIPTION}'  });</script>",
                TrackingItems = "<script>  skroutz_analytics('ecommerce', 'addItem', {    order_id:   '{ORDERID}',    product_id: '{PRODUCTID}',    name:       '{PRODUCTNAME}',    price:      '{PRICE}',    quantity:   '{QUANTITY}'  });</script>"
            };
            await _settingService.SaveSettingAsync(settings);

            // Finds the id of the language with culture "el-GR"; -1 means it is not installed and
            // only the default texts are added.
            IList<Language> allLanguages = await _languageService.GetAllLanguagesAsync();
            var greekLang = -1;
            foreach (Language item in allLanguages)
            {
                if (item.LanguageCulture == "el-GR")
                {
                    greekLang = item.Id;
                    break;
                }
            }

            // Default texts are added without a language id; the block below then overwrites the
            // same keys for the el-GR language only.
            await _localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>
            {         
                ["Plugins.Feed.XMLFeeder.Body"] = "<br/><h4>Give the right values to [Free Shipping Cost] and [Shipping Cost],If you give 0 Values it will hidden the shipping Value. </h4>",
                ["Plugins.Feed.XMLFeeder.Store"] = "Store",
                ["Plugins.Feed.XMLFeeder.Store.Hint"] = "Select the stores gona pruduce the feed Files.",
                ["Plugins.Feed.XMLFeeder.StaticFilePath"] = "Location of XML File (Static)",
                ["Plugins.Feed.XMLFeeder.StaticFilePath.Hint"] = "Give this Location to XMLFeeder",
                ["Plugins.Feed.XMLFeeder.ClickHere"] = "Click Here",
                ["Plugins.Feed.XMLFeeder.Currency"] = "Currency",
                ["Plugins.Feed.XMLFeeder.Currency.Hint"] = "Select The Currency of produced XML file.",
                ["Plugins.Feed.XMLFeeder.Generate"] = "Create XML File",
                ["Plugins.Feed.XMLFeeder.SuccessResult"] = "The File Was Created",
                ["Plugins.Feed.XMLFeeder.ActivationCode"] = "Activation Code",
                ["Plugins.Feed.XMLFeeder.ActivationCode.Hint"] = "Pleace Provide Valid Activation Code otherwise contact with +305550100000 or +305550100001",
                ["Plugins.Feed.XMLFeeder.TaskEnabled"] = "Auto Generate XML File",
                ["Plugins.Feed.XMLFeeder.TaskEnabled.Hint"] = "Click Here to enable Auto XML File Generation.",
                ["Plugins.Feed.XMLFeeder.GenerateStaticFileEachMinutes"] = "Period in Minutes",
                ["Plugins.Feed.XMLFeeder.GenerateStaticFileEachMinutes.Hint"] = "Set The Minutes.",
                ["Plugins.Feed.XMLFeeder.TaskRestart"] = "If you change the Minutes of the Task Please Make restart of the applacation",
                ["Plugins.Feed.XMLFeeder.ImageSize"] = "Image Size",
                ["Plugins.Feed.XMLFeeder.FreeShippingCost"] = "Free Deliver After",
                ["Plugins.Feed.XMLFeeder.ShippingCost"] = "Delivery Cost",
                ["Plugins.Feed.XMLFeeder.CashOnDeliveryCost"] = "COD Cost",
                ["Plugins.Feed.XMLFeeder.AvailableNameOnNoStock"] = "Out Of Stock Label",
                ["Plugins.Feed.XMLFeeder.AvailableNameOnNoStock.Hint"] = "When we dont have available in stock the product what label its gonna Use",
                ["Plugins.Feed.XMLFeeder.AvailableStockName"] = "In Stock Label",
                ["Plugins.Feed.XMLFeeder.AvailableStockName.Hint"] = "When we have available in stock the product what label its gonna Use",
                ["Plugins.Feed.XMLFeeder.Categories"]= "Categories",
                ["Plugins.Feed.XMLFeeder.Categories.Hint"] = "Select what categories will iterate , leave black to iterate all them.",
                ["Plugins.Feed.XMLFeeder.ColorAttribute"] = "Color",
                ["Plugins.Feed.XMLFeeder.ColorAttribute.Hint"] = "Pick up The Color Attributes , if leave black no colors will be analyze",
                ["Plugins.Feed.XMLFeeder.SizeAttribute"] = "Size",
                ["Plugins.Feed.XMLFeeder.SizeAttribute.Hint"] = "Pick up The Sizes Attributes , if leave black no sizes will be analyze",
                ["Plugins.Feed.XMLFeeder.FreeShippingCost.Hint"] = "if the product price is after this value the shipping cost will be cleared ,but if we have extra shipping cost on the product this cost will overide this value ",
                ["Plugins.Feed.XMLFeeder.ShippingCost.Hint"] = "Give Shipping Cost for all the products that they dont have shipping cost Price , leave blank if you are sendit whith out cost",
                ["Plugins.Feed.XMLFeeder.CashOnDeliveryCost.Hint"] = "COD Cost for all the products (For Future Use)",
                ["Plugins.Feed.XMLFeeder.ShowNotAvailable"] = "Not Available",
                ["Plugins.Feed.XMLFeeder.ShowNotAvailable.Hint"] = "Select if you want to include not available products in the xml.",
                ["Plugins.Feed.XMLFeeder.ReverseCategorySelection"] = "Reverse category selection",
                ["Plugins.Feed.XMLFeeder.ReverseCategorySelection.Hint"] = "Reverse the category selection for exporting to XML.",

                ["Plugins.Feed.XMLFeeder.ExportFullDescription"] = "Export FullDescription",
                ["Plugins.Feed.XMLFeeder.ExportFullDescription.Hint"] = "Enable this to export fulldescription in xml",

                ["Plugins.Feed.XMLFeeder.EnableSkroutzAnalytics"] = "Enable Skroutz Analytics",
                ["Plugins.Feed.XMLFeeder.EnableSkroutzAnalytics.Hint"] = "Enable this to inject analytics JS scripts",

                ["Plugins.Feed.XMLFeeder.JSmainScript"] = "Tracking Code JS Snippet",
                ["Plugins.Feed.XMLFeeder.JSmainScript.Hint"] = "The following snippet just before closing either the <head> or <body> section in all of your website template pages.",

                ["Plugins.Feed.XMLFeeder.TrackingOrderScript"] = "Tracking an Order",
                ["Plugins.Feed.XMLFeeder.TrackingItems"] = "Tracking Items",
                ["Plugins.Feed.XMLFeeder.GetPicturesByAltitudeName"] = "Get Pictures By Altitude Name",

                ["Plugins.Feed.XMLFeeder.GetLastMonths"] = "Get Last Month",
                ["Plugins.Feed.XMLFeeder.GetLastMonths.Hint"] = "Get only products that is created this last months , set to 0 to get all months "



            });

            // Runs only when the el-GR language exists, and after the default texts so its values
            // replace them for that language.
            if (greekLang > 0)
            {
                await _localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>
                {
                    ["Plugins.Feed.XMLFeeder.Body"] = "<br/><h4>Δώστε απαραίτητα τιμές στα πεδία[Δωρρεάν Μεταφορά μετά απο] και [Καθορισμένο κόστος μεταφοράς],Αν δώστε μηδενικές τιμές στα παραπάνω δεν θα εμφανίζεται το κόστος αποστολής.</h4>",
                    ["Plugins.Feed.XMLFeeder.Store"] = "Κατάστημα",
                    ["Plugins.Feed.XMLFeeder.Store.Hint"] = "Διαλέξτε για ποιά καταστήματα θα παράγοντε τα αρχεία.",
                    ["Plugins.Feed.XMLFeeder.StaticFilePath"] = "Μονοπάτι παραγόμενου αρχείου (Στατικο)",
                    ["Plugins.Feed.XMLFeeder.StaticFilePath.Hint"] = "Το μονοπάτι παραγόμενου αρχείου. Είναι στατικό μονοπάτι για το κατάστημα σας που θα μοιράζεται με την υπηρεσία του XMLFeeder.",
                    ["Plugins.Feed.XMLFeeder.ClickHere"] = "Κάντε κλίκ",
                    ["Plugins.Feed.XMLFeeder.Currency"] = "Νόμισμα",
                    ["Plugins.Feed.XMLFeeder.Currency.Hint"] = "Διαλέξτε το νόμισμα για την εξαγωγή του αρχείου.",
                    ["Plugins.Feed.XMLFeeder.Generate"] = "Δημιουργία Αρχείου",
                    ["Plugins.Feed.XMLFeeder.SuccessResult"] = "Το αρχείο για το XMLFeeder δημιουργήθηκε",
                    ["Plugins.Feed.XMLFeeder.ActivationCode"] = "Κωδικός Ενεργοποίησης",
                    ["Plugins.Feed.XMLFeeder.ActivationCode.Hint"] = "Παρακαλώ εισάγετε τον κωδικός ενεργοποίησης για να λειτουργήσει η υπηρεσία/n Αν δεν διαθέτετε κωδικό καλέστε 5550100000",
                    ["Plugins.Feed.XMLFeeder.TaskEnabled"] = "Αυτόματη Παραγωγή Αρχείου",
                    ["Plugins.Feed.XMLFeeder.TaskEnabled.Hint"] = "Κάντε Κλικ εδώ αν θέλετε να παράγετε αυτόματα το αρχείο κάθε x Λεπτά.",
                    ["Plugins.Feed.XMLFeeder.GenerateStaticFileEachMinutes"] = "Η περιοδός σε Λεπτά",
                    ["Plugins.Feed.XMLFeeder.GenerateStaticFileEachMinutes.Hint"] = "Όρισε τα λεπτά για την παραγωγή του αρχείου.",
                    ["Plugins.Feed.XMLFeeder.TaskRestart"] = "Αν αλλάξατε τον χρόνο δημιουργίας του αρχείου (παρακαλώ κάντε Restart την εφαρμογή)",
                    ["Plugins.Feed.XMLFeeder.ImageSize"] = "Μέγεθος της εικόνας προς δημιουργία",
                    ["Plugins.Feed.XMLFeeder.FreeShippingCost"] = "Δωρρεάν Μεταφορά μετά απο",
                    ["Plugins.Feed.XMLFeeder.ShippingCost"] = "Καθορισμένο κόστος μεταφοράς",
                    ["Plugins.Feed.XMLFeeder.CashOnDeliveryCost"] = "Κόστος Αντικαταβολής",
                    ["Plugins.Feed.XMLFeeder.AvailableNameOnNoStock"] = "Εκτός Stock Ετικέτα",
                    ["Plugins.Feed.XMLFeeder.AvailableNameOnNoStock.Hint"] = "Όταν δεν θα υπάρχει σε διαθεσιμότητα (stock) ένα προϊόν πώς θέλετε να εμφανίζετε στο Feed",
                    ["Plugins.Feed.XMLFeeder.AvailableStockName"] = "Ετικέτα Διαθεσιμότητας",
                    ["Plugins.Feed.XMLFeeder.AvailableStockName.Hint"] = "Όταν υπάρχει σε διαθεσιμότητα (stock) ένα προϊόν πώς θέλετε να εμφανίζετε στο Feed",
                    ["Plugins.Feed.XMLFeeder.Categories"] = "Κατηγορίες",
                    ["Plugins.Feed.XMLFeeder.Categories.Hint"] = "Διαλέξτε το ποιές κατηγορίες θα γίνονται εξαγωγή , αν το αφήστε κενο θα παίρνει όλες τις κατηγορίες.",
                    ["Plugins.Feed.XMLFeeder.ColorAttribute"] = "Χρώμα",
                    ["Plugins.Feed.XMLFeeder.ColorAttribute.Hint"] = "Διαλέξτε τις ιδιότητες του χρώματος , αν το αφήσετε κενό θα απενεργοποιήθει η δυνατότητα ανάλυσης χρώματος (για να είναι ορατή η ιδιότητα θα πρέπει στο είδος να υπάρχουνε συνδιασμοί χρωμάτων με μεγεθών)",
                    ["Plugins.Feed.XMLFeeder.SizeAttribute"] = "Μέγεθος",
                    ["Plugins.Feed.XMLFeeder.SizeAttribute.Hint"] = "Διαλέξτε τις ιδιότητες του μεγέθους , αν το αφήσετε κενό θα απενεργοποιήθει η δυνατότητα ανάλυσης μεγέθους",
                    ["Plugins.Feed.XMLFeeder.FreeShippingCost.Hint"] = "Μετά από ποιό ποσό δεν θα χρεώνετε η αποστολή (Αυτή η τιμή θα αντικατασταθεί αν τα προϊόντα έχουνε κόστος μεταφοράς και θα μηδενιζει αυτόματα όταν το προϊόν έχει FreeShipping ενεργό)",
                    ["Plugins.Feed.XMLFeeder.ShippingCost.Hint"] = "Δώστε ένα προκαθορισμένο κόστος μεταφοράς (Θα ισχύει για όλα τα προιόντα) , δώστε 0 για δωρρεάν πάντα απο το πρώτο λεπτό ή αν υπάρχει κόστος μεταφοράς στο προϊόν θα πάρει εκείνο",
                    ["Plugins.Feed.XMLFeeder.CashOnDeliveryCost.Hint"] = "Εφάπαξ Κόστος Αντικαταβολής , αν δεν έχετε κόστος αντικαταβολής αφήστετο 0 για δωρρεάν",
                    ["Plugins.Feed.XMLFeeder.ShowNotAvailable"] = "Μη Διαθέσιμα",
                    ["Plugins.Feed.XMLFeeder.ShowNotAvailable.Hint"] = "Διαλέξτε αν θα περιλαμβάνονται στην λίστα τα μη διαθέσιμα προϊόντα.",
                    ["Plugins.Feed.XMLFeeder.ReverseCategorySelection"] = "Αναστροφή επιλογής κατηγοριών",
                    ["Plugins.Feed.XMLFeeder.ReverseCategorySelection.Hint"] = "Μόνο οι κατηγοριές που ΔΕΝ θα βρίσκονται στην λίστα των κατηγοριών θα εξάγονται στο XML.",
                    ["Plugins.Feed.XMLFeeder.ExportFullDescription"] = "Πλήρη Περιγραφή",
                    ["Plugins.Feed.XMLFeeder.ExportFullDescription.Hint"] = "Εξαγωγή της πλήρης περιγραφής στο αρχείο XML",

                    ["Plugins.Feed.XMLFeeder.EnableSkroutzAnalytics"] = "Ενεργοποίηση του Skroutz Analytics",
                    ["Plugins.Feed.XMLFeeder.EnableSkroutzAnalytics.Hint"] = "Enable this to inject analytics JS scripts",

                    ["Plugins.Feed.XMLFeeder.JSmainScript"] = "Tracking Code JS Snippet",
                    ["Plugins.Feed.XMLFeeder.JSmainScript.Hint"] = "The following snippet just before closing either the <head> or <body> section in all of your website template pages.",

                    ["Plugins.Feed.XMLFeeder.TrackingOrderScript"] = "Tracking an Order",
                    ["Plugins.Feed.XMLFeeder.TrackingItems"] = "Tracking Items",
                    ["Plugins.Feed.XMLFeeder.GetPicturesByAltitudeName"] = "Φωτογραφίες απο περιγραφή",
                    ["Plugins.Feed.XMLFeeder.GetPicturesByAltitudeName.Hint"] = "Θα ψάχνει στις περιγραφές των ALT για να φέρει όλες τις εικόνες ανα χαρακτηριστικό *Αφορά μονο προϊόντα με χαρακτηριστικά",
                    ["Plugins.Feed.XMLFeeder.GetLastMonths"] = "Πάρε τους Τελ.Μήνες",
                    ["Plugins.Feed.XMLFeeder.GetLastMonths.Hint"] = "Θα πάρει μόνο τους τελευταίους μήνες που ορίζεται ώς δημιουργία του είδους , βάλτε 0 για όλα τα είδη"

                }, greekLang);
            }


            // Creates the generation task only when none exists, disabled and set to run every
            // 86400 seconds without stopping on error; the type string must match the one
            // FindScheduledTask searches for.
            var task = FindScheduledTask();
            if (task == null)
            {
                task = new ScheduleTask
                {
                    Name = "XMLFeeder XML Feed",
                    Seconds = 24 * 60 * 60,
                    Type = "Nop.Plugin.Feed.XMLFeeder.StaticFileGenerationTask",
                    Enabled = false,
                    StopOnError = false
                };
                await _scheduleTaskService.InsertTaskAsync(task);
            }

            await base.InstallAsync();  
        }

        /// <summary>
        /// Uninstall plugin
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public override async Task UninstallAsync()
        {
            // Removes the scheduled task, the plugin settings and every locale resource whose key
            // starts with the plugin prefix, then runs the base uninstall.
            var task = FindScheduledTask();
            await _scheduleTaskService.DeleteTaskAsync(task);
            await _settingService.DeleteSettingAsync<XMLFeederSettings>();

            //locales
            await _localizationService.DeleteLocaleResourcesAsync("Plugins.Feed.XMLFeeder");

            await base.UninstallAsync();
        }

        /// <summary>
        /// Generate static file for feed
        /// </summary>
        /// <param name="store">Store</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task GenerateStaticFile(Store store)
        {
            // A store is required because its id names the output file and filters the products.
            if (store == null)
                throw new ArgumentNullException(nameof(store));

            // Writes to "files/exportimport" under the web root with the store id as prefix, e.g.
            // store 1 and name "XMLFeeder-products.xml" gives "1-XMLFeeder-products.xml";
            // File.WriteAllBytes does not create folders, so the folder must already exist.
            string filePath = Path.Combine(_hostingEnvironment.WebRootPath, "files", "exportimport", $"{store.Id}-{_XMLFeederSettings.StaticFileName}");
            // The feed is built in memory so the file is replaced only after generation finishes;
            // an early return because a run is active leaves the stream empty and the file
            // untouched, and an exception propagates before any write.
            using (var stream = new MemoryStream())
            {
                await GenerateFeed(stream, store);
                if (stream.Length > 0)
                    File.WriteAllBytes(filePath, stream.ToArray());
            }
        }

        /// <summary>
        /// The widget is placed only in the head HTML tag zone.
        /// </summary>
        public  Task<IList<string>> GetWidgetZonesAsync()
        {
            return Task.FromResult<IList<string>>(new List<string> { PublicWidgetZones.HeadHtmlTag });
        }

        /// <summary>
        /// The same analytics view component is returned for any zone name.
        /// </summary>
        public string GetWidgetViewComponentName(string widgetZone)
        {
            return "WidgetsSkroutzAnalytics";
        }

        /// <summary>
        /// Keeps the widget visible in the admin widget list.
        /// </summary>
        public bool HideInWidgetList => false;

    }
}
