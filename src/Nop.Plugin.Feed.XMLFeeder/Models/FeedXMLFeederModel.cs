/*
 * View model for the plugin's configuration page. It carries setting values to and from the form,
 * along with the option lists for dropdowns and multi-selects and the status messages shown after
 * an action. Labels come from the Plugins.Feed.XMLFeeder.* locale resources through
 * NopResourceDisplayName.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Mvc.ModelBinding;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Nop.Plugin.Feed.XMLFeeder.Models
{
    public class FeedXMLFeederModel
    {
        /// <summary>
        /// Every list starts empty rather than null. A new model can therefore be rendered or bound
        /// before any options or selections are filled in.
        /// </summary>
        public FeedXMLFeederModel()
        {
            AvailableCurrencies = new List<SelectListItem>();
            AvailableStores = new List<SelectListItem>();
            GeneratedFiles = new List<GeneratedFileModel>();

            // Each Selected*Ids list pairs with the Available* option list created after it: one
            // holds the chosen ids, the other the choices. XMLFeederSettings stores each selection
            // as a single string (SelectedCategories, SelectedColors, SelectedSizes), so these
            // lists have to be converted whenever settings are loaded or saved.
            SelectedCategoryIds = new List<int>();
            AvailableCategories = new List<SelectListItem>();
            
            SelectedColorAttributeIds = new List<int>();
            AvailableAttributes = new List<SelectListItem>();
            
            SelectedSizeAttributeIds = new List<int>();
            AvailableSizeAttributes = new List<SelectListItem>();
        }     
        
        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.ExportFullDescription")]
        public bool ExportFullDescription { get; set; }

        /// <summary>
        /// Holds the value of the option chosen from AvailableStores. CurrencyId below works the
        /// same way with AvailableCurrencies.
        /// </summary>
        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.Store")]
        public int StoreId { get; set; }
        public IList<SelectListItem> AvailableStores { get; set; }

        /// <summary>
        /// Labelled with the StaticFilePath resource. Each entry pairs a store name with the URL of
        /// the feed file generated for that store.
        /// </summary>
        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.StaticFilePath")]
        public IList<GeneratedFileModel> GeneratedFiles { set; get; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.ActivationCode")]
        public string ActivationCode { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.Currency")]
        public int CurrencyId { get; set; }
        public IList<SelectListItem> AvailableCurrencies { get; set; }

        /// <summary>
        /// GenerateFeedResult, AuthedicationOK and SaveResult have no display attribute. They pass
        /// outcome text back to the page and are not labelled inputs.
        /// </summary>
        public string GenerateFeedResult { get; set; }
        public string AuthedicationOK { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.TaskEnabled")]
        public bool TaskEnabled { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.GenerateStaticFileEachMinutes")]
        public int GenerateStaticFileEachMinutes { get; set; }
        public string SaveResult { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.ImageSize")]
        public int ImageSize { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.ShowNotAvailable")]
        public bool ShowNotAvailable { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.FreeShippingCost")]
        public decimal FreeShippingCost { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.ShippingCost")]
        public decimal ShippingCost { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.CashOnDeliveryCost")]
        public decimal CashOnDeliveryCost { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.AvailableNameOnNoStock")]
        public string AvailableNameOnNoStock { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.AvailableStockName")]
        public string AvailableStockName { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.GetPicturesByAltitudeName")]
        public bool GetPicturesByAltitudeName { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.GetLastMonths")]
        public int GetLastMonths { get; set; }

        /// <summary>
        /// UIHint("MultiSelect") tells the view to render this property with the editor template
        /// named MultiSelect, filled from AvailableCategories.
        /// </summary>
        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.Categories")]
        [UIHint("MultiSelect")]
        public IList<int> SelectedCategoryIds { get; set; }
        public IList<SelectListItem> AvailableCategories { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.ColorAttribute")]
        [UIHint("MultiSelect")]
        public IList<int> SelectedColorAttributeIds { get; set; }
        public IList<SelectListItem> AvailableAttributes { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.SizeAttribute")]
        [UIHint("MultiSelect")]
        public IList<int> SelectedSizeAttributeIds { get; set; }
        public IList<SelectListItem> AvailableSizeAttributes { get; set; }

        /// <summary>
        /// The resource texts for this flag describe exporting only the categories that are not in
        /// SelectedCategoryIds, instead of only those that are.
        /// </summary>
        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.ReverseCategorySelection")]
        public bool ReverseCategorySelection { get; set; }

        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.EnableSkroutzAnalytics")]
        public bool EnableSkroutzAnalytics { get; set; }
        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.JSmainScript")]
        public string JSmainScript { get; set; }
        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.TrackingOrderScript")]
        public string TrackingOrderScript { get; set; }
        [NopResourceDisplayName("Plugins.Feed.XMLFeeder.TrackingItems")]
        public string TrackingItems { get; set; }

        #region My GenrateModesl
        /// <summary>
        /// Nested, so other code refers to it as FeedXMLFeederModel.GeneratedFileModel. Each
        /// instance is one row of GeneratedFiles.
        /// </summary>
        public class GeneratedFileModel
        {
            public string StoreName { get; set; }
            public string FileUrl { get; set; }
        }
        #endregion
    }
}
