// Stand-in for nopCommerce's plugin services: descriptors read from plugin.json, plugin instances made from the app's services.
using System.Reflection;
using Nop.Core.Infrastructure;

namespace Nop.Services.Plugins
{
    public enum LoadPluginsMode
    {
        All = 0,
        InstalledOnly = 10,
        NotInstalledOnly = 20
    }

    public interface IPlugin
    {
        PluginDescriptor PluginDescriptor { get; set; }

        string GetConfigurationPageUrl();

        Task InstallAsync();

        Task UninstallAsync();
    }

    public abstract class BasePlugin : IPlugin
    {
        public virtual PluginDescriptor PluginDescriptor { get; set; }

        public virtual string GetConfigurationPageUrl() => null;

        public virtual Task InstallAsync() => Task.CompletedTask;

        public virtual Task UninstallAsync() => Task.CompletedTask;
    }

    public interface IMiscPlugin : IPlugin
    {
    }

    /// <summary>A plugin's plugin.json, and whether the host has it installed</summary>
    public class PluginDescriptor
    {
        public string SystemName { get; set; }
        public string FriendlyName { get; set; }
        public string Version { get; set; }
        public string FileName { get; set; }
        public bool Installed { get; set; }

        /// <summary>The class implementing IPlugin in the plugin's assembly</summary>
        public Type PluginType => _pluginType ??= Assembly.Load(Path.GetFileNameWithoutExtension(FileName)).GetTypes()
            .First(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract);
        private Type _pluginType;

        public TPlugin Instance<TPlugin>() where TPlugin : class, IPlugin
        {
            var plugin = (TPlugin)EngineContext.Current.ResolveUnregistered(PluginType);
            plugin.PluginDescriptor = this;
            return plugin;
        }
    }

    public interface IPluginService
    {
        Task<IList<PluginDescriptor>> GetPluginDescriptorsAsync<TPlugin>(LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly) where TPlugin : class, IPlugin;

        Task<PluginDescriptor> GetPluginDescriptorBySystemNameAsync<TPlugin>(string systemName, LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly) where TPlugin : class, IPlugin;
    }

    public class PluginService(IList<PluginDescriptor> descriptors) : IPluginService
    {
        /// <summary>
        /// Unlike nopCommerce, this stub takes no customer, store or group filter: only the plugin
        /// type and the installed state pick descriptors.
        /// </summary>
        public Task<IList<PluginDescriptor>> GetPluginDescriptorsAsync<TPlugin>(LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly) where TPlugin : class, IPlugin
        {
            return Task.FromResult<IList<PluginDescriptor>>(descriptors.Where(d => typeof(TPlugin).IsAssignableFrom(d.PluginType) && loadMode switch
            {
                LoadPluginsMode.InstalledOnly => d.Installed,
                LoadPluginsMode.NotInstalledOnly => !d.Installed,
                _ => true
            }).ToList());
        }

        public async Task<PluginDescriptor> GetPluginDescriptorBySystemNameAsync<TPlugin>(string systemName, LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly) where TPlugin : class, IPlugin
        {
            return (await GetPluginDescriptorsAsync<TPlugin>(loadMode))
                .FirstOrDefault(d => d.SystemName.Equals(systemName, StringComparison.InvariantCultureIgnoreCase));
        }
    }

    public interface IPluginManager<TPlugin> where TPlugin : class, IPlugin
    {
        Task<TPlugin> LoadPluginBySystemNameAsync(string systemName);
    }

    /// <summary>Loads installed plugins only</summary>
    public class PluginManager<TPlugin>(IPluginService pluginService) : IPluginManager<TPlugin> where TPlugin : class, IPlugin
    {
        public async Task<TPlugin> LoadPluginBySystemNameAsync(string systemName)
        {
            return (await pluginService.GetPluginDescriptorBySystemNameAsync<TPlugin>(systemName))?.Instance<TPlugin>();
        }
    }
}

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin : Nop.Services.Plugins.IPlugin
    {
        Task<IList<string>> GetWidgetZonesAsync();

        string GetWidgetViewComponentName(string widgetZone);
    }
}

namespace Nop.Data.Migrations
{
    public enum MigrationProcessType
    {
        NoMatter
    }

    /// <summary>A migration whose version is the ticks of its date, "yyyy/MM/dd HH:mm:ss:fffffff"</summary>
    public class NopMigrationAttribute : FluentMigrator.MigrationAttribute
    {
        /// <summary>
        /// The process type is ignored in this stub, whereas nopCommerce keeps it on the attribute
        /// to decide at which stage the migration runs.
        /// </summary>
        public NopMigrationAttribute(string dateTime, string description, MigrationProcessType targetMigrationProcess)
            : base(DateTime.ParseExact(dateTime, "yyyy/MM/dd HH:mm:ss:fffffff", System.Globalization.CultureInfo.InvariantCulture).Ticks, description)
        {
        }
    }
}
