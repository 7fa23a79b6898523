using Microsoft.AspNetCore.Mvc;

namespace XMLFeeder.Example.Controllers;

/// <summary>
/// The public store page
/// </summary>
public class HomeController : Controller
{
    public IActionResult Index() => View();
}
