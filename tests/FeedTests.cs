/*
 * Exercises the plugin's feed writer against the in-memory catalog. Most tests empty the sample
 * catalog and add only the products, pictures, attributes, prices and dates they need. They then
 * call FeedAsync, which saves the settings, has the installed XMLFeederService write store 1's
 * feed into a memory stream, and returns its Product elements. Other tests run the writer through
 * the scheduled task or GenerateStaticFile and read the files on disk. The generic attributes
 * XmlFeeder_Is_Runnging, XmlFeeder_Runnging_Count and XmlFeeder_Runnging_Date are checked as the
 * guard and the record of each run.
 */
using System.Globalization;
using System.Xml.Linq;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Shipping;
using Nop.Data;
using Nop.Plugin.Feed.XMLFeeder;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Plugins;

namespace XMLFeeder.Tests;

public class FeedTests
{
    /// <summary>The sample catalog's stores, currencies, languages and customer, with no products</summary>
    private static async Task<FeederHost> HostWithEmptyCatalogAsync()
    {
        var host = new FeederHost();
        await host.InstallAsync();
        var catalog = host.Catalog;
        // Each list is cleared through the non-generic IList, so one loop covers every entity
        // type. Stores, currencies, languages, customers, settings and resources are kept, because
        // a feed still needs a store, a currency and a customer.
        foreach (var list in new System.Collections.IList[] { catalog.Products, catalog.Categories, catalog.ProductCategories,
                     catalog.Manufacturers, catalog.ProductManufacturers, catalog.Pictures, catalog.ProductPictures, catalog.TierPrices,
                     catalog.DeliveryDates, catalog.ProductAttributes, catalog.ProductAttributeMappings, catalog.ProductAttributeValues,
                     catalog.ProductAttributeCombinations })
            list.Clear();
        // Slugs is a dictionary rather than a list, so it is cleared on its own.
        catalog.Slugs.Clear();
        return host;
    }

    /// <summary>Attributes Color (1) and Size (2) on product 1: Red (1, picture 1), Blue (2, picture 2), 42 (3) and 43 (4)</summary>
    private static void AddColoursAndSizes(CatalogData catalog)
    {
        catalog.ProductAttributes.AddRange([new ProductAttribute { Id = 1, Name = "Color" }, new ProductAttribute { Id = 2, Name = "Size" }]);
        // Both mappings belong to product 1, so only that product has colour and size values.
        catalog.ProductAttributeMappings.AddRange([
            new ProductAttributeMapping { Id = 1, ProductId = 1, ProductAttributeId = 1 },
            new ProductAttributeMapping { Id = 2, ProductId = 1, ProductAttributeId = 2 }]);
        catalog.ProductAttributeValues.AddRange([
            new ProductAttributeValue { Id = 1, ProductAttributeMappingId = 1, Name = "Red", PictureId = 1 },
            new ProductAttributeValue { Id = 2, ProductAttributeMappingId = 1, Name = "Blue", PictureId = 2 },
            new ProductAttributeValue { Id = 3, ProductAttributeMappingId = 2, Name = "42" },
            new ProductAttributeValue { Id = 4, ProductAttributeMappingId = 2, Name = "43" }]);
    }

    /// <summary>
    /// Builds the combination XML the attribute parser reads: one ProductAttribute per pair, each
    /// holding a single value. Example: ((1, 1), (2, 3)) gives mapping 1 with value Red and mapping
    /// 2 with value 42.
    /// </summary>
    private static string AttributesXml(params (int Mapping, int Value)[] attributes) =>
        "<Attributes>" + string.Concat(attributes.Select(a =>
            $"<ProductAttribute ID=\"{a.Mapping}\"><ProductAttributeValue><Value>{a.Value}</Value></ProductAttributeValue></ProductAttribute>")) + "</Attributes>";

