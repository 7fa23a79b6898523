using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Mvc.Routing;

namespace Nop.Plugin.Feed.XMLFeeder
{
    /// <summary>
    /// Represents plugin route provider
    /// </summary>
    public class RouteProvider : IRouteProvider
    {
        /// <summary>
        /// Register routes
        /// </summary>
        /// <param name="endpointRouteBuilder">Route builder</param>
        public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder)
        {
			// Maps a fixed admin path to the GetLicence action of the FeedXMLFeeder controller. No
			// route parameters are taken.
			endpointRouteBuilder.MapControllerRoute(name: "Plugin.Feed.XMLFeeder.GetLicence",
                pattern: "Admin/FeedXMLFeeder/GetLicence/", defaults: new {controller = "FeedXMLFeeder", action = "GetLicence"});
			
			// Sends the Reset action on the same controller to its own fixed admin path.
			endpointRouteBuilder.MapControllerRoute(name: "Plugin.Feed.XMLFeeder.GetLicence",
                pattern: "Admin/FeedXMLFeeder/Reset/", defaults: new {controller = "FeedXMLFeeder", action = "Reset"});	

        }

        /// <summary>
        /// Gets a priority of route provider
        /// </summary>
        public int Priority => -1;
    }
}
