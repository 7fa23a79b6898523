using Nop.Core;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Menu;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nop.Plugin.Feed.XMLFeeder.Services;

/// <summary>
/// Represents the event consumer to create admin menu
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="EventConsumer"/> class.
/// </remarks>
/// <param name="pluginManager">Plugin manager</param>
/// <param name="workContext">Work context</param>
/// <param name="localizationService">Localization service</param>
/// <param name="webHelper">Web helper</param>
public class EventConsumer(IPluginManager<IPlugin> pluginManager,
    IWorkContext workContext,
    ILocalizationService localizationService,
    IWebHelper webHelper)
    : BaseAdminMenuCreatedEventConsumer(pluginManager)
{
    private readonly IWorkContext _workContext = workContext;
    private readonly ILocalizationService _localizationService = localizationService;
    private readonly IWebHelper _webHelper = webHelper;

    #region Methods   

    /// <summary>
    /// Get admin menu item
    /// </summary>
    /// <param name="plugin">Plugin</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task<AdminMenuItem> GetAdminMenuItemAsync(IPlugin plugin)
    {
        // The working language of the current request is used to pick the parent title, so the
        // title follows the language chosen in the admin area.
        var languageId = (await _workContext.GetWorkingLanguageAsync()).Id;

        // One parent entry with a single child. The parent has no Url set, so only the child opens
        // the configuration page.
        return new AdminMenuItem
        {
            Title = await _localizationService.GetLocalizedFriendlyNameAsync(plugin, languageId),
            Visible = true,
            SystemName = "Teldelor-FeedXMLFeeder-Menu",
            IconClass = "far fa-arrow-alt-circle-down",
            ChildNodes = new List<AdminMenuItem>
            {
                new AdminMenuItem
                {
                    // This title is fixed text rather than localized, so it reads the same in
                    // every admin language. The Url adds "Admin/..." directly after the store
                    // location, so it relies on that location ending with a slash.
                    Title = "Settings",
                    Url = $"{_webHelper.GetStoreLocation()}Admin/FeedXMLFeeder/Configure",
                    Visible = true,
                    SystemName = "Teldelor-XMLFeeder-Settings-Menu",
                    IconClass = "fas fa-cogs"
                },
            }
        };
    }

    /// <summary>
    /// Plugin system name
    /// </summary>
    protected override string PluginSystemName => "PromotionFeed.XMLFeeder";

    /// <summary>
    /// Menu system name after which the admin menu item is added
    /// </summary>
    protected override string BeforeMenuSystemName => "Help";

    #endregion
}
