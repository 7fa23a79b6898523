/*
 * Drives the plugin's admin Configure page through an in-process host. Each test makes, installs
 * and disposes its own FeederHost, then sends GETs or form POSTs and checks the answered HTML, the
 * stored settings, the feed's schedule task or the generic attributes. Form mimics a browser
 * submit by naming the pressed button as an empty field beside the posted values. The assertions
 * rely on the sample catalog the host installs: store 2 Outlet, currency 2 US Dollar, category 4
 * Cameras under Electronics and attribute 2 Size. They also rely on the licence being refused, so
 * the page shows its licence problem and generating is blocked.
 */
using System.Net;
using System.Text.Json;
using Nop.Core.Domain.ScheduleTasks;
using Nop.Plugin.Feed.XMLFeeder;
using Nop.Services.Common;
using Nop.Services.ScheduleTasks;

namespace XMLFeeder.Tests;

public class ConfigureTests
{
    /// <summary>
    /// The page's GET and its save and generate POSTs all use this one route; Reset and GetLicence
    /// sit beside it under the same controller path.
    /// </summary>
    private const string ConfigureUrl = "/Admin/FeedXMLFeeder/Configure";

    /// <summary>
    /// The button is a key with an empty value, and the tests choose save or generate by this key
    /// alone. A field named twice keeps its last value, because the indexer overwrites. Example:
    /// Form("save", ("ImageSize", "500")) posts save= and ImageSize=500.
    /// </summary>
    private static Dictionary<string, string> Form(string button, params (string Name, string Value)[] fields)
    {
        var form = new Dictionary<string, string> { [button] = "" };
        foreach (var (name, value) in fields)
            form[name] = value;
        return form;
    }

    /// <summary>
    /// The task is looked up by its full type name, so renaming the task class would make this
    /// return no task. Save is expected to update this record, so the tests read Enabled and
    /// Seconds from it.
    /// </summary>
    private static Task<ScheduleTask> FeedTask(FeederHost host) =>
        host.Get<IScheduleTaskService>().GetTaskByTypeAsync("Nop.Plugin.Feed.XMLFeeder.StaticFileGenerationTask");

    [Fact]
    public async Task Configure_page_shows_the_settings_with_stores_currencies_categories_attributes_task_and_licence()
    {
        using var host = new FeederHost();
        await host.InstallAsync();

        var page = await host.Client.GetStringAsync(ConfigureUrl);

        // On a fresh install no store has been saved yet, so the store list preselects 0, labelled
        // All.
        Assert.Contains("<option selected=\"selected\" value=\"0\">All</option>", page);
        Assert.Contains("<option value=\"2\">Outlet</option>", page);
        Assert.Contains("<option value=\"2\">US Dollar</option>", page);
        // A category is listed by its parent path joined with >>, which the page HTML-encodes as
        // &gt;&gt;.
        Assert.Contains("<option value=\"4\">Electronics &gt;&gt; Cameras</option>", page);
        Assert.Contains("<option value=\"2\">Size</option>", page);
        // These are the installed defaults: picture size 350, stock label In stock, and a task
        // period of 1440 minutes, which is one day.
        Assert.Contains("id=\"ImageSize\" name=\"ImageSize\" value=\"350\"", page);
        Assert.Contains("id=\"AvailableStockName\" name=\"AvailableStockName\" value=\"In stock\"", page);
        Assert.Contains("id=\"GenerateStaticFileEachMinutes\" name=\"GenerateStaticFileEachMinutes\" value=\"1440\"", page);
        // Delivery Cost is the display name of ShippingCost; the validation message tested below
        // uses the same name.
        Assert.Contains("<label for=\"ShippingCost\">Delivery Cost</label>", page);
        Assert.Contains("Sorry but we have a problem with the licence", page);
    }

