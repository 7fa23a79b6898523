// Stand-in for the nopCommerce entities: only the members the plugin and the in-memory catalog use.
namespace Nop.Core
{
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }
}

namespace Nop.Core.Domain.Catalog
{
    public enum ProductType
    {
        SimpleProduct = 5,
        GroupedProduct = 10
    }

    public class Product : BaseEntity
    {
        public ProductType ProductType { get; set; } = ProductType.SimpleProduct;
        public int ParentGroupedProductId { get; set; }
        /// <summary>
        /// This starts true in this stub; the nopCommerce entity has no initializer, so it starts
        /// false.
        /// </summary>
        public bool VisibleIndividually { get; set; } = true;
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string FullDescription { get; set; }
        public string Sku { get; set; }
        public string ManufacturerPartNumber { get; set; }
        public string Gtin { get; set; }
        public bool IsDownload { get; set; }
        public bool IsFreeShipping { get; set; }
        public decimal AdditionalShippingCharge { get; set; }
        public int DeliveryDateId { get; set; }
        public int StockQuantity { get; set; }
        public bool CallForPrice { get; set; }
        public decimal Price { get; set; }
        public decimal Weight { get; set; }
        /// <summary>
        /// This starts true in this stub, unlike the nopCommerce entity, where it starts false.
        /// </summary>
        public bool Published { get; set; } = true;
        public bool Deleted { get; set; }
        /// <summary>
        /// This is set to the moment of creation in this stub; the nopCommerce entity starts at
        /// DateTime's default value.
        /// </summary>
        public DateTime CreatedOnUtc { get; set; } = DateTime.UtcNow;

        /// <summary>The stores the product is limited to; empty: every store</summary>
        public List<int> StoreIds { get; set; } = new();
    }

    public class Category : BaseEntity
    {
        public string Name { get; set; }
        public int ParentCategoryId { get; set; }
        /// <summary>
        /// This starts true in this stub; nopCommerce's entity starts false.
        /// </summary>
        public bool Published { get; set; } = true;
        public bool Deleted { get; set; }
    }

    public class ProductCategory : BaseEntity
    {
        public int ProductId { get; set; }
        public int CategoryId { get; set; }
    }

    public class Manufacturer : BaseEntity
    {
        public string Name { get; set; }
    }

    public class ProductManufacturer : BaseEntity
    {
        public int ProductId { get; set; }
        public int ManufacturerId { get; set; }
    }

    public class TierPrice : BaseEntity
    {
        public int ProductId { get; set; }
        public decimal Price { get; set; }
    }

    public class ProductAttribute : BaseEntity
    {
        public string Name { get; set; }
    }

    public class ProductAttributeMapping : BaseEntity
    {
        public int ProductId { get; set; }
        public int ProductAttributeId { get; set; }
    }

    public class ProductAttributeValue : BaseEntity
    {
        public int ProductAttributeMappingId { get; set; }
        public string Name { get; set; }
        public int PictureId { get; set; }
    }

    public class ProductAttributeCombination : BaseEntity
    {
        public int ProductId { get; set; }
        public string AttributesXml { get; set; }
        public int StockQuantity { get; set; }
        public string Sku { get; set; }
        public string ManufacturerPartNumber { get; set; }
        public string Gtin { get; set; }
        public decimal? OverriddenPrice { get; set; }
        public int PictureId { get; set; }
    }
}

namespace Nop.Core.Domain.Customers
{
    public class Customer : BaseEntity
    {
    }
}

namespace Nop.Core.Domain.Directory
{
    public class Currency : BaseEntity
    {
        public string Name { get; set; }
        /// <summary>
        /// This starts true in this stub; nopCommerce's entity starts false.
        /// </summary>
        public bool Published { get; set; } = true;

        /// <summary>Exchange rate against the primary store currency</summary>
        public decimal Rate { get; set; } = 1;
    }

    public class CurrencySettings : Nop.Core.Configuration.ISettings
    {
        public int PrimaryStoreCurrencyId { get; set; }
    }
}

namespace Nop.Core.Domain.Localization
{
    public class Language : BaseEntity
    {
        public string LanguageCulture { get; set; }
    }
}

namespace Nop.Core.Domain.Logging
{
    public enum LogLevel
    {
        Information = 20,
        Error = 40
    }

    public class Log : BaseEntity
    {
        public LogLevel LogLevel { get; set; }
        public string ShortMessage { get; set; }
        public string FullMessage { get; set; }
    }
}

namespace Nop.Core.Domain.Media
{
    public class Picture : BaseEntity
    {
        public string AltAttribute { get; set; }
    }

    public class ProductPicture : BaseEntity
    {
        public int ProductId { get; set; }
        public int PictureId { get; set; }
    }
}

namespace Nop.Core.Domain.ScheduleTasks
{
    public class ScheduleTask : BaseEntity
    {
        public string Name { get; set; }
        public int Seconds { get; set; }
        public string Type { get; set; }
        public bool Enabled { get; set; }
        public bool StopOnError { get; set; }
        public DateTime? LastStartUtc { get; set; }
    }
}

namespace Nop.Core.Domain.Shipping
{
    public class DeliveryDate : BaseEntity
    {
        public string Name { get; set; }
    }
}

namespace Nop.Core.Domain.Stores
{
    public class Store : BaseEntity
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string CompanyName { get; set; }
    }
}