    /// <summary>
    /// Pictures are linked in the order given. Picture lookups return them in that order, and the
    /// tests expect the first to be the main image and the rest to be additional images.
    /// </summary>
    private static void AddPictures(CatalogData catalog, int productId, params (int Id, string Alt)[] pictures)
    {
        catalog.Pictures.AddRange(pictures.Select(p => new Picture { Id = p.Id, AltAttribute = p.Alt }));
        catalog.ProductPictures.AddRange(pictures.Select(p => new ProductPicture { ProductId = productId, PictureId = p.Id }));
    }

    /// <summary>
    /// Makes a published product named "Product {id}" with price 10 and stock 5 unless given, and
    /// links it to each category id. The product is returned so a test can set further fields.
    /// </summary>
    private static Product AddProduct(CatalogData catalog, int id, decimal price = 10, int stock = 5, params int[] categoryIds)
    {
        var product = new Product { Id = id, Name = $"Product {id}", Price = price, StockQuantity = stock };
        catalog.Products.Add(product);
        foreach (var categoryId in categoryIds)
            catalog.ProductCategories.Add(new ProductCategory { ProductId = id, CategoryId = categoryId });
        return product;
    }

    /// <summary>Saves the settings as Save does, then has the installed plugin write store 1's feed</summary>
    private static async Task<List<XElement>> FeedAsync(FeederHost host, Action<XMLFeederSettings> configure = null)
    {
        var settings = host.Settings;
        // The three selections are reset to empty serialized lists on each call, so a selection
        // made in one call is gone in the next unless configure sets it again.
        settings.SelectedCategories = XMLFeederHelper.Serialize(new List<int>());
        settings.SelectedColors = XMLFeederHelper.Serialize(new List<int>());
        settings.SelectedSizes = XMLFeederHelper.Serialize(new List<int>());
        configure?.Invoke(settings);
        await host.Get<ISettingService>().SaveSettingAsync(settings);

        // The plugin is reached through its descriptor by system name and cast to
        // XMLFeederService, so GenerateFeed can be called directly.
        var descriptor = await host.Get<IPluginService>().GetPluginDescriptorBySystemNameAsync<IPlugin>("PromotionFeed.XMLFeeder");
        using var stream = new MemoryStream();
        await ((XMLFeederService)descriptor.Instance<IPlugin>()).GenerateFeed(stream, host.Catalog.Stores[0]);
        // Without rewinding, Load would start at the end of the stream, find no root element and
        // throw.
        stream.Position = 0;
        // Only the Product elements under Products are returned, so the tests see the entries and
        // not the feed header.
        return XDocument.Load(stream).Root.Element("Products").Elements("Product").ToList();
    }

    /// <summary>
    /// An entry's id is the product id, or for a colour entry the product id and the colour value
    /// id joined by a dash, such as 1-2.
    /// </summary>
    private static string[] Ids(IEnumerable<XElement> products) => products.Select(p => (string)p.Element("id")).ToArray();

    /// <summary>
    /// Single throws when the id is missing or repeated, so a duplicated entry also fails the test.
    /// </summary>
    private static XElement Product(IEnumerable<XElement> products, string id) => products.Single(p => (string)p.Element("id") == id);