    [Fact]
    public async Task Save_stores_every_field_with_the_selected_lists_and_updates_the_task()
    {
        using var host = new FeederHost();
        await host.InstallAsync();

        // Every field goes into one save. Each list field carries a single id here, so the stored
        // lists can be compared with one-element lists.
        var page = await host.PostAsync(ConfigureUrl, Form("save",
            ("StoreId", "2"), ("CurrencyId", "2"), ("ActivationCode", "AAAA-BBBB-CCCC"), ("ImageSize", "500"),
            ("FreeShippingCost", "80"), ("ShippingCost", "3.5"), ("CashOnDeliveryCost", "1.5"),
            ("AvailableStockName", "Now"), ("AvailableNameOnNoStock", "Later"), ("ShowNotAvailable", "true"),
            ("ReverseCategorySelection", "true"), ("ExportFullDescription", "true"), ("EnableSkroutzAnalytics", "true"),
            ("JSmainScript", "<script>sa()</script>"), ("GetPicturesByAltitudeName", "true"), ("GetLastMonths", "6"),
            ("SelectedCategoryIds", "2"), ("SelectedColorAttributeIds", "1"), ("SelectedSizeAttributeIds", "2"),
            ("TaskEnabled", "true"), ("GenerateStaticFileEachMinutes", "90")));

        var settings = host.Settings;
        // The form's ImageSize is stored as ProductPictureSize.
        Assert.Equal((2, 2, "AAAA-BBBB-CCCC", 500), (settings.StoreId, settings.CurrencyId, settings.ActivationCode, settings.ProductPictureSize));
        Assert.Equal((80m, 3.5m, 1.5m), (settings.FreeShippingCost, settings.ShippingCost, settings.CashOnDeliveryCost));
        Assert.Equal(("Now", "Later"), (settings.AvailableStockName, settings.AvailableNameOnNoStock));
        Assert.True(settings.ShowNotAvailable && settings.ReverseCategorySelection && settings.ExportFullDescription
            && settings.EnableSkroutzAnalytics && settings.GetPicturesByAltitudeName);
        Assert.Equal(("<script>sa()</script>", 6), (settings.JSmainScript, settings.GetLastMonths));
        // The selected ids are stored as serialized strings, so they are read back through
        // XMLFeederHelper.Deserialize.
        Assert.Equal([2], XMLFeederHelper.Deserialize<List<int>>(settings.SelectedCategories));
        Assert.Equal([1], XMLFeederHelper.Deserialize<List<int>>(settings.SelectedColors));
        Assert.Equal([2], XMLFeederHelper.Deserialize<List<int>>(settings.SelectedSizes));
        var task = await FeedTask(host);
        // The posted minutes are stored as seconds: 90 × 60 = 5400.
        Assert.Equal((true, 90 * 60), (task.Enabled, task.Seconds));

        Assert.Contains("If you change the Minutes of the Task", page);
        // After saving, the page keeps the saved category 2 selected and shows it as Clothing >>
        // Shoes.
        Assert.Contains("<option selected=\"selected\" value=\"2\">Clothing &gt;&gt; Shoes</option>", page);
    }

    [Fact]
    public async Task Save_with_letters_in_a_cost_saves_nothing_and_says_why()
    {
        using var host = new FeederHost();
        await host.InstallAsync();

        var page = await host.PostAsync(ConfigureUrl, Form("save",
            ("ShippingCost", "abc"), ("ImageSize", "500"), ("TaskEnabled", "true"), ("GenerateStaticFileEachMinutes", "90")));

        // Model binding cannot read abc as a number. The message names the field by its display
        // name, and the page HTML-encodes its apostrophes.
        Assert.Contains("The value &#x27;abc&#x27; is not valid for Delivery Cost.", page);
        // ImageSize 500 was posted in the same form, yet the stored size stays at the 350 default.
        // An invalid form therefore stores no field at all.
        Assert.Equal(350, host.Settings.ProductPictureSize);
        // TaskEnabled was posted as true, but the task keeps its installed disabled state.
        Assert.False((await FeedTask(host)).Enabled);
    }

    [Fact]
    public async Task Generate_is_refused_by_the_licence_check_and_writes_nothing()
    {
        using var host = new FeederHost();
        await host.InstallAsync();

        var page = await host.PostAsync(ConfigureUrl, Form("generate"));

        // The licence check refuses every key, so generate stops here with this message.
        Assert.Contains("Must Enter a Valid Activation Key Or use the Get On Line Licence Button.", page);
        // GetFiles throws if the export folder is missing, so this also requires the folder to
        // exist, and it must be empty.
        Assert.Empty(Directory.GetFiles(Path.Combine(host.WebRoot, "files", "exportimport")));
    }

    [Fact]
    public async Task Reset_clears_the_running_flag()
    {
        using var host = new FeederHost();
        await host.InstallAsync();
        var attributes = host.Get<IGenericAttributeService>();
        var feeder = new Nop.Plugin.Feed.XMLFeeder.XMLFeeder { Id = 1 };
        // The tests set and read the running flag as a generic attribute on an XMLFeeder entity
        // with Id 1, under this exact key.
        await attributes.SaveAttributeAsync(feeder, "XmlFeeder_Is_Runnging", true);
        // While the flag is set, the Configure page warns that a run is in progress.
        Assert.Contains("Allready Running Please Wait to complete!", await host.Client.GetStringAsync(ConfigureUrl));

        var page = await host.Client.GetStringAsync("/Admin/FeedXMLFeeder/Reset");

        Assert.Contains("Reset Complete", page);
        Assert.DoesNotContain("Allready Running", page);
        // Reset must store false, not only hide the warning.
        Assert.False(await attributes.GetAttributeAsync<bool>(feeder, "XmlFeeder_Is_Runnging"));
    }

    [Fact]
    public async Task Get_licence_answers_the_refusal_as_json()
    {
        using var host = new FeederHost();
        await host.InstallAsync();

        var response = await host.Client.GetAsync("/Admin/FeedXMLFeeder/GetLicence");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The response is a JSON array of two strings. The first is the key, empty because no
        // licence is granted; the second is the refusal message.
        var values = JsonSerializer.Deserialize<string[]>(await response.Content.ReadAsStringAsync());
        Assert.Equal("", values[0]);
        Assert.Contains("No licence is granted", values[1]);
    }
}
