/*
 * Scheduled task that finds the installed plugin registered under a fixed system name. It casts
 * that plugin's instance to XMLFeederService and asks it to generate a static file for each store.
 * It returns quietly when the plugin is missing, not installed, or of another type.
 */
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Logging;
using Nop.Services.Plugins;
using Nop.Services.ScheduleTasks;
using Nop.Services.Stores;
using System;
using System.Threading.Tasks;

namespace Nop.Plugin.Feed.XMLFeeder
{
    /// <summary>
    /// Static file generation
    /// </summary>
    public class StaticFileGenerationTask : IScheduleTask
    {
        /// <summary>
        /// Executes a task
        /// </summary>
        public async Task ExecuteAsync()
        {


            var pluginService = EngineContext.Current.Resolve<IPluginService>();

            var pluginDescriptor = await pluginService.GetPluginDescriptorBySystemNameAsync<IPlugin>("PromotionFeed.XMLFeeder", LoadPluginsMode.InstalledOnly);
            if (pluginDescriptor == null) return;

            var storeService = EngineContext.Current.Resolve<IStoreService>();

            if (pluginDescriptor == null || !pluginDescriptor.Installed)
                return;

            // get an instance of the plugin
            var plugin = pluginDescriptor.Instance<IPlugin>() as XMLFeederService;
            // A null here means the plugin instance is some other IPlugin type, so nothing is
            // generated.
            if (plugin == null)
                return;

            var stores = await storeService.GetAllStoresAsync();
            // Stores are handled one after another, so an exception for one store stops the rest.
            foreach (var store in stores)
            {
                await plugin.GenerateStaticFile(store);
            }



        }
    }
}
