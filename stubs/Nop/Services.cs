// Stand-in for nopCommerce's settings, localization, logging, generic attribute, notification and schedule task services, kept in memory.
using System.ComponentModel;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Logging;
using Nop.Core.Domain.ScheduleTasks;
using Nop.Data;
using Nop.Services.Plugins;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        ISettings LoadSetting(Type type);

        Task SaveSettingAsync<T>(T settings) where T : ISettings, new();

        Task DeleteSettingAsync<T>() where T : ISettings, new();
    }

    /// <summary>Each property of a settings class is kept as text under "typename.propertyname"</summary>
    public class SettingService(CatalogData catalog) : ISettingService
    {
        private readonly Dictionary<string, string> _settings = catalog.Settings;

        private static string Key(Type type, string property) => $"{type.Name}.{property}".ToLowerInvariant();

        /// <summary>
        /// Stored text that the converter cannot read makes this stub throw, whereas nopCommerce
        /// skips such a property and leaves its default value.
        /// </summary>
        public ISettings LoadSetting(Type type)
        {
            var settings = Activator.CreateInstance(type);
            lock (_settings)
                foreach (var property in type.GetProperties().Where(p => p.CanWrite))
                    if (_settings.TryGetValue(Key(type, property.Name), out var value))
                        property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));

            return (ISettings)settings;
        }

        /// <summary>
        /// Unlike nopCommerce, there is no store id and nothing goes to a database: values live
        /// only in the catalog's dictionary while the process runs.
        /// </summary>
        public Task SaveSettingAsync<T>(T settings) where T : ISettings, new()
        {
            lock (_settings)
                foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead))
                    _settings[Key(typeof(T), property.Name)] = TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(property.GetValue(settings));

            return Task.CompletedTask;
        }

        public Task DeleteSettingAsync<T>() where T : ISettings, new()
        {
            lock (_settings)
                foreach (var property in typeof(T).GetProperties())
                    _settings.Remove(Key(typeof(T), property.Name));

            return Task.CompletedTask;
        }
    }
}

namespace Nop.Services.Localization
{
    public interface ILanguageService
    {
        Task<IList<Language>> GetAllLanguagesAsync();
    }

    public class LanguageService(CatalogData catalog) : ILanguageService
    {
        public Task<IList<Language>> GetAllLanguagesAsync() => Task.FromResult<IList<Language>>(catalog.Languages.ToList());
    }

    public interface ILocalizationService
    {
        /// <summary>The resource of the language (no language: the first one), else its key</summary>
        Task<string> GetResourceAsync(string resourceKey, int languageId = 0);

        Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null);

        Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null);

        Task<string> GetLocalizedFriendlyNameAsync<TPlugin>(TPlugin plugin, int languageId) where TPlugin : IPlugin;
    }

    public class LocalizationService : ILocalizationService
    {
        private readonly Dictionary<(int, string), string> _resources = new();
        private readonly int _firstLanguageId;

        public LocalizationService(CatalogData catalog)
        {
            _firstLanguageId = catalog.Languages[0].Id;
            foreach (var resource in catalog.Resources)
                _resources[Key(_firstLanguageId, resource.Key)] = resource.Value;
        }

        private (int, string) Key(int? languageId, string resourceKey) =>
            (languageId is null or 0 ? _firstLanguageId : languageId.Value, resourceKey.Trim().ToLowerInvariant());

        public Task<string> GetResourceAsync(string resourceKey, int languageId = 0)
        {
            lock (_resources)
                return Task.FromResult(_resources.TryGetValue(Key(languageId, resourceKey), out var value) ? value : resourceKey);
        }

        public Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null)
        {
            lock (_resources)
                foreach (var resource in resources)
                    _resources[Key(languageId, resource.Key)] = resource.Value;

            return Task.CompletedTask;
        }

        public Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null)
        {
            var prefix = resourceNamePrefix.Trim().ToLowerInvariant();
            lock (_resources)
                foreach (var key in _resources.Keys.Where(k => k.Item2.StartsWith(prefix) && (languageId == null || k.Item1 == languageId)).ToList())
                    _resources.Remove(key);

            return Task.CompletedTask;
        }

        public async Task<string> GetLocalizedFriendlyNameAsync<TPlugin>(TPlugin plugin, int languageId) where TPlugin : IPlugin
        {
            var key = $"Plugins.FriendlyName.{plugin.PluginDescriptor.SystemName}";
            var name = await GetResourceAsync(key, languageId);
            return name == key ? plugin.PluginDescriptor.FriendlyName : name;
        }
    }
}

namespace Nop.Services.Logging
{
    public interface ILogger
    {
        Task<Log> InsertLogAsync(LogLevel logLevel, string shortMessage, string fullMessage = "", Customer customer = null);

        Task ErrorAsync(string message, Exception exception = null, Customer customer = null);
    }

    /// <summary>Keeps the log in memory and writes it to the console</summary>
    public class Logger : ILogger
    {
        public List<Log> Logs { get; } = new();

