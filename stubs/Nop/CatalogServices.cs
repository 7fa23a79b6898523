// Stand-in for nopCommerce's catalog, store, directory, media, tax and SEO services, answering from the in-memory catalog.
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Services.Catalog
{
    public interface IProductService
    {
        Task<IPagedList<Product>> SearchProductsAsync(int pageIndex = 0, int pageSize = int.MaxValue,
            IList<int> categoryIds = null, IList<int> manufacturerIds = null, int storeId = 0, int vendorId = 0,
            int warehouseId = 0, ProductType? productType = null, bool visibleIndividuallyOnly = false,
            bool excludeFeaturedProducts = false, decimal? priceMin = null);

        Task<IList<Product>> GetAssociatedProductsAsync(int parentGroupedProductId, int storeId = 0);

        Task<IList<TierPrice>> GetTierPricesByProductAsync(int productId);
    }

    public class ProductService(CatalogData catalog) : IProductService
    {
        private static bool InStore(Product product, int storeId) =>
            storeId == 0 || product.StoreIds.Count == 0 || product.StoreIds.Contains(storeId);

        /// <summary>
        /// manufacturerIds, vendorId, warehouseId, productType and excludeFeaturedProducts are
        /// ignored in this stub, while nopCommerce filters by each of them.
        /// </summary>
        public Task<IPagedList<Product>> SearchProductsAsync(int pageIndex = 0, int pageSize = int.MaxValue,
            IList<int> categoryIds = null, IList<int> manufacturerIds = null, int storeId = 0, int vendorId = 0,
            int warehouseId = 0, ProductType? productType = null, bool visibleIndividuallyOnly = false,
            bool excludeFeaturedProducts = false, decimal? priceMin = null)
        {
            var products = catalog.Products.Where(p => p.Published && !p.Deleted && InStore(p, storeId)
                && (categoryIds == null || categoryIds.Count == 0
                    || catalog.ProductCategories.Any(pc => pc.ProductId == p.Id && categoryIds.Contains(pc.CategoryId)))
                && (!visibleIndividuallyOnly || p.VisibleIndividually)
                && (priceMin == null || p.Price >= priceMin))
                .OrderBy(p => p.Id);

            return Task.FromResult<IPagedList<Product>>(new PagedList<Product>(products, pageIndex, pageSize));
        }

        public Task<IList<Product>> GetAssociatedProductsAsync(int parentGroupedProductId, int storeId = 0)
        {
            return Task.FromResult<IList<Product>>(catalog.Products
                .Where(p => p.ParentGroupedProductId == parentGroupedProductId && p.Published && !p.Deleted && InStore(p, storeId))
                .ToList());
        }

        public Task<IList<TierPrice>> GetTierPricesByProductAsync(int productId)
        {
            return Task.FromResult<IList<TierPrice>>(catalog.TierPrices.Where(t => t.ProductId == productId).ToList());
        }
    }

    public interface ICategoryService
    {
        Task<Category> GetCategoryByIdAsync(int categoryId);

        Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0);

        Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId);
    }

    public class CategoryService(CatalogData catalog) : ICategoryService
    {
        public Task<Category> GetCategoryByIdAsync(int categoryId) =>
            Task.FromResult(catalog.Categories.FirstOrDefault(c => c.Id == categoryId));

        /// <summary>
        /// This stub ignores storeId and keeps unpublished categories. nopCommerce's call with
        /// these defaults leaves out unpublished categories and, for a storeId above 0, those not
        /// mapped to that store.
        /// </summary>
        public Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0) =>
            Task.FromResult<IList<Category>>(catalog.Categories.Where(c => !c.Deleted).ToList());

        public Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId) =>
            Task.FromResult<IList<ProductCategory>>(catalog.ProductCategories.Where(pc => pc.ProductId == productId).ToList());
    }

    public interface IManufacturerService
    {
        Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId);

        Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId);
    }

    public class ManufacturerService(CatalogData catalog) : IManufacturerService
    {
        public Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId) =>
            Task.FromResult(catalog.Manufacturers.FirstOrDefault(m => m.Id == manufacturerId));

        public Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId) =>
            Task.FromResult<IList<ProductManufacturer>>(catalog.ProductManufacturers.Where(pm => pm.ProductId == productId).ToList());
    }

    public interface IProductAttributeService
    {
        Task<IPagedList<ProductAttribute>> GetAllProductAttributesAsync(int pageIndex = 0, int pageSize = int.MaxValue);

        Task<IList<ProductAttributeCombination>> GetAllProductAttributeCombinationsAsync(int productId);
    }

    public class ProductAttributeService(CatalogData catalog) : IProductAttributeService
    {
        public Task<IPagedList<ProductAttribute>> GetAllProductAttributesAsync(int pageIndex = 0, int pageSize = int.MaxValue) =>
            Task.FromResult<IPagedList<ProductAttribute>>(new PagedList<ProductAttribute>(catalog.ProductAttributes.OrderBy(a => a.Name), pageIndex, pageSize));

        public Task<IList<ProductAttributeCombination>> GetAllProductAttributeCombinationsAsync(int productId) =>
            Task.FromResult<IList<ProductAttributeCombination>>(catalog.ProductAttributeCombinations.Where(c => c.ProductId == productId).ToList());
    }

    /// <summary>
    /// Reads the attributes XML: &lt;Attributes&gt;&lt;ProductAttribute ID="mapping id"&gt;&lt;ProductAttributeValue&gt;&lt;Value&gt;value id&lt;/Value&gt;...
    /// </summary>
    public interface IProductAttributeParser
    {
        Task<IList<ProductAttributeMapping>> ParseProductAttributeMappingsAsync(string attributesXml);

        Task<IList<ProductAttributeValue>> ParseProductAttributeValuesAsync(string attributesXml, int productAttributeMappingId = 0);
    }

    public class ProductAttributeParser(CatalogData catalog) : IProductAttributeParser
    {
        private static IEnumerable<XElement> MappingElements(string attributesXml) =>
            string.IsNullOrEmpty(attributesXml) ? [] : XElement.Parse(attributesXml).Elements("ProductAttribute");

        private static int Id(string value) => int.TryParse(value?.Trim(), out var id) ? id : 0;

        private static int MappingId(XElement mapping) => Id((string)mapping.Attribute("ID"));

        public Task<IList<ProductAttributeMapping>> ParseProductAttributeMappingsAsync(string attributesXml)
        {
            var ids = MappingElements(attributesXml).Select(MappingId);
            return Task.FromResult<IList<ProductAttributeMapping>>(ids
                .Select(id => catalog.ProductAttributeMappings.FirstOrDefault(m => m.Id == id))
                .Where(m => m != null).ToList());
        }

        public Task<IList<ProductAttributeValue>> ParseProductAttributeValuesAsync(string attributesXml, int productAttributeMappingId = 0)
        {
            var values = MappingElements(attributesXml)
                .Where(e => productAttributeMappingId == 0 || MappingId(e) == productAttributeMappingId)
                .SelectMany(e => e.Elements("ProductAttributeValue").Select(v => (Mapping: MappingId(e), Value: Id((string)v.Element("Value")))));
            return Task.FromResult<IList<ProductAttributeValue>>(values
                .Select(v => catalog.ProductAttributeValues.FirstOrDefault(pav => pav.Id == v.Value && pav.ProductAttributeMappingId == v.Mapping))
                .Where(v => v != null).ToList());
        }
    }
}

