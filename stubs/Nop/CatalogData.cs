// Stand-in for nopCommerce's database: the catalog read from a JSON file, and what the plugin writes, kept in memory.
using System.Text.Json;
using System.Text.Json.Serialization;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Stores;

namespace Nop.Data
{
    /// <summary>
    /// This class does not imitate one from nopCommerce.
    /// </summary>
    public class CatalogData
    {
        public List<Store> Stores { get; set; } = new();
        public List<Currency> Currencies { get; set; } = new();
        public List<Language> Languages { get; set; } = new();
        public List<Customer> Customers { get; set; } = new();
        public List<Category> Categories { get; set; } = new();
        public List<Manufacturer> Manufacturers { get; set; } = new();
        public List<Product> Products { get; set; } = new();
        public List<ProductCategory> ProductCategories { get; set; } = new();
        public List<ProductManufacturer> ProductManufacturers { get; set; } = new();
        public List<Picture> Pictures { get; set; } = new();
        public List<ProductPicture> ProductPictures { get; set; } = new();
        public List<TierPrice> TierPrices { get; set; } = new();
        public List<DeliveryDate> DeliveryDates { get; set; } = new();
        public List<ProductAttribute> ProductAttributes { get; set; } = new();
        public List<ProductAttributeMapping> ProductAttributeMappings { get; set; } = new();
        public List<ProductAttributeValue> ProductAttributeValues { get; set; } = new();
        public List<ProductAttributeCombination> ProductAttributeCombinations { get; set; } = new();

        /// <summary>Product slugs by product id</summary>
        public Dictionary<int, string> Slugs { get; set; } = new();

        /// <summary>Settings by key (type name and property, lower case)</summary>
        public Dictionary<string, string> Settings { get; set; } = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>Resources of the first language by key</summary>
        public Dictionary<string, string> Resources { get; set; } = new(StringComparer.OrdinalIgnoreCase);

        public static CatalogData Load(string path)
        {
            var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
            var data = JsonSerializer.Deserialize<CatalogData>(File.ReadAllText(path), options);
            data.Settings = new Dictionary<string, string>(data.Settings, StringComparer.OrdinalIgnoreCase);
            data.Resources = new Dictionary<string, string>(data.Resources, StringComparer.OrdinalIgnoreCase);
            return data;
        }
    }
}
