// Stand-in for nopCommerce's Nop.Core: web helper, work context, paged lists, settings marker and the engine.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Localization;
using Nop.Data;

namespace Nop.Core
{
    public interface IWebHelper
    {
        string GetStoreLocation(bool? useSsl = null);
    }

    /// <summary>The request's scheme, host and "/", or the first store's URL outside a request</summary>
    public class WebHelper(IHttpContextAccessor httpContextAccessor, CatalogData catalog) : IWebHelper
    {
        public string GetStoreLocation(bool? useSsl = null)
        {
            var request = httpContextAccessor.HttpContext?.Request;
            if (request == null)
                return catalog.Stores[0].Url.TrimEnd('/') + "/";

            return $"{request.Scheme}://{request.Host}{request.PathBase}/";
        }
    }

    public interface IWorkContext
    {
        Task<Language> GetWorkingLanguageAsync();
    }

    public class WorkContext(CatalogData catalog) : IWorkContext
    {
        public Task<Language> GetWorkingLanguageAsync() => Task.FromResult(catalog.Languages[0]);
    }

    public interface IPagedList<T> : IList<T>
    {
    }

    /// <summary>One page of the source; an empty page past its end</summary>
    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public PagedList(IEnumerable<T> source, int pageIndex, int pageSize)
        {
            AddRange(source.Skip((int)Math.Min((long)pageIndex * pageSize, int.MaxValue)).Take(pageSize));
        }
    }
}

namespace Nop.Core.Configuration
{
    /// <summary>A settings class, stored by the setting service under its type name</summary>
    public interface ISettings
    {
    }
}

namespace Nop.Core.Infrastructure
{
    public class NopEngine(IServiceProvider serviceProvider)
    {
        /// <summary>The current request's services, else the application's</summary>
        private IServiceProvider Services => new HttpContextAccessor().HttpContext?.RequestServices ?? serviceProvider;

        public T Resolve<T>() where T : class => Services.GetRequiredService<T>();

        public object ResolveUnregistered(Type type) => ActivatorUtilities.CreateInstance(Services, type);
    }

    public static class EngineContext
    {
        public static NopEngine Current { get; set; }
    }
}