namespace Nop.Services.Stores
{
    public interface IStoreService
    {
        Task<IList<Store>> GetAllStoresAsync();

        Task<Store> GetStoreByIdAsync(int storeId);
    }

    public class StoreService(CatalogData catalog) : IStoreService
    {
        public Task<IList<Store>> GetAllStoresAsync() => Task.FromResult<IList<Store>>(catalog.Stores.ToList());

        public Task<Store> GetStoreByIdAsync(int storeId) => Task.FromResult(catalog.Stores.FirstOrDefault(s => s.Id == storeId));
    }
}

namespace Nop.Services.Directory
{
    public interface ICurrencyService
    {
        Task<Currency> GetCurrencyByIdAsync(int currencyId);

        Task<IList<Currency>> GetAllCurrenciesAsync(bool showHidden = false, int storeId = 0);

        Task<decimal> ConvertFromPrimaryStoreCurrencyAsync(decimal amount, Currency targetCurrency);
    }

    public class CurrencyService(CatalogData catalog) : ICurrencyService
    {
        public Task<Currency> GetCurrencyByIdAsync(int currencyId) =>
            Task.FromResult(catalog.Currencies.FirstOrDefault(c => c.Id == currencyId));

        /// <summary>
        /// storeId is ignored here. For a storeId above 0, nopCommerce also keeps only the
        /// currencies mapped to that store.
        /// </summary>
        public Task<IList<Currency>> GetAllCurrenciesAsync(bool showHidden = false, int storeId = 0) =>
            Task.FromResult<IList<Currency>>(catalog.Currencies.Where(c => showHidden || c.Published).ToList());