    [Fact]
    public async Task Scheduled_task_writes_each_stores_feed_and_the_configure_page_lists_it()
    {
        using var host = new FeederHost();
        await host.InstallAsync();
        // Store 2's company name now starts with a digit, which an XML element name cannot do, so
        // its feed root tests the name encoding.
        host.Catalog.Stores[1].CompanyName = "2nd Outlet";
        // Saving with TaskEnabled and 60 minutes enables the task. The test then waits for the
        // scheduled run instead of calling the writer itself.
        await host.PostAsync("/Admin/FeedXMLFeeder/Configure", new Dictionary<string, string>
        {
            ["save"] = "", ["ImageSize"] = "350", ["AvailableStockName"] = "In stock", ["AvailableNameOnNoStock"] = "Out of stock",
            ["TaskEnabled"] = "true", ["GenerateStaticFileEachMinutes"] = "60"
        });

        XDocument[] feeds = null;
        // Polls every 200 ms for up to 100 tries, about 20 seconds, until both files load.
        // IOException covers a file that is missing or still locked, and XmlException one that is
        // only half written.
        for (var tries = 0; feeds == null && tries < 100; tries++)
        {
            await Task.Delay(200);
            try
            {
                feeds = new[] { 1, 2 }.Select(id => XDocument.Load(Path.Combine(host.WebRoot, "files", "exportimport", $"{id}-XMLFeeder-products.xml"))).ToArray();
            }
            catch (Exception exception) when (exception is IOException or System.Xml.XmlException)
            {
            }
        }

        Assert.NotNull(feeds);
        // a company name that is no XML name is encoded
        Assert.Equal(["Demo_Shop", "_x0032_nd_Outlet"], feeds.Select(f => f.Root.Name.LocalName));
        // created_at is in local time, in the form yyyy/MM/dd HH:mm:ss, and must be within a
        // minute of now.
        Assert.Equal(DateTime.Now, DateTime.ParseExact((string)feeds[0].Root.Element("created_at"), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture), TimeSpan.FromMinutes(1));
        // the grouped kit gives its body (its lens is out of stock), the call-for-price light is left out
        Assert.Equal(["1", "3", "5"], Ids(feeds[0].Root.Element("Products").Elements("Product")));
        var page = await host.Client.GetStringAsync("/Admin/FeedXMLFeeder/Configure");
        // The Configure page reports the last run's product count and links each store's file
        // under the site root.
        Assert.Contains("Last is completed with 5 Products!", page);
        Assert.Contains("href=\"http://localhost/files/exportimport/2-XMLFeeder-products.xml\"", page);
        // The logger is cast to its concrete type to read the kept entries. The run's Greek log
        // message carries the same count of 5.
        Assert.Contains(((Nop.Services.Logging.Logger)host.Get<Nop.Services.Logging.ILogger>()).Logs,
            log => log.FullMessage.Contains("ολοκληρώθηκε με 5 Προιόντα"));
    }

    [Fact]
    public async Task Feed_takes_grouped_products_by_their_associated_ones_pages_through_all_and_stops_at_max_count()
    {
        using var host = await HostWithEmptyCatalogAsync();
        var catalog = host.Catalog;
        AddProduct(catalog, 1);
        // Product 2 is grouped. It enters the feed only through its associated product 3, which is
        // hidden individually and names 2 as its parent.
        catalog.Products.Add(new Product { Id = 2, Name = "Kit", ProductType = ProductType.GroupedProduct, Price = 1 });
        AddProduct(catalog, 3).VisibleIndividually = false;
        catalog.Products[^1].ParentGroupedProductId = 2;
        AddProduct(catalog, 4).CallForPrice = true;
        AddProduct(catalog, 5, price: 0);
        AddProduct(catalog, 6).Published = false;
        AddProduct(catalog, 7);

        // With a page size of 2 the writer must read every page, not only the first. The expected
        // entries 1, 3 and 7 remain after leaving out call-for-price 4, zero-priced 5 and
        // unpublished 6.
        Assert.Equal(["1", "3", "7"], Ids(await FeedAsync(host, s => s.PageSize = 2)));
        // MaxCount 2 stops after two entries, and the grouped product's associate counts as one of
        // them.
        Assert.Equal(["1", "3"], Ids(await FeedAsync(host, s => s.MaxCount = 2)));
    }

