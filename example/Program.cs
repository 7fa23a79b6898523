// The example host: does nopCommerce's part for the plugins under src/Presentation/Nop.Web/Plugins,
// over the nopCommerce stand-in in stubs/ and a catalog read from JSON.
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.FileProviders;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Directory;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Html;
using Nop.Services.Localization;

using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Plugins;
using Nop.Services.ScheduleTasks;
using Nop.Services.Seo;
using Nop.Services.Shipping.Date;
using Nop.Services.Stores;
using Nop.Services.Tax;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Mvc.Routing;
using XMLFeeder.Example;

var builder = WebApplication.CreateBuilder(args);
// Plugins and shared Razor views are looked for in the nopCommerce web project: up one level from
// the content root, then src/Presentation/Nop.Web.
var nopWeb = Path.GetFullPath(Path.Combine(builder.Environment.ContentRootPath, "..", "src", "Presentation", "Nop.Web"));

// the catalog: the JSON file named on the command line (or the "catalog" setting), else the sample
var catalogFile = args.FirstOrDefault(a => !a.StartsWith('-') && a.EndsWith(".json")) ?? builder.Configuration["catalog"]
    ?? Path.Combine(builder.Environment.ContentRootPath, "catalog.json");
// The catalog file is the first argument that does not start with '-' and ends in .json, so
// "dotnet run shop.json" loads shop.json. It is registered once, and the stub services read
// stores, languages, settings and resources from that one object.
builder.Services.AddSingleton(CatalogData.Load(catalogFile));

// the plugins: Plugins/*/plugin.json, and the assemblies they name
var descriptors = Directory.GetFiles(Path.Combine(nopWeb, "Plugins"), "plugin.json", SearchOption.AllDirectories)
    .Select(file => JsonSerializer.Deserialize<PluginDescriptor>(File.ReadAllText(file))).ToList();
// Reading PluginType loads each plugin's assembly, and Distinct keeps one entry when several
// descriptors share an assembly.
var pluginAssemblies = descriptors.Select(d => d.PluginType.Assembly).Distinct().ToList();
// Only concrete types are kept, because they are scanned below for settings classes, admin menu
// consumers and route providers, all of which must be instantiable.
var pluginTypes = pluginAssemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract).ToList();
// One PluginService holds the descriptor list for the whole process, so Installed flags set by the
// admin controller last until the host stops.
builder.Services.AddSingleton<IPluginService>(new PluginService(descriptors));
// Registering the open generic lets IPluginManager<T> resolve for any plugin interface, such as
// IPluginManager<IPlugin> for the menu consumers.
builder.Services.AddSingleton(typeof(IPluginManager<>), typeof(PluginManager<>));

// the nopCommerce services
builder.Services.AddHttpContextAccessor();
// Every service is a singleton, so the state they keep, such as settings, resources, tasks and
// logs, is shared by all requests and the scheduler.
builder.Services.AddSingleton<IWebHelper, WebHelper>();
builder.Services.AddSingleton<IWorkContext, WorkContext>();
builder.Services.AddSingleton<IProductService, ProductService>();
builder.Services.AddSingleton<ICategoryService, CategoryService>();
builder.Services.AddSingleton<IManufacturerService, ManufacturerService>();
builder.Services.AddSingleton<IProductAttributeService, ProductAttributeService>();
builder.Services.AddSingleton<IProductAttributeParser, ProductAttributeParser>();
builder.Services.AddSingleton<IStoreService, StoreService>();
builder.Services.AddSingleton<ICurrencyService, CurrencyService>();
builder.Services.AddSingleton<ICustomerService, CustomerService>();
builder.Services.AddSingleton<IPictureService, PictureService>();
builder.Services.AddSingleton<ITaxService, TaxService>();
builder.Services.AddSingleton<IDateRangeService, DateRangeService>();
builder.Services.AddSingleton<IUrlRecordService, UrlRecordService>();
builder.Services.AddSingleton<IHtmlFormatter, HtmlFormatter>();
builder.Services.AddSingleton<ISettingService, SettingService>();
builder.Services.AddSingleton<ILanguageService, LanguageService>();
builder.Services.AddSingleton<ILocalizationService, LocalizationService>();
builder.Services.AddSingleton<Nop.Services.Logging.ILogger, Nop.Services.Logging.Logger>();
builder.Services.AddSingleton<IGenericAttributeService, GenericAttributeService>();
builder.Services.AddSingleton<NotificationService>();
// The interface resolves to the same NotificationService singleton, so code that asks for the
// concrete class reads the notifications that others added.
builder.Services.AddSingleton<INotificationService>(sp => sp.GetRequiredService<NotificationService>());
builder.Services.AddSingleton<IScheduleTaskService, ScheduleTaskService>();
builder.Services.AddSingleton<IBaseAdminModelFactory, BaseAdminModelFactory>();

// settings are loaded from the setting service each time they are resolved
foreach (var settingsType in pluginTypes.Where(t => typeof(ISettings).IsAssignableFrom(t)).Append(typeof(CurrencySettings)))
    builder.Services.AddTransient(settingsType, sp => sp.GetRequiredService<ISettingService>().LoadSetting(settingsType));

// the plugins' admin menu consumers
foreach (var consumerType in pluginTypes.Where(t => typeof(BaseAdminMenuCreatedEventConsumer).IsAssignableFrom(t)))
    builder.Services.AddTransient(typeof(BaseAdminMenuCreatedEventConsumer), consumerType);

// The Nop.Web folder is added as a file provider for runtime-compiled Razor views, so views kept
// there can be found without copying them into this host.
var mvc = builder.Services.AddControllersWithViews()
    .AddRazorRuntimeCompilation(options => options.FileProviders.Add(new PhysicalFileProvider(nopWeb)));
// Each plugin assembly becomes an application part, so MVC discovers the plugins' controllers and
// view components.
foreach (var assembly in pluginAssemblies)
    mvc.AddApplicationPart(assembly);
builder.Services.AddHostedService<ScheduleTaskRunner>();

var app = builder.Build();
// EngineContext must be set after Build and before any request or task runs, since plugin
// instances, scheduled tasks and resource display names resolve services through it.
EngineContext.Current = new NopEngine(app.Services);
// Makes sure wwwroot/files/exportimport exists before the first request.
Directory.CreateDirectory(Path.Combine(app.Environment.WebRootPath, "files", "exportimport"));

app.UseStaticFiles();
app.UseRouting();
// The area route is mapped before the default one, so a path such as /Admin/Plugin/List reaches
// the Admin area's PluginController.
app.MapControllerRoute("areaRoute", "{area:exists}/{controller}/{action}/{id?}");
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");
// Each route provider is built with its parameterless constructor and registered in ascending
// Priority, so lower priorities add their routes first.
foreach (var routeProvider in pluginTypes.Where(t => typeof(IRouteProvider).IsAssignableFrom(t))
             .Select(t => (IRouteProvider)Activator.CreateInstance(t)).OrderBy(p => p.Priority))
    routeProvider.RegisterRoutes(app);

app.Run();

public partial class Program;
