/*
 * A view component that writes the JSmainScript setting into the page, or empty content when
 * EnableSkroutzAnalytics is off.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewComponents;

namespace Nop.Plugin.Feed.XMLFeeder.Components
{
    /// <summary>
    /// Renders the Skroutz Analytics script when it is enabled
    /// </summary>
    public class WidgetsSkroutzAnalyticsViewComponent : ViewComponent
    {
        private readonly XMLFeederSettings _XMLFeederSettings;

        public WidgetsSkroutzAnalyticsViewComponent(XMLFeederSettings XMLFeederSettings)
        {
            _XMLFeederSettings = XMLFeederSettings;
        }

        public IViewComponentResult Invoke()
        {
            if (!_XMLFeederSettings.EnableSkroutzAnalytics)
                return Content(string.Empty);

            // HtmlString stops Razor from HTML-encoding the script, so the setting's text reaches
            // the page exactly as stored.
            return new HtmlContentViewComponentResult(new HtmlString(_XMLFeederSettings.JSmainScript));
        }
    }
}