    [Fact]
    public async Task Feed_limits_products_to_the_selected_categories_their_reverse_and_the_last_months()
    {
        using var host = await HostWithEmptyCatalogAsync();
        var catalog = host.Catalog;
        catalog.Categories.AddRange([new Category { Id = 1, Name = "A" }, new Category { Id = 2, Name = "B" }]);
        AddProduct(catalog, 1, categoryIds: 1);
        // Product 2 was created three months ago, so GetLastMonths 1 leaves it out, while product
        // 1, created now, stays.
        AddProduct(catalog, 2, categoryIds: 2).CreatedOnUtc = DateTime.UtcNow.AddMonths(-3);
        var selected = XMLFeederHelper.Serialize(new List<int> { 1 });

        Assert.Equal(["1"], Ids(await FeedAsync(host, s => s.SelectedCategories = selected)));
        // ReverseCategorySelection turns the selection into an exclusion: with category 1
        // selected, only product 2 remains.
        Assert.Equal(["2"], Ids(await FeedAsync(host, s => (s.SelectedCategories, s.ReverseCategorySelection) = (selected, true))));
        // Only the month limit applies here, because FeedAsync has cleared the category selection
        // again.
        Assert.Equal(["1"], Ids(await FeedAsync(host, s => s.GetLastMonths = 1)));
    }

    [Fact]
    public async Task Feed_gives_one_entry_per_colour_in_stock_with_its_sizes_picture_and_stock()
    {
        using var host = await HostWithEmptyCatalogAsync();
        var catalog = host.Catalog;
        // stocked by its combinations alone
        AddProduct(catalog, 1, stock: 0);
        AddColoursAndSizes(catalog);
        // Red has 42 at stock 4 and 43 at stock 2. Blue has 42 at stock 0 and 43 at stock 6, with
        // its own picture 9.
        catalog.ProductAttributeCombinations.AddRange([
            new ProductAttributeCombination { ProductId = 1, AttributesXml = AttributesXml((1, 1), (2, 3)), StockQuantity = 4 },
            new ProductAttributeCombination { ProductId = 1, AttributesXml = AttributesXml((1, 1), (2, 4)), StockQuantity = 2 },
            new ProductAttributeCombination { ProductId = 1, AttributesXml = AttributesXml((1, 2), (2, 3)), StockQuantity = 0 },
            new ProductAttributeCombination { ProductId = 1, AttributesXml = AttributesXml((1, 2), (2, 4)), StockQuantity = 6, PictureId = 9 }]);
        var colour = XMLFeederHelper.Serialize(new List<int> { 1 });
        var size = XMLFeederHelper.Serialize(new List<int> { 2 });

        // Colour attribute 1 and size attribute 2 are chosen, so entries are split by colour and
        // each lists its sizes.
        var products = await FeedAsync(host, s => (s.SelectedColors, s.SelectedSizes) = (colour, size));

        // There is one entry per colour, 1-1 Red and 1-2 Blue. Product 1's own stock of 0 does not
        // drop them, because the combinations hold the stock.
        Assert.Equal(["1-1", "1-2"], Ids(products));
        var red = Product(products, "1-1");
        // Red's stock is 4 even though its combinations hold 4 and 2, so an entry's stock is not
        // the sum of its combinations. Both sizes are listed because both are in stock.
        Assert.Equal(("Product 1 Red", "Red", "42,43", "4"), ((string)red.Element("name"), (string)red.Element("Color"), (string)red.Element("Sizes"), (string)red.Element("stock")));
        Assert.Equal(("Y", "In stock"), ((string)red.Element("instock"), (string)red.Element("availability")));
        Assert.EndsWith("/0000001_350.jpeg", (string)red.Element("image"));
        var blue = Product(products, "1-2");
        // Blue lists only 43, because its 42 combination has no stock.
        Assert.Equal(("43", "6"), ((string)blue.Element("Sizes"), (string)blue.Element("stock")));
        // Blue's image comes from its combination's picture 9 rather than from the value's own
        // picture 2.
        Assert.EndsWith("/0000009_350.jpeg", (string)blue.Element("image"));
    }

