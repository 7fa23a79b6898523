using Nop.Core;
using Nop.Core.Configuration;

namespace Nop.Plugin.Feed.XMLFeeder
{
    /// <summary>
    /// The settings service stores each property as a separate setting keyed by class and property
    /// name. Renaming a property loses its stored value.
    /// </summary>
    public class XMLFeederSettings : ISettings
    {
        public int ProductPictureSize { get; set; }
        public bool ShowNotAvailable { get; set; }
        public string ActivationCode { get; set; }
        public int CurrencyId { get; set; }
        public int StoreId { get; set; }
        public string StaticFileName { get; set; }
        public bool ExportFullDescription { get; set; }
        /// <summary>
        /// The free shipping cost amount if the product price is bigger than none.
        /// </summary>
        public decimal FreeShippingCost { get; set; }

        /// <summary>
        /// The default shipping cost if we dont have it in the product
        /// </summary>
        public decimal ShippingCost { get; set; }

        /// <summary>
        /// The Cach on Delivery Cost not in use
        /// </summary>
        public decimal CashOnDeliveryCost { get; set; }

        /// <summary>
        /// OutOfStock Name Label
        /// </summary>
        public string AvailableNameOnNoStock { get; set; }

        /// <summary>
        /// InStock Name Label
        /// </summary>
        public string AvailableStockName { get; set; }

        /// <summary>
        /// Gets or sets the selected category identifiers
        /// </summary>
        public string SelectedCategories { get; set; }

        /// <summary>
        /// Sellected Colors
        /// </summary>
        public string SelectedColors{ get; set;}

        /// <summary>
        /// Selected Sizes
        /// </summary>
        public string SelectedSizes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether selected categories should be excluded.
        /// </summary>
        public bool ReverseCategorySelection { get; set; }
        public bool EnableSkroutzAnalytics { get; set; }
        public string JSmainScript { get; set; }
        public string TrackingOrderScript { get; set; }
        public string TrackingItems { get; set; }
        public bool GetPicturesByAltitudeName { get; set; }
        public int GetLastMonths { get; set; }
        /// <summary>
        /// PageSize, MaxCount, EnableLog and SkipCategories have no field on FeedXMLFeederModel, so
        /// the configuration page cannot set them.
        /// </summary>
        public int PageSize { get; set; }
        public int MaxCount { get; set; }
        public bool EnableLog { get; set; }
        public bool SkipCategories { get; set; }
    }
}
