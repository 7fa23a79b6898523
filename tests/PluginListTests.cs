/*
 * Integration tests that start a fresh FeederHost per test and check what installing and
 * uninstalling the plugin leaves behind, through its services and the admin pages. One more test
 * checks that a saved analytics script reaches the public page head only while enabled. Each test
 * disposes its host, so no installed state carries over between tests.
 */
using System.Text.RegularExpressions;
using Nop.Plugin.Feed.XMLFeeder;
using Nop.Services.Localization;
using Nop.Services.ScheduleTasks;

namespace XMLFeeder.Tests;

public class PluginListTests
{
    /// <summary>
    /// The install test finds the scheduled task by this type name, and the uninstall test expects
    /// the lookup to return null.
    /// </summary>
    private const string TaskType = "Nop.Plugin.Feed.XMLFeeder.StaticFileGenerationTask";

    [Fact]
    public async Task Install_saves_settings_resources_and_a_disabled_daily_task_then_runs_the_migrations()
    {
        using var host = new FeederHost();
        await host.InstallAsync();

        Assert.Equal("XMLFeeder-products.xml", host.Settings.StaticFileName);
        Assert.Equal(1000, host.Settings.PageSize);
        var task = await host.Get<IScheduleTaskService>().GetTaskByTypeAsync(TaskType);
        // 24 * 60 * 60 = 86400 seconds, one day; the task is expected to be created disabled.
        Assert.Equal(("XMLFeeder XML Feed", 24 * 60 * 60, false), (task.Name, task.Seconds, task.Enabled));

        var localization = host.Get<ILocalizationService>();
        Assert.Equal("Activation Code", await localization.GetResourceAsync("Plugins.Feed.XMLFeeder.ActivationCode"));
        // The same key read for language id 2 must return a different, translated value.
        Assert.Equal("Κωδικός Ενεργοποίησης", await localization.GetResourceAsync("Plugins.Feed.XMLFeeder.ActivationCode", 2));
        // Version102 runs last: its hint replaces the install's and Version101's
        Assert.Contains("+306900000000", await localization.GetResourceAsync("Plugins.Feed.XMLFeeder.ActivationCode.Hint"));
    }

    [Fact]
    public async Task Uninstall_removes_the_task_settings_resources_and_menu_item()
    {
        using var host = new FeederHost();
        await host.InstallAsync();
        var page = await host.UninstallAsync();

        Assert.Null(await host.Get<IScheduleTaskService>().GetTaskByTypeAsync(TaskType));
        // After uninstall, the reloaded settings have a null StaticFileName, which shows the
        // stored value was removed.
        Assert.Null(host.Settings.StaticFileName);
        // Getting the key itself back is what this test takes as proof that the resource is gone.
        Assert.Equal("Plugins.Feed.XMLFeeder.Store", await host.Get<ILocalizationService>().GetResourceAsync("Plugins.Feed.XMLFeeder.Store"));
        Assert.DoesNotContain("Admin/FeedXMLFeeder/Configure", page);
        Assert.Contains(">Install<", page);
    }

    [Fact]
    public async Task Admin_menu_shows_the_plugin_with_its_settings_link_before_help_once_installed()
    {
        using var host = new FeederHost();
        // Checked before install, so the later match proves that installing added the menu item.
        Assert.DoesNotContain("Teldelor-FeedXMLFeeder-Menu", await host.Client.GetStringAsync("/Admin/Plugin/List"));

        var page = await host.InstallAsync();

        // Singleline lets .*? cross line breaks, and the lazy gaps enforce the order: plugin menu
        // item, then its Settings link, then the Help item.
        Assert.Matches(new Regex(
            "data-system-name=\"Teldelor-FeedXMLFeeder-Menu\">\\s*<span>XML Feeder</span>.*?" +
            "<a href=\"http://localhost/Admin/FeedXMLFeeder/Configure\">Settings</a>.*?data-system-name=\"Help\"",
            RegexOptions.Singleline), page);
    }
}

public class SkroutzAnalyticsTests
{
    [Fact]
    public async Task Public_page_head_holds_the_saved_script_only_while_enabled()
    {
        using var host = new FeederHost();
        await host.InstallAsync();
        var settingService = host.Get<Nop.Services.Configuration.ISettingService>();
        // This one loaded object is edited and saved twice, once enabled and once disabled.
        var settings = host.Settings;
        settings.JSmainScript = "<script>skroutz_analytics('session', 'connect', 'SA-1234-5678');</script>";

        settings.EnableSkroutzAnalytics = true;
        await settingService.SaveSettingAsync(settings);
        // Only the text before </head> is searched, so the script must appear in the head.
        var head = (await host.Client.GetStringAsync("/")).Split("</head>")[0];
        Assert.Contains(settings.JSmainScript, head);

        settings.EnableSkroutzAnalytics = false;
        await settingService.SaveSettingAsync(settings);
        // The whole page is searched after disabling, so the script must be gone from every part
        // of it.
        Assert.DoesNotContain("skroutz_analytics", await host.Client.GetStringAsync("/"));
    }
}