    [Fact]
    public async Task Feed_prices_with_tier_prices_and_shipping_costs_by_the_settings_and_product_rules()
    {
        using var host = await HostWithEmptyCatalogAsync();
        var catalog = host.Catalog;
        AddProduct(catalog, 1, price: 20);
        AddProduct(catalog, 2, price: 20).AdditionalShippingCharge = 7;
        AddProduct(catalog, 3, price: 150);
        AddProduct(catalog, 4, price: 20).IsFreeShipping = true;
        catalog.TierPrices.Add(new TierPrice { ProductId = 1, Price = 17.456m });

        // The flat shipping cost is 3.5, and free shipping starts at a price of 100.
        var products = await FeedAsync(host, s => (s.ShippingCost, s.FreeShippingCost) = (3.5m, 100));

        // Product 1 takes its tier price 17.456, which is written rounded as 17.46. The other
        // products keep their price, written without trailing zeros.
        Assert.Equal(["17.46", "20", "150", "20"], products.Select(p => (string)p.Element("price")));
        // Product 1 pays the flat 3.5. Product 2 pays its own charge of 7 in place of the flat
        // cost. Product 3, at 150, passes the threshold of 100, and product 4 has free shipping.
        // Free entries are written as 0.0.
        Assert.Equal(["3.5", "7", "0.0", "0.0"], products.Select(p => (string)p.Element("shipping_cost")));
        // no costs anywhere: no shipping cost, but where the product has its own charge or free shipping
        var noCosts = await FeedAsync(host, s => (s.ShippingCost, s.FreeShippingCost) = (0, 0));
        Assert.Equal([null, "7", null, "0.0"], noCosts.Select(p => (string)p.Element("shipping_cost")));
        // in the chosen currency, US Dollar at 1.10
        var dollars = await FeedAsync(host, s => (s.ShippingCost, s.FreeShippingCost, s.CurrencyId) = (3.5m, 100, 2));
        // 17.456 × 1.10 = 19.2016, which gives 19.2. Converting the already rounded 17.46 would
        // give 19.206, so the test fixes conversion before rounding. Likewise 20 gives 22 and 150
        // gives 165.
        Assert.Equal([19.2m, 22m, 165m, 22m], dollars.Select(p => (decimal)p.Element("price")));
        // 3.5 × 1.10 = 3.85 and 7 × 1.10 = 7.7. Free entries stay at 0.
        Assert.Equal([3.85m, 7.7m, 0m, 0m], dollars.Select(p => (decimal)p.Element("shipping_cost")));
    }

    [Fact]
    public async Task Feed_labels_availability_by_delivery_date_or_stock_and_shows_not_available_ones_when_asked()
    {
        using var host = await HostWithEmptyCatalogAsync();
        var catalog = host.Catalog;
        catalog.DeliveryDates.Add(new DeliveryDate { Id = 7, Name = "4-10 days" });
        AddProduct(catalog, 1).DeliveryDateId = 7;
        AddProduct(catalog, 2);
        AddProduct(catalog, 3, stock: 0);
        AddProduct(catalog, 4).DeliveryDateId = 8; // a delivery date since deleted
        // The stock and no-stock labels are set once here, so both feeds below use the same texts.
        void Labels(XMLFeederSettings s) => (s.AvailableStockName, s.AvailableNameOnNoStock) = ("Now", "Later");

        // Product 3 has no stock, so it is left out unless ShowNotAvailable is set.
        Assert.Equal(["1", "2", "4"], Ids(await FeedAsync(host, Labels)));
        var products = await FeedAsync(host, s => { Labels(s); s.ShowNotAvailable = true; });
        // A delivery date that is found gives its name as the label. Product 4's missing date
        // falls back to the stock label, like a product with no date.
        Assert.Equal(["4-10 days", "Now", "Later", "Now"], products.Select(p => (string)p.Element("availability")));
        Assert.Equal(["Y", "Y", "N", "Y"], products.Select(p => (string)p.Element("instock")));
    }

