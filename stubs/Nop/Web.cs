// Stand-in for nopCommerce's Nop.Web.Framework and admin factories: base controller, filters, display names, routes, menu and widget zones.
using System.ComponentModel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Routing;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Plugins;

namespace Nop.Web.Framework
{
    public static class AreaNames
    {
        public const string Admin = "Admin";
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BasePluginController : Controller
    {
    }

    /// <summary>Lets an action answer a POST only when its form holds one of the names</summary>
    public class FormValueRequiredAttribute(params string[] submitButtonNames) : ActionMethodSelectorAttribute
    {
        /// <summary>
        /// Only exact form key matches count in this stub, whereas nopCommerce's attribute can also
        /// match button names by prefix.
        /// </summary>
        public override bool IsValidForRequest(RouteContext routeContext, ActionDescriptor action)
        {
            var request = routeContext.HttpContext.Request;
            return HttpMethods.IsPost(request.Method) && request.HasFormContentType
                && submitButtonNames.Any(name => request.Form.ContainsKey(name));
        }
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>Sign-in is not rebuilt: every request is let in</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeAdminAttribute : Attribute
    {
        public AuthorizeAdminAttribute(bool ignore = false)
        {
        }
    }
}

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>A display name read from the resources</summary>
    public class NopResourceDisplayNameAttribute(string resourceKey) : DisplayNameAttribute(resourceKey)
    {
        public string ResourceKey { get; } = resourceKey;

        public override string DisplayName =>
            EngineContext.Current.Resolve<ILocalizationService>().GetResourceAsync(ResourceKey).Result;
    }
}

namespace Nop.Web.Framework.Mvc.Routing
{
    public interface IRouteProvider
    {
        void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder);

        int Priority { get; }
    }
}

namespace Nop.Web.Framework.Infrastructure
{
    public static class PublicWidgetZones
    {
        public static string HeadHtmlTag => "head_html_tag";
    }
}

namespace Nop.Web.Framework.Menu
{
    public class AdminMenuItem
    {
        public string SystemName { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string IconClass { get; set; }
        public bool Visible { get; set; }
        public IList<AdminMenuItem> ChildNodes { get; set; } = new List<AdminMenuItem>();
    }
}

namespace Nop.Web.Framework.Events
{
    using Nop.Web.Framework.Menu;

    /// <summary>Adds a plugin's item to the admin menu when the plugin is installed</summary>
    public abstract class BaseAdminMenuCreatedEventConsumer(IPluginManager<IPlugin> pluginManager)
    {
        protected abstract string PluginSystemName { get; }

        protected virtual string BeforeMenuSystemName => string.Empty;

        protected abstract Task<AdminMenuItem> GetAdminMenuItemAsync(IPlugin plugin);

        public async Task HandleEventAsync(AdminMenuItem rootMenuItem)
        {
            var plugin = await pluginManager.LoadPluginBySystemNameAsync(PluginSystemName);
            if (plugin == null)
                return;

            var menuItem = await GetAdminMenuItemAsync(plugin);
            var before = rootMenuItem.ChildNodes.FirstOrDefault(node => node.SystemName == BeforeMenuSystemName);
            rootMenuItem.ChildNodes.Insert(before == null ? rootMenuItem.ChildNodes.Count : rootMenuItem.ChildNodes.IndexOf(before), menuItem);
        }
    }
}

namespace Nop.Web.Areas.Admin.Factories
{
    public interface IBaseAdminModelFactory
    {
        Task PrepareCategoriesAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null);
    }

    /// <summary>Categories listed by their breadcrumb, "Parent >> Child"</summary>
    public class BaseAdminModelFactory(ICategoryService categoryService) : IBaseAdminModelFactory
    {
        public async Task PrepareCategoriesAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null)
        {
            foreach (var category in await categoryService.GetAllCategoriesAsync())
            {
                var name = category.Name;
                for (var parent = await categoryService.GetCategoryByIdAsync(category.ParentCategoryId); parent != null && parent.Id != category.Id;
                     parent = await categoryService.GetCategoryByIdAsync(parent.ParentCategoryId))
                    name = $"{parent.Name} >> {name}";
                items.Add(new SelectListItem { Text = name, Value = category.Id.ToString() });
            }

            // The default item text falls back to a fixed "All" in this stub, whereas nopCommerce
            // reads it from the localized resources.
            if (withSpecialDefaultItem)
                items.Insert(0, new SelectListItem { Text = defaultItemText ?? "All", Value = "0" });
        }
    }
}
