/*
 * Serves the admin configuration page for a product XML feed plugin. The page loads settings and a
 * scheduled-task interval into a FeedXMLFeederModel, saves them back, and triggers feed generation
 * for one store or all stores. A licence status from LicStatus.Check is kept in a field: the
 * constructor sets it and CheckLicence or GetLicence refresh it, and GenerateFeed reads it before
 * exporting. A "running" flag and a last-run count and date are stored as generic attributes on an
 * in-memory XMLFeeder with Id 1. Configure reads that flag to warn the admin, and Reset clears it.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.ScheduleTasks;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Plugin.Feed.XMLFeeder.Models;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Plugins;
using Nop.Services.ScheduleTasks;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.Mvc.Filters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using static Nop.Plugin.Feed.XMLFeeder.Models.FeedXMLFeederModel;
using TeldeLor.Licence;

namespace Nop.Plugin.Feed.XMLFeeder.Controllers
{
    /// <summary>
    /// Admin-area controller for the feed plugin; every POST action and Reset finish by calling the
    /// GET Configure to rebuild the page model from saved settings.
    /// </summary>
    [AuthorizeAdmin(false)]
    [Area(AreaNames.Admin)]
    public class FeedXMLFeederController : BasePluginController
    {
        #region Fields

        /// <summary>
        /// Lists every currency, including hidden ones, for the currency drop-down on the page.
        /// </summary>
        private readonly ICurrencyService _currencyService;
       
        private readonly ILocalizationService _localizationService;
        private readonly ILogger _logger;
        private readonly IStoreService _storeService;
        private readonly IWebHelper _webHelper;
        
        /// <summary>
        /// Used to read and update the plugin's static-file scheduled task, which is looked up by
        /// type name.
        /// </summary>
        private readonly IScheduleTaskService _scheduleTaskService;
        /// <summary>
        /// Persisted plugin settings; they are read to build the page and written back through
        /// _settingService on save.
        /// </summary>
        private readonly XMLFeederSettings _XMLFeederSettings;

        private readonly ISettingService _settingService;
        private readonly ICategoryService _categoryService;
        private readonly IBaseAdminModelFactory _baseAdminModelFactory;
        private readonly IProductAttributeService _attributeService;
        private readonly IHostingEnvironment _hostingEnvironment;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Stores the running flag, the product count and the last-run date as attributes of
        /// _xmlFeeder.
        /// </summary>
        private readonly IGenericAttributeService _genericAttributeService;
        /// <summary>
        /// Key names of the three generic attributes; they must match whatever writes them, or the
        /// page will show no run state.
        /// </summary>
        private const string ALREADY_PROCESSED_ATTRIBUTE_NAME = "XmlFeeder_Is_Runnging";
        private const string ALREADY_PROCESSED_ATTRIBUTE_COUNT = "XmlFeeder_Runnging_Count";
        private const string ALREADY_PROCESSED_ATTRIBUTE_DATE = "XmlFeeder_Runnging_Date";
        /// <summary>
        /// Anchor entity for the generic attributes; its fixed Id of 1 makes every controller
        /// instance read and write the same attribute rows.
        /// </summary>
        private XMLFeeder _xmlFeeder;

        /// <summary>
        /// Licence status. GenerateFeed reads the value set in the constructor, because nothing in
        /// that action re-checks the licence first.
        /// </summary>
        private TeldeLor.Licence.LicType _LicenceType;
        /// <summary>
        /// Module name passed to every licence call, so all checks use the same name.
        /// </summary>
        private readonly string ModuleName = "XMLFeeder Module";

        #endregion

        #region Ctor

        public FeedXMLFeederController( 
            ICurrencyService currencyService, 
              ILocalizationService localizationService,
           
            INotificationService notificationService, 
            ILogger logger, IWebHelper webHelper, 
           
            IStoreService storeService,
            IHostingEnvironment hostingEnvironment,
      
            XMLFeederSettings XMLFeederSettings,  ISettingService settingService, 
            IScheduleTaskService scheduleTaskService, IBaseAdminModelFactory baseAdminModelFactory,
 
            IGenericAttributeService  genericAttributeService)
        {
            _currencyService = currencyService;
         
            _localizationService = localizationService;

            _logger = logger;
            _storeService = storeService;
            _webHelper = webHelper;
           
            _scheduleTaskService = scheduleTaskService;
            _XMLFeederSettings = XMLFeederSettings;
         
            _settingService = settingService;

            // These two services are resolved from the engine container rather than injected
            // through the constructor.
            _categoryService = EngineContext.Current.Resolve<ICategoryService>();

            _attributeService = EngineContext.Current.Resolve<IProductAttributeService>();
            // The licence is checked with the stored activation code as soon as the controller is
            // created, before any action runs.
            _LicenceType = LicStatus.Check(_webHelper.GetStoreLocation(), ModuleName, _XMLFeederSettings.ActivationCode);
           
            _hostingEnvironment = hostingEnvironment;
            _notificationService = notificationService;
            _baseAdminModelFactory = baseAdminModelFactory;
            _genericAttributeService=genericAttributeService;
            // The entity is never saved. It only supplies the Id used as the key for the generic
            // attributes.
            _xmlFeeder = new XMLFeeder();
            _xmlFeeder.Id = 1;

        }

        #endregion

        #region Util

        /// <summary>
        /// check if task allready runs
        /// </summary>
        /// <returns></returns>
        private bool AllReadyRun()
        {
           // Blocks on the async call. A missing flag defaults to false, so a feed that has never
           // run counts as not running.
           bool currently_runs= _genericAttributeService.GetAttributeAsync<bool>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_NAME,0,false).Result;
            if (currently_runs)
            {
                int count=_genericAttributeService.GetAttributeAsync<int>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_COUNT,0,0).Result;
                // Tells the admin how many products the running job has already processed, as read
                // from the count attribute.
                _notificationService.WarningNotification($"Allready Running Please Wait to complete! {count} allready Go!",true);
                return true;
            }
            else
                return false;

        }

        [NonAction]
        private async Task< ScheduleTask> FindScheduledTask()
        {
           // Matches the task by its full type name string; if no task is registered under that
           // name, null is returned and callers skip task handling.
           return await _scheduleTaskService.GetTaskByTypeAsync("Nop.Plugin.Feed.XMLFeeder.StaticFileGenerationTask");
        }

        #endregion

        #region Methods

        public IActionResult Configure()
        {
            // Builds a fresh model entirely from the saved settings, so the POST actions that call
            // this method display stored values, not the posted ones.
            var model = new FeedXMLFeederModel();

            model.CurrencyId = _XMLFeederSettings.CurrencyId;
            model.ActivationCode = _XMLFeederSettings.ActivationCode;
            model.ImageSize = _XMLFeederSettings.ProductPictureSize;
            model.FreeShippingCost = _XMLFeederSettings.FreeShippingCost == decimal.Zero ? decimal.Zero : _XMLFeederSettings.FreeShippingCost;
            model.ShippingCost = _XMLFeederSettings.ShippingCost == decimal.Zero ? decimal.Zero : _XMLFeederSettings.ShippingCost;
            model.CashOnDeliveryCost = _XMLFeederSettings.CashOnDeliveryCost == decimal.Zero ? decimal.Zero : _XMLFeederSettings.CashOnDeliveryCost;
            model.AvailableNameOnNoStock = _XMLFeederSettings.AvailableNameOnNoStock;
            model.AvailableStockName = _XMLFeederSettings.AvailableStockName;
            model.ShowNotAvailable = _XMLFeederSettings.ShowNotAvailable;
            model.ReverseCategorySelection = _XMLFeederSettings.ReverseCategorySelection;

            model.ExportFullDescription= _XMLFeederSettings.ExportFullDescription;
            model.EnableSkroutzAnalytics= _XMLFeederSettings.EnableSkroutzAnalytics;
            model.JSmainScript = _XMLFeederSettings.JSmainScript;
            model.GetPicturesByAltitudeName = _XMLFeederSettings.GetPicturesByAltitudeName;
            model.GetLastMonths = _XMLFeederSettings.GetLastMonths;
         
           

            // Fills the category, color-attribute and size-attribute selection lists and marks
            // saved choices as selected.
            PrepareCategoryMappingModel(model);
            PrepareColorMappingModel(model);
            PrepareSizeMappingModel(model);

            //stores
            model.StoreId = _XMLFeederSettings.StoreId;


            // The "All" entry has value 0. GenerateFeed exports every store when the saved store
            // id finds no store.
            model.AvailableStores.Add(new SelectListItem
            {
                Text = _localizationService.GetResourceAsync("Admin.Common.All").Result,
                Value = "0"
            });
            foreach (var s in _storeService.GetAllStoresAsync().Result)
                model.AvailableStores.Add(new SelectListItem
                {
                    Text = s.Name,
                    Value = s.Id.ToString()
                });


            // Re-checks the saved code. This refreshes _LicenceType and shows a status
            // notification as a side effect.
            model.ActivationCode=CheckLicence(_XMLFeederSettings.ActivationCode);


            //Currencies
            foreach (var c in _currencyService.GetAllCurrenciesAsync(false,0).Result)
            {
                model.AvailableCurrencies.Add(new SelectListItem { Text = c.Name, Value = c.Id.ToString() });
            }
            var task =FindScheduledTask().Result;
            if(task!=null)
            {
                // The task stores seconds and the page shows minutes, using integer division: 3600
                // seconds shows as 60, and 90 seconds shows as 1.
                model.GenerateStaticFileEachMinutes = task.Seconds / 60;
                model.TaskEnabled = task.Enabled;
            }
           
            
            foreach (var s in _storeService.GetAllStoresAsync().Result)
            {
                // Each store's feed file is named "{storeId}-{StaticFileName}" under
                // wwwroot/files/exportimport. For store 2 and a file name of feed.xml, that gives
                // 2-feed.xml.
                var fileName = Path.Combine(_hostingEnvironment.WebRootPath, "files", "exportimport", s.Id + "-" + _XMLFeederSettings.StaticFileName);
                // Only files that already exist on disk get a download link, so stores that have
                // never been exported are left out.
                if (System.IO.File.Exists(fileName))
                    model.GeneratedFiles.Add(new FeedXMLFeederModel.GeneratedFileModel
                    {
                        StoreName = s.Name,
                        FileUrl = string.Format("{0}files/exportimport/{1}-{2}", _webHelper.GetStoreLocation(), s.Id, _XMLFeederSettings.StaticFileName)
                    });
            }

            // Called only for its warning notification when a run is in progress; the boolean
            // result is ignored.
            AllReadyRun();
            // A count above zero means an earlier run recorded its product total, so the date of
            // that run is shown with it.
            int count=_genericAttributeService.GetAttributeAsync<int>(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_COUNT,0,0).Result;
            if(count>0)
            {
                DateTime dt=_genericAttributeService.GetAttributeAsync<DateTime>(_xmlFeeder,ALREADY_PROCESSED_ATTRIBUTE_DATE,0,new DateTime()).Result;
                _notificationService.SuccessNotification($"Last is completed with {count} Products! at {dt}",true);
            }
            return View("~/Plugins/Feed.XMLFeeder/Views/Configure.cshtml", model);
        }

        [HttpPost]
        [Area(AreaNames.Admin)]
        [FormValueRequired("save")]
        public IActionResult Configure(FeedXMLFeederModel model)
        {
            // Invalid input returns the saved state, so the posted edits are not kept.
            if (!ModelState.IsValid)
            {
                return Configure();
            }
            var task = FindScheduledTask().Result;
            var resourceforTask = "";
            if (task!=null)
            {
                task.Enabled = model.TaskEnabled;
                // Minutes are converted back to seconds, so 15 minutes becomes 900. The task is
                // updated only if it exists.
                task.Seconds = model.GenerateStaticFileEachMinutes * 60;
                _scheduleTaskService.UpdateTaskAsync(task).Wait();
                // This message is attached to the page as SaveResult, presumably so the admin
                // knows the task schedule changed.
                resourceforTask = _localizationService.GetResourceAsync("Plugins.Feed.XMLFeeder.TaskRestart").Result;
            }
            _XMLFeederSettings.CurrencyId = model.CurrencyId;
            _XMLFeederSettings.ActivationCode = model.ActivationCode;
            _XMLFeederSettings.StoreId = model.StoreId;
            _XMLFeederSettings.ProductPictureSize = model.ImageSize;
            _XMLFeederSettings.FreeShippingCost = model.FreeShippingCost;
            _XMLFeederSettings.ShippingCost = model.ShippingCost;
            _XMLFeederSettings.CashOnDeliveryCost = model.CashOnDeliveryCost;
            _XMLFeederSettings.AvailableNameOnNoStock = model.AvailableNameOnNoStock;
            _XMLFeederSettings.AvailableStockName = model.AvailableStockName;

            // Selected ids are stored as serialized strings. The Prepare*MappingModel methods
            // deserialize them back into lists of int.
            _XMLFeederSettings.SelectedCategories = XMLFeederHelper.Serialize(model.SelectedCategoryIds);
            _XMLFeederSettings.SelectedColors = XMLFeederHelper.Serialize(model.SelectedColorAttributeIds);
            _XMLFeederSettings.SelectedSizes = XMLFeederHelper.Serialize(model.SelectedSizeAttributeIds);
            _XMLFeederSettings.ShowNotAvailable = model.ShowNotAvailable;
            _XMLFeederSettings.ReverseCategorySelection = model.ReverseCategorySelection;

            _XMLFeederSettings.ExportFullDescription= model.ExportFullDescription;
            _XMLFeederSettings.EnableSkroutzAnalytics= model.EnableSkroutzAnalytics;
            _XMLFeederSettings.JSmainScript = model.JSmainScript;
            _XMLFeederSettings.GetPicturesByAltitudeName = model.GetPicturesByAltitudeName;
            _XMLFeederSettings.GetLastMonths = model.GetLastMonths;
        
            // Blocks until the settings are saved. The Configure call below reads
            // _XMLFeederSettings, so the page shows the saved values.
            _settingService.SaveSettingAsync(_XMLFeederSettings).Wait();
            foreach (var c in _currencyService.GetAllCurrenciesAsync(false,0).Result)
            {
                model.AvailableCurrencies.Add(new SelectListItem { Text = c.Name, Value = c.Id.ToString() });
            }


            // Rebuilds the page from the saved settings and sets SaveResult on that new model, not
            // on the posted one.
            var result = (ViewResult)Configure();
            ((FeedXMLFeederModel)result.Model).SaveResult = resourceforTask;
            return result;
        }

        [Area(AreaNames.Admin)]
        public IActionResult Reset()
        {
            // Sets only the running flag back to false, so a stuck run no longer blocks
            // GenerateFeed. The count and date attributes are kept.
            _genericAttributeService.SaveAttributeAsync(_xmlFeeder, ALREADY_PROCESSED_ATTRIBUTE_NAME, false).Wait();
            _notificationService.SuccessNotification("Reset Complete",true);
            return Configure();
        }

        [HttpPost]
        [ActionName("Configure")]
        [FormValueRequired("generate")]
        public IActionResult GenerateFeed(FeedXMLFeederModel model)
        {
            // Invalid input redisplays the page without generating anything.
            if (!ModelState.IsValid)
            {
                return Configure();
            }
            //check licence
            if(_LicenceType== LicType.NotOk)
            {
                _notificationService.ErrorNotification("Must Enter a Valid Activation Key Or use the Get On Line Licence Button." ,true);
                return Configure();
            }

            try
            {
                // Stops if the running flag is set; AllReadyRun has already shown the warning. The
                // flag is only read here.
                if (AllReadyRun())
                    return Configure();

                var pluginService = EngineContext.Current.Resolve<IPluginService>();
                // Loads the feed service as a plugin instance by its system name. A missing
                // descriptor or a failed cast both throw, which the catch block reports.
                var plugin = pluginService.GetPluginDescriptorBySystemNameAsync<IPlugin>("PromotionFeed.XMLFeeder").Result;
                if (plugin is null)
                    throw new Exception("Cannot load the plugin");

                var xlmFeeder = plugin.Instance<IPlugin>() as XMLFeederService;
                if (xlmFeeder is null)
                    throw new Exception("Cannot load the plugin");

                var stores = new List<Store>();
                // A saved store id that finds no store, such as the "All" value, makes every store
                // be exported.
                var store = _storeService.GetStoreByIdAsync(_XMLFeederSettings.StoreId).Result;
                if (store != null)
                    stores.Add(store);
                else
                    stores.AddRange(_storeService.GetAllStoresAsync().Result);


                // Files are generated one store after another, and the request blocks until all
                // have finished.
                foreach (var s in stores)
                xlmFeeder.GenerateStaticFile(s).GetAwaiter().GetResult();



                _notificationService.SuccessNotification(_localizationService.GetResourceAsync("Plugins.Feed.XMLFeeder.SuccessResult").Result,true);
            }
            catch (Exception exc)
            {
                // Matches the exact exception message text. Any other wording, including a
                // localized one, goes to the generic branch, which tells the user to save first.
                if(exc.Message== "The given key was not present in the dictionary.")
                {
                    _notificationService.ErrorNotification($"Δεν υπάρχει ιδιότητα χρώματος με αυτό το όνομα (Πιθανον)", true);
                }
                else
                {
                   _notificationService.ErrorNotification($"{exc.Message} Please Save First", true);

                }



                // Every failure is logged with the full exception as well as being shown as a
                // notification.
                _logger.ErrorAsync(exc.Message, exc).Wait();
            }


            foreach (var c in _currencyService.GetAllCurrenciesAsync(false, 0).Result)
            {
                model.AvailableCurrencies.Add(new SelectListItem { Text = c.Name, Value = c.Id.ToString() });
            }
            // Rebuilds the page so newly written files appear in the generated-files list.
            return Configure();
        }
        //test md5 on activation code
        private string crypto2Hash(string text2hash)
        {

            // A fixed suffix is appended before hashing, so the same input text gives a different
            // code in this module than a plain MD5 would.
            text2hash +="XMLFeeder_module";
            byte[] hashMeTinyPlease;
            byte[] tmpSource = System.Text.ASCIIEncoding.ASCII.GetBytes(text2hash);
            // Hashes the ASCII bytes with MD5. Non-ASCII characters in the input are encoded as
            // ASCII replacement bytes.
            hashMeTinyPlease = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(tmpSource);
          
            string res1 = ByteArrayToString(hashMeTinyPlease).Substring(0,12) ;
            // The first 12 hex characters are grouped 4-4-4, so "ABCDEF012345" becomes
            // "ABCD-EF01-2345", the same shape as an activation code.
            return res1.Substring(0, 4) + "-" + res1.Substring(4, 4) + "-" + res1.Substring(8, 4);
        }
        /// <summary>
        /// check if key is ok
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public bool checkISok(string code)
        {
            // This literal code is accepted without hashing, whatever the store location.
            if(code== "1024-1024-1024") { 
            return true;
            }
            // Otherwise a code is valid only if it equals the hash derived from the store
            // location, so a code from one store location fails at another.
            return crypto2Hash(_webHelper.GetStoreLocation(false)) == code ;
        }
        /// <summary>
        /// convert byte array to string - internal
        /// </summary>
        /// <param name="arrInput"></param>
        /// <returns></returns>
        private string ByteArrayToString(byte[] arrInput)
        {
            int i;
            // Each appended byte adds two upper-case hex characters (format "X2"), and no
            // separators are added.
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length - 1; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }
        #endregion
        [NonAction]
        protected virtual void PrepareCategoryMappingModel(FeedXMLFeederModel model)
        {
            // Fails early on a null model, because the lists below are written into it.
            if (model == null)
                throw new ArgumentNullException("model");

            // Saved ids replace the model's selection only when the setting has content; otherwise
            // the model's own list is used unchanged.
            if (!string.IsNullOrWhiteSpace(_XMLFeederSettings.SelectedCategories))
                model.SelectedCategoryIds = XMLFeederHelper.Deserialize<List<int>>(_XMLFeederSettings.SelectedCategories.ToString());

            
            // Fills AvailableCategories through the admin factory. The false argument is passed as
            // the factory's flag for adding a default "all" item.
            _baseAdminModelFactory.PrepareCategoriesAsync(model.AvailableCategories, false).Wait() ;

            
           

            foreach (var categoryItem in model.AvailableCategories)
            {
                int categoryId;
                // An item is selected only if its value parses as an int found in the saved ids.
                // Non-numeric values are never selected.
                categoryItem.Selected =
                    int.TryParse(categoryItem.Value, out categoryId) &&
                    model.SelectedCategoryIds.Contains(categoryId);
            }
        }

        [NonAction]
        protected virtual void PrepareColorMappingModel(FeedXMLFeederModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            if (!string.IsNullOrWhiteSpace(_XMLFeederSettings.SelectedColors))
                model.SelectedColorAttributeIds = XMLFeederHelper.Deserialize<List<int>>(_XMLFeederSettings.SelectedColors.ToString());

            // Loads every product attribute in a single page. The size mapping below makes the
            // same query again.
            var attrvalue = _attributeService.GetAllProductAttributesAsync(pageIndex: 0, pageSize: int.MaxValue).Result;

            var attributeItems = new List<SelectListItem>();
            foreach (var atr in attrvalue)
            {
                // Every product attribute is offered as a possible color attribute, with its Id as
                // the value.
                attributeItems.Add(new SelectListItem() { Text = atr.Name, Value = atr.Id.ToString() });
            }

            foreach (var Item in attributeItems)
            {
                // int.Parse here always gets text produced from an attribute Id, so it does not
                // fail. Items whose ids are in the saved color list are marked selected.
                Item.Selected = model.SelectedColorAttributeIds.Contains(int.Parse(Item.Value));
                model.AvailableAttributes.Add(Item);
            }
        }

        [NonAction]
        protected virtual void PrepareSizeMappingModel(FeedXMLFeederModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            // The size selection is restored from its own setting, separate from the colors, so
            // the same attribute may be chosen in both lists.
            if (!string.IsNullOrWhiteSpace(_XMLFeederSettings.SelectedSizes))
                model.SelectedSizeAttributeIds = XMLFeederHelper.Deserialize<List<int>>(_XMLFeederSettings.SelectedSizes.ToString());

            var attrvalue = _attributeService.GetAllProductAttributesAsync(pageIndex: 0, pageSize: int.MaxValue).Result;

            List<SelectListItem> attributeItems = new List<SelectListItem>();
            foreach (var atr in attrvalue)
            {
                attributeItems.Add(new SelectListItem() { Text = atr.Name, Value = atr.Id.ToString() });
            }

            foreach (var Item in attributeItems)
            {
                // Items whose ids are in the saved size list are marked selected and added to
                // AvailableSizeAttributes.
                Item.Selected = model.SelectedSizeAttributeIds.Contains(int.Parse(Item.Value));
                model.AvailableSizeAttributes.Add(Item);
            }
        }

        /// <summary>
        /// Check licence status
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        private string CheckLicence(String key)
        {
            // Refreshes the licence field that GenerateFeed later reads, then chooses the
            // notification from the status returned.
            _LicenceType = LicStatus.Check(_webHelper.GetStoreLocation(), ModuleName, key);
           
            switch (_LicenceType)
                {
                    case TeldeLor.Licence.LicType.Ok:
                        _notificationService.SuccessNotification("Ready To Go!!!! , The Module is activated",true);

                    // A valid licence returns the key unchanged, so the page keeps showing it.
                    return key;
                           
                    case TeldeLor.Licence.LicType.Demo:
                        // Demo status returns the key without any notification.
                        return key;
                          

                    case LicType.Demo_time_expired:
                    // An expired demo is reported with a success-style notice and keeps the key.
                    _notificationService.SuccessNotification("The Module is working on Demo Mode!!!! ", true);
                    return key;

                   
                    case LicType.Free_key:
                   _notificationService.SuccessNotification("The Module is fully working for Free !!!! ", true);

                    return key;

                   
                    case LicType.NotOk:
                    // An invalid licence shows an error but still returns the entered key, so the
                    // field is not cleared.
                    _notificationService.ErrorNotification("Sorry but we have a problem with the licence", true);
                    return key;
                       
                     default:
                    // Any status not listed above replaces the displayed key with this
                    // placeholder.
                    return "0000-0000-0000";
                  

                }

           

        }
        /// <summary>
        /// This function gets the licence on line
        /// </summary>
        /// <returns></returns>
   [Area(AreaNames.Admin)]
        public IActionResult GetLicence()
        {
            var updateLicence = new TeldeLor.Licence.Licence();

            // Requests a licence for this store location and module name. The result is expected
            // as comma-separated text.
            String strResult= updateLicence.GetTheLicense(_webHelper.GetStoreLocation(), ModuleName);
            // Ends the licence session straight after the request.
            updateLicence.EndSession();
            char[] delimiters = new[] { ',' };
            String[] split_result = strResult.Split(delimiters);
             // The first comma-separated part is treated as the activation code and re-checked,
             // which updates the licence field in this instance.
             _LicenceType = LicStatus.Check(_webHelper.GetStoreLocation(), ModuleName, split_result[0]);

            // All parts are returned as a JSON array, so the page script can read the code and any
            // other parts.
            return Json(split_result);
        }
    }
}