    [Fact]
    public async Task Feed_writes_images_descriptions_manufacturer_codes_weight_and_category_breadcrumb()
    {
        using var host = await HostWithEmptyCatalogAsync();
        var catalog = host.Catalog;
        catalog.Categories.AddRange([new Category { Id = 1, Name = "Clothing" }, new Category { Id = 2, Name = "Shoes", ParentCategoryId = 1 }]);
        var shoe = AddProduct(catalog, 1, categoryIds: 2);
        // a vertical tab is not allowed in XML; escaped brackets are text, not tags
        (shoe.Name, shoe.ShortDescription, shoe.FullDescription) = ("Shoe,\v black", "<p>Light <b>shoe</b></p>", "<p>Mesh &lt;2 mm&gt;<br/>Sole\v</p>");
        (shoe.ManufacturerPartNumber, shoe.Gtin, shoe.Sku, shoe.Weight) = ("MPN-1", "520001", "SKU-1", 0.655m);
        catalog.Manufacturers.Add(new Manufacturer { Id = 4, Name = "Acme" });
        catalog.ProductManufacturers.Add(new ProductManufacturer { ProductId = 1, ManufacturerId = 4 });
        AddPictures(catalog, 1, (1, "Shoe"), (2, "Shoe side"));
        catalog.Slugs[1] = "light-shoe";

        var product = (await FeedAsync(host, s => (s.ExportFullDescription, s.ProductPictureSize) = (true, 500))).Single();

        // The vertical tab is dropped from the name, and the tags are stripped from the short
        // description.
        Assert.Equal(("Shoe, black", "Light shoe"), ((string)product.Element("name"), (string)product.Element("Description")));
        // The full description turns <br/> into a line break, keeps the escaped brackets as plain
        // text and drops the vertical tab.
        Assert.Equal($"Mesh <2 mm>{Environment.NewLine}Sole", (string)product.Element("FullDescription"));
        // The link is the store URL joined with the catalog slug, not with the product's name.
        // URLs start with the first store's URL, since the writer runs outside a web request.
        Assert.Equal("http://localhost:5000/light-shoe", (string)product.Element("link"));
        Assert.Equal("http://localhost:5000/images/thumbs/0000001_500.jpeg", (string)product.Element("image"));
        // The first linked picture becomes image, and each later one becomes an
        // additional_imageurl at the same size.
        Assert.Equal(["http://localhost:5000/images/thumbs/0000002_500.jpeg"], product.Elements("additional_imageurl").Select(e => (string)e));
        // The category is the parent path joined by > without spaces. The weight 0.655 is written
        // rounded as 0.66, followed by Kg.
        Assert.Equal(("Clothing>Shoes", "Acme", "MPN-1", "520001", "SKU-1", "0.66Kg"),
            ((string)product.Element("category"), (string)product.Element("manufacturer"), (string)product.Element("mpn"),
             (string)product.Element("GTIN"), (string)product.Element("SKU"), (string)product.Element("Weight")));
    }

    [Fact]
    public async Task Feed_takes_a_colours_additional_pictures_by_their_alt_name_when_asked()
    {
        using var host = await HostWithEmptyCatalogAsync();
        var catalog = host.Catalog;
        AddProduct(catalog, 1);
        AddColoursAndSizes(catalog);
        // Blue's own picture 2 has no alt name that matches it
        AddPictures(catalog, 1, (1, "Shoe red"), (2, "Shoe"), (3, null), (4, "Shoe RED side"));
        catalog.ProductAttributeCombinations.AddRange([
            new ProductAttributeCombination { ProductId = 1, StockQuantity = 1, AttributesXml = AttributesXml((1, 1)) },
            new ProductAttributeCombination { ProductId = 1, StockQuantity = 1, AttributesXml = AttributesXml((1, 2)) }]);
        var colour = XMLFeederHelper.Serialize(new List<int> { 1 });

        // GetPicturesByAltitudeName makes the writer also pick a colour's additional pictures by
        // their alt text.
        var products = await FeedAsync(host, s => (s.SelectedColors, s.GetPicturesByAltitudeName) = (colour, true));

        var red = Product(products, "1-1");
        // Red keeps its value's picture 1 as the main image.
        Assert.EndsWith("/0000001_350.jpeg", (string)red.Element("image"));
        // Picture 4's alt contains RED in another case and is added. Picture 3 has no alt, and
        // picture 2 does not match, so neither is added. The slice keeps the last 17 characters,
        // which are the file part of the URL.
        Assert.Equal(["/0000004_350.jpeg"], red.Elements("additional_imageurl").Select(e => ((string)e)[^17..]));
        var blue = Product(products, "1-2");
        // Blue has its value's picture 2 once as the image and no additional images.
        Assert.EndsWith("/0000002_350.jpeg", (string)Assert.Single(blue.Elements("image")));
        Assert.Empty(blue.Elements("additional_imageurl"));
    }