        /// <summary>
        /// This stub multiplies by the target's rate alone, as if the primary currency's rate were
        /// 1. nopCommerce converts through the primary store currency and divides by its rate
        /// first. Example: 20 at rate 1.10 gives 22.
        /// </summary>
        public Task<decimal> ConvertFromPrimaryStoreCurrencyAsync(decimal amount, Currency targetCurrency) =>
            Task.FromResult(amount * targetCurrency.Rate);
    }
}

namespace Nop.Services.Customers
{
    public interface ICustomerService
    {
        Task<IPagedList<Customer>> GetAllCustomersAsync();
    }

    public class CustomerService(CatalogData catalog) : ICustomerService
    {
        public Task<IPagedList<Customer>> GetAllCustomersAsync() =>
            Task.FromResult<IPagedList<Customer>>(new PagedList<Customer>(catalog.Customers, 0, int.MaxValue));
    }
}

namespace Nop.Services.Media
{
    public interface IPictureService
    {
        Task<string> GetDefaultPictureUrlAsync(int targetSize = 0);

        Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0);

        Task<IList<Picture>> GetPicturesByProductIdAsync(int productId);
    }

    /// <summary>Picture URLs are built from the picture id and size under the store location</summary>
    public class PictureService(CatalogData catalog, IWebHelper webHelper) : IPictureService
    {
        public Task<string> GetDefaultPictureUrlAsync(int targetSize = 0) =>
            Task.FromResult($"{webHelper.GetStoreLocation()}images/thumbs/default-image_{targetSize}.png");

        /// <summary>
        /// In this stub any id, even 0 or one with no picture, yields a .jpeg thumbnail URL with no
        /// SEO name. nopCommerce answers the default picture URL for a missing picture, takes the
        /// extension from the picture's MIME type and adds its SEO name when it has one.
        /// </summary>
        public Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0) =>
            Task.FromResult($"{webHelper.GetStoreLocation()}images/thumbs/{pictureId:0000000}_{targetSize}.jpeg");

        public Task<IList<Picture>> GetPicturesByProductIdAsync(int productId) =>
            Task.FromResult<IList<Picture>>(catalog.ProductPictures.Where(pp => pp.ProductId == productId)
                .Select(pp => catalog.Pictures.FirstOrDefault(p => p.Id == pp.PictureId))
                .Where(p => p != null).ToList());
    }
}

namespace Nop.Services.Tax
{
    public interface ITaxService
    {
        Task<(decimal price, decimal taxRate)> GetProductPriceAsync(Product product, decimal price);

        Task<(decimal price, decimal taxRate)> GetShippingPriceAsync(decimal price, Customer customer);
    }

    /// <summary>Tax adds nothing: price in, price out</summary>
    public class TaxService : ITaxService
    {
        public Task<(decimal price, decimal taxRate)> GetProductPriceAsync(Product product, decimal price) =>
            Task.FromResult((price, decimal.Zero));

        public Task<(decimal price, decimal taxRate)> GetShippingPriceAsync(decimal price, Customer customer) =>
            Task.FromResult((price, decimal.Zero));
    }
}

namespace Nop.Services.Shipping.Date
{
    public interface IDateRangeService
    {
        Task<DeliveryDate> GetDeliveryDateByIdAsync(int deliveryDateId);
    }

    public class DateRangeService(CatalogData catalog) : IDateRangeService
    {
        public Task<DeliveryDate> GetDeliveryDateByIdAsync(int deliveryDateId) =>
            Task.FromResult(catalog.DeliveryDates.FirstOrDefault(d => d.Id == deliveryDateId));
    }
}

namespace Nop.Services.Seo
{
    public interface IUrlRecordService
    {
        Task<string> GetSeNameAsync(Product product);
    }

    /// <summary>A product's SE name is its catalog slug, else its name made into a slug</summary>
    public class UrlRecordService(CatalogData catalog) : IUrlRecordService
    {
        public Task<string> GetSeNameAsync(Product product)
        {
            if (catalog.Slugs.TryGetValue(product.Id, out var slug))
                return Task.FromResult(slug);

            return Task.FromResult(Regex.Replace((product.Name ?? string.Empty).ToLowerInvariant(), @"[^\p{L}\p{N}]+", "-").Trim('-'));
        }
    }
}

namespace Nop.Services.Html
{
    public interface IHtmlFormatter
    {
        string StripTags(string text);
    }

    public class HtmlFormatter : IHtmlFormatter
    {
        public string StripTags(string text) =>
            string.IsNullOrEmpty(text) ? text : Regex.Replace(text, "<[^>]*>", string.Empty);
    }
}
