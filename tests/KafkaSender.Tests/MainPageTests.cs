/*
 * Checks MainPage's export cards against a scripted export API. Every test starts with a stored
 * token, sets how the API answers and clicks a card's button by its title. It then reads that
 * card's count line, the requests ExportApiContext recorded and the snackbars shown.
 */
using System.Net;
using Bunit;
using KafkaSender.Pages;
using MudBlazor;

namespace KafkaSender.Tests;

public class MainPageTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own context and request
    /// list.
    /// </summary>
    private readonly ExportApiContext _context = new("stored-token");

    public void Dispose() => _context.Dispose();

    private static HttpResponseMessage Count(int count) => new(HttpStatusCode.OK) { Content = new StringContent(count.ToString()) };

    private IRenderedComponent<MainPage> Render() => _context.Render<MainPage>();

    private static void Click(IRenderedComponent<MainPage> page, string title) =>
        page.FindAll("button").Single(button => button.TextContent == title).Click();

    /// <summary>
    /// A card is found by the text of the button in its content, so Single throws unless the titles
    /// are unique across cards.
    /// </summary>
    private static string CardText(IRenderedComponent<MainPage> page, string title) =>
        page.FindAll(".mud-card-content").Single(card => card.QuerySelector("button")!.TextContent == title).TextContent;

    [Fact]
    public void UndatedExportShowsTheCountAndPostsWithTheBearerToken()
    {
        _context.Answer = _ => Count(42);
        var page = Render();

        Click(page, "Send Categories");

        page.WaitForAssertion(() => Assert.EndsWith("Отправлено записей: 42", CardText(page, "Send Categories")));
        Assert.Equal(($"{ExportApiContext.ApiUrl}/api/categories/send-categories", "Bearer stored-token"), Assert.Single(_context.Requests));
        Assert.Contains(_context.Services.GetService<ISnackbar>()!.ShownSnackbars, snackbar => snackbar.Message == "42 categories sent successfully");
    }

    [Fact]
    public void DatedExportsPutThePickedDateInTheirPath()
    {
        _context.Answer = _ => Count(1);
        var page = Render();

        // Change fires the date input's change event, and the picked date then appears in the
        // paths of the dated exports.
        page.Find("input[type=date]").Change("2024-03-05");
        Click(page, "Send Movements");
        Click(page, "Send Payments");

        page.WaitForAssertion(() => Assert.Equal(2, _context.Requests.Count));
        // The two dated exports expect different text for the same day: the movements path has no
        // zone suffix, and the payments path ends in Z.
        Assert.Equal($"{ExportApiContext.ApiUrl}/api/device-movements/send-movements/2024-03-05T00:00:00", _context.Requests[0].Url);
        Assert.Equal($"{ExportApiContext.ApiUrl}/api/payments/send-payments/2024-03-05T00:00:00Z", _context.Requests[1].Url);
    }

    [Fact]
    public void CombinedExportsShowTheSumOfTheirParts()
    {
        // Sellings requests answer 2 and all others answer 5. A card showing 7 can only mean one
        // sellings request plus one other, since 2 + 5 is the only sum of these that gives 7.
        _context.Answer = url => Count(url.Contains("/api/sellings/") ? 2 : 5);
        var page = Render();

        Click(page, "Send Agreements");
        Click(page, "Send Old Sellings And Subscriptions");
        Click(page, "Send New Sellings And Subscriptions");

        page.WaitForAssertion(() =>
        {
            Assert.EndsWith("Отправлено записей: 7", CardText(page, "Send Agreements"));
            Assert.EndsWith("Отправлено записей: 7", CardText(page, "Send Old Sellings And Subscriptions"));
            Assert.EndsWith("Отправлено записей: 7", CardText(page, "Send New Sellings And Subscriptions"));
        });
        // The old-sellings address keeps its trailing slash.
        Assert.Contains(_context.Requests, request => request.Url.EndsWith("/api/sellings/send-old-sellings/"));
    }

    [Fact]
    public void RefusedTokenShowsUnauthorizedKeepsZeroAndStopsTheProgressBar()
    {
        // A 401 without a body. The test expects a fixed unauthorized message rather than the
        // API's text, the count left at 0 and the progress bar no longer indeterminate.
        _context.Answer = _ => new HttpResponseMessage(HttpStatusCode.Unauthorized);
        var page = Render();

        Click(page, "Send Orders");

        page.WaitForAssertion(() => Assert.Contains(_context.Services.GetService<ISnackbar>()!.ShownSnackbars,
            snackbar => snackbar.Message == "Пользователь не авторизован"));
        Assert.EndsWith("Отправлено записей: 0", CardText(page, "Send Orders"));
        Assert.False(page.FindComponent<MudProgressLinear>().Instance.Indeterminate);
    }

    [Fact]
    public void FailedExportShowsTheErrorKeepsZeroAndStopsTheProgressBar()
    {
        var snackbar = _context.Services.GetService<ISnackbar>()!;
        var page = Render();

        // For a 500 the expected message gives the status number and name and ignores the body
        // text.
        _context.Answer = _ => new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent("1C is not reachable") };
        Click(page, "Send Payments");

        page.WaitForAssertion(() => Assert.Contains(snackbar.ShownSnackbars, shown => shown.Message == "Ошибка отправки: 500 InternalServerError"));
        Assert.EndsWith("Отправлено записей: 0", CardText(page, "Send Payments"));
        Assert.False(page.FindComponent<MudProgressLinear>().Instance.Indeterminate);

        // The exception text only has to appear inside the message, so any prefix the page adds is
        // allowed.
        _context.Answer = _ => throw new HttpRequestException("Failed to fetch");
        Click(page, "Send Agreements");

        page.WaitForAssertion(() => Assert.Contains(snackbar.ShownSnackbars, shown => shown.Message.Contains("Failed to fetch")));
        Assert.EndsWith("Отправлено записей: 0", CardText(page, "Send Agreements"));
        Assert.False(page.FindComponent<MudProgressLinear>().Instance.Indeterminate);
    }
}
