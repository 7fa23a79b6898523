/*
 * Starts the example web app in-process for tests, with its web root set to a new temporary
 * directory that is deleted on dispose. Tests reach services through Get, read the plugin settings
 * through the setting service, and drive the admin install and uninstall actions with PostAsync,
 * which fails the test on any non-success status and otherwise returns the page body.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Data;
using Nop.Plugin.Feed.XMLFeeder;
using Nop.Services.Configuration;

// the plugin's engine context is one per process: one host at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XMLFeeder.Tests;

/// <summary>
/// The example host, in-process, with a web root of its own
/// </summary>
public class FeederHost : WebApplicationFactory<Program>
{
    /// <summary>
    /// Each host instance gets its own empty directory; ConfigureWebHost hands it to the app and
    /// Dispose deletes it.
    /// </summary>
    public string WebRoot { get; } = Directory.CreateTempSubdirectory("xmlfeeder").FullName;

    /// <summary>
    /// Created on first use and reused for every later request on this host.
    /// </summary>
    public HttpClient Client => _client ??= CreateClient();
    private HttpClient _client;

    public CatalogData Catalog => Services.GetRequiredService<CatalogData>();

    public T Get<T>() => Services.GetRequiredService<T>();

    /// <summary>
    /// Loaded again from the setting service on every access, so an object read earlier does not
    /// see later saves.
    /// </summary>
    public XMLFeederSettings Settings => (XMLFeederSettings)Get<ISettingService>().LoadSetting(typeof(XMLFeederSettings));

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("webroot", WebRoot);
    }

    public async Task<string> PostAsync(string url, IDictionary<string, string> form = null)
    {
        var response = await Client.PostAsync(url, new FormUrlEncodedContent(form ?? new Dictionary<string, string>()));
        var page = await response.Content.ReadAsStringAsync();
        // The page body is used as the failure message, so a failed install shows the server's
        // response.
        Assert.True(response.IsSuccessStatusCode, page);
        return page;
    }

    public Task<string> InstallAsync() => PostAsync("/Admin/Plugin/Install?systemName=PromotionFeed.XMLFeeder");

    public Task<string> UninstallAsync() => PostAsync("/Admin/Plugin/Uninstall?systemName=PromotionFeed.XMLFeeder");

    protected override void Dispose(bool disposing)
    {
        // Base disposal runs first and stops the server before its web root is deleted.
        base.Dispose(disposing);
        if (Directory.Exists(WebRoot))
            Directory.Delete(WebRoot, true);
    }
}
