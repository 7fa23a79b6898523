/*
 * Admin pages that list all plugin descriptors and install or uninstall one plugin by system name.
 * The shared descriptor service is the one record of which plugins are installed. Install runs the
 * plugin's InstallAsync and marks it installed. It then builds each NopMigration class in the
 * plugin's assembly through the engine and calls Up on them in ascending attribute version, which
 * is the migration date in ticks.
 */
using System.Reflection;
using FluentMigrator;
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Infrastructure;
using Nop.Data.Migrations;
using Nop.Services.Plugins;

namespace XMLFeeder.Example.Areas.Admin.Controllers;

/// <summary>
/// The plugin list: install, uninstall and configure
/// </summary>
[Area("Admin")]
public class PluginController(IPluginService pluginService) : Controller
{
    public async Task<IActionResult> List()
    {
        return View(await pluginService.GetPluginDescriptorsAsync<IPlugin>(LoadPluginsMode.All));
    }

    [HttpPost]
    public async Task<IActionResult> Install(string systemName)
    {
        // Only not-installed descriptors are searched, so installing an already installed plugin,
        // or an unknown name, gives 404.
        var descriptor = await pluginService.GetPluginDescriptorBySystemNameAsync<IPlugin>(systemName, LoadPluginsMode.NotInstalledOnly);
        if (descriptor == null)
            return NotFound();

        // Installed is set only after InstallAsync returns, so if it throws, the descriptor stays
        // not installed and no migration runs.
        await descriptor.Instance<IPlugin>().InstallAsync();
        descriptor.Installed = true;

        // then the plugin's migrations, in date order
        foreach (var migration in descriptor.PluginType.Assembly.GetTypes()
                     .Select(t => (Type: t, Attribute: t.GetCustomAttribute<NopMigrationAttribute>()))
                     .Where(m => m.Attribute != null).OrderBy(m => m.Attribute.Version))
            ((MigrationBase)EngineContext.Current.ResolveUnregistered(migration.Type)).Up();

        return RedirectToAction(nameof(List));
    }

    [HttpPost]
    public async Task<IActionResult> Uninstall(string systemName)
    {
        // The default mode is InstalledOnly, so a name that is unknown or not installed gives 404.
        var descriptor = await pluginService.GetPluginDescriptorBySystemNameAsync<IPlugin>(systemName);
        if (descriptor == null)
            return NotFound();

        await descriptor.Instance<IPlugin>().UninstallAsync();
        descriptor.Installed = false;
        return RedirectToAction(nameof(List));
    }
}