    [Fact]
    public async Task Feed_writes_nothing_while_running_then_clears_the_flag_and_keeps_the_count_and_date()
    {
        using var host = await HostWithEmptyCatalogAsync();
        AddProduct(host.Catalog, 1);
        var attributes = host.Get<IGenericAttributeService>();
        var feeder = new Nop.Plugin.Feed.XMLFeeder.XMLFeeder { Id = 1 };
        await attributes.SaveAttributeAsync(feeder, "XmlFeeder_Is_Runnging", true);

        // While the flag is set nothing is written, so the empty stream fails to load as XML.
        await Assert.ThrowsAsync<System.Xml.XmlException>(() => FeedAsync(host));

        await attributes.SaveAttributeAsync(feeder, "XmlFeeder_Is_Runnging", false);
        // After the flag is cleared the run writes the one product, clears the flag again, and
        // records a count of 1 and the current time.
        Assert.Single(await FeedAsync(host));
        Assert.False(await attributes.GetAttributeAsync<bool>(feeder, "XmlFeeder_Is_Runnging"));
        Assert.Equal(1, await attributes.GetAttributeAsync<int>(feeder, "XmlFeeder_Runnging_Count"));
        Assert.Equal(DateTime.Now, await attributes.GetAttributeAsync<DateTime>(feeder, "XmlFeeder_Runnging_Date"), TimeSpan.FromMinutes(1));
    }

    [Fact]
    public async Task Static_file_stays_as_it_was_when_a_run_is_skipped_or_fails_and_the_failure_reaches_the_caller()
    {
        using var host = await HostWithEmptyCatalogAsync();
        var product = AddProduct(host.Catalog, 1);
        // This first run creates the export folder and store 1's file, so later runs have a file
        // to keep or replace.
        await FeedAsync(host);
        var descriptor = await host.Get<IPluginService>().GetPluginDescriptorBySystemNameAsync<IPlugin>("PromotionFeed.XMLFeeder");
        var plugin = (XMLFeederService)descriptor.Instance<IPlugin>();
        var store = host.Catalog.Stores[0];
        var file = Path.Combine(host.WebRoot, "files", "exportimport", "1-XMLFeeder-products.xml");
        // A marker text makes any rewrite of the file visible.
        await File.WriteAllTextAsync(file, "previous feed");
        var attributes = host.Get<IGenericAttributeService>();
        var feeder = new Nop.Plugin.Feed.XMLFeeder.XMLFeeder { Id = 1 };

        await attributes.SaveAttributeAsync(feeder, "XmlFeeder_Is_Runnging", true);
        // A run skipped by the flag returns without touching the file.
        await plugin.GenerateStaticFile(store);
        Assert.Equal("previous feed", await File.ReadAllTextAsync(file));

        await attributes.SaveAttributeAsync(feeder, "XmlFeeder_Is_Runnging", false);
        product.Sku = "SKU\v1"; // a character XML cannot hold
        // XmlWriter rejects the vertical tab with an ArgumentException, and GenerateStaticFile
        // passes it on to the caller.
        await Assert.ThrowsAsync<ArgumentException>(() => plugin.GenerateStaticFile(store));
        // no customer to price shipping for: the run fails before writing
        host.Catalog.Customers.Clear();
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => plugin.GenerateStaticFile(store));
        // Both failed runs left the file as it was and still cleared the running flag, so a later
        // run is not blocked.
        Assert.Equal("previous feed", await File.ReadAllTextAsync(file));
        Assert.False(await attributes.GetAttributeAsync<bool>(feeder, "XmlFeeder_Is_Runnging"));
    }
}