        public Task<Log> InsertLogAsync(LogLevel logLevel, string shortMessage, string fullMessage = "", Customer customer = null)
        {
            var log = new Log { LogLevel = logLevel, ShortMessage = shortMessage, FullMessage = fullMessage };
            lock (Logs)
                Logs.Add(log);
            Console.WriteLine($"{logLevel}: {shortMessage}");
            return Task.FromResult(log);
        }

        public Task ErrorAsync(string message, Exception exception = null, Customer customer = null) =>
            InsertLogAsync(LogLevel.Error, message, exception?.ToString() ?? string.Empty, customer);
    }
}

namespace Nop.Services.Common
{
    public interface IGenericAttributeService
    {
        Task<TPropType> GetAttributeAsync<TPropType>(BaseEntity entity, string key, int storeId = 0, TPropType defaultValue = default);

        Task SaveAttributeAsync<TPropType>(BaseEntity entity, string key, TPropType value, int storeId = 0);
    }

    /// <summary>Attributes kept per entity type, entity id, key and store</summary>
    public class GenericAttributeService : IGenericAttributeService
    {
        private readonly Dictionary<(string, int, string, int), string> _attributes = new();

        private static (string, int, string, int) Key(BaseEntity entity, string key, int storeId) =>
            (entity.GetType().Name, entity.Id, key.ToLowerInvariant(), storeId);

        public Task<TPropType> GetAttributeAsync<TPropType>(BaseEntity entity, string key, int storeId = 0, TPropType defaultValue = default)
        {
            lock (_attributes)
                return Task.FromResult(_attributes.TryGetValue(Key(entity, key, storeId), out var value)
                    ? (TPropType)TypeDescriptor.GetConverter(typeof(TPropType)).ConvertFromInvariantString(value)
                    : defaultValue);
        }

        /// <summary>
        /// A null or blank value is stored here as its text, whereas nopCommerce deletes the
        /// attribute in that case.
        /// </summary>
        public Task SaveAttributeAsync<TPropType>(BaseEntity entity, string key, TPropType value, int storeId = 0)
        {
            lock (_attributes)
                _attributes[Key(entity, key, storeId)] = TypeDescriptor.GetConverter(typeof(TPropType)).ConvertToInvariantString(value);

            return Task.CompletedTask;
        }
    }
}

namespace Nop.Services.Messages
{
    public interface INotificationService
    {
        void SuccessNotification(string message, bool encode = true);

        void WarningNotification(string message, bool encode = true);

        void ErrorNotification(string message, bool encode = true);
    }

    /// <summary>Keeps the notifications of the current request, for the layout to show</summary>
    public class NotificationService(IHttpContextAccessor httpContextAccessor) : INotificationService
    {
        /// <summary>
        /// The encode flag is ignored, and the list lives in HttpContext.Items, so unlike
        /// nopCommerce, which keeps notifications in TempData, they do not survive a redirect.
        /// </summary>
        public IList<(string Type, string Message)> Notifications =>
            (List<(string, string)>)(httpContextAccessor.HttpContext.Items[nameof(Notifications)] ??= new List<(string, string)>());

        public void SuccessNotification(string message, bool encode = true) => Notifications.Add(("success", message));

        public void WarningNotification(string message, bool encode = true) => Notifications.Add(("warning", message));

        public void ErrorNotification(string message, bool encode = true) => Notifications.Add(("error", message));
    }
}

namespace Nop.Services.ScheduleTasks
{
    public interface IScheduleTask
    {
        Task ExecuteAsync();
    }

    public interface IScheduleTaskService
    {
        Task<IList<ScheduleTask>> GetAllTasksAsync();

        Task<ScheduleTask> GetTaskByTypeAsync(string type);

        Task InsertTaskAsync(ScheduleTask task);

        Task UpdateTaskAsync(ScheduleTask task);

        Task DeleteTaskAsync(ScheduleTask task);
    }

    public class ScheduleTaskService : IScheduleTaskService
    {
        /// <summary>
        /// Tasks exist only in memory and the list starts empty, unlike nopCommerce's database
        /// table.
        /// </summary>
        private readonly List<ScheduleTask> _tasks = new();

        public Task<IList<ScheduleTask>> GetAllTasksAsync()
        {
            lock (_tasks)
                return Task.FromResult<IList<ScheduleTask>>(_tasks.ToList());
        }

        public Task<ScheduleTask> GetTaskByTypeAsync(string type)
        {
            lock (_tasks)
                return Task.FromResult(_tasks.FirstOrDefault(t => t.Type == type));
        }

        public Task InsertTaskAsync(ScheduleTask task)
        {
            lock (_tasks)
            {
                task.Id = _tasks.Count == 0 ? 1 : _tasks.Max(t => t.Id) + 1;
                _tasks.Add(task);
            }

            return Task.CompletedTask;
        }

        /// <summary>Tasks are kept as objects, so the caller's changes are already in place</summary>
        public Task UpdateTaskAsync(ScheduleTask task) => Task.CompletedTask;

        public Task DeleteTaskAsync(ScheduleTask task)
        {
            lock (_tasks)
                _tasks.Remove(task);

            return Task.CompletedTask;
        }
    }
}
