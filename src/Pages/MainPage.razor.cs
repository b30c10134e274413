/*
 * A routable Blazor page whose buttons post to export endpoints of a configured API and show, on
 * each card, the integer count that the response returns. The render tree is built in code: a date
 * picker bound to SelectedDate, then a grid of cards whose buttons all run through ProcessSend,
 * which turns an HttpRequestException into an error snackbar. The handlers share the isLoading
 * flag that drives the progress bar, each writes its own counter, and every request URL starts
 * with ApiUrl, which OnInitializedAsync fills in. Some cards post two requests at once and add the
 * results: SendAgreements sums two stored counters, and the old and new sellings cards sum the
 * values the calls return.
 */
using KafkaSender.Components;
using KafkaSender.Extensions;
using KafkaSender.Options;
using KafkaSender.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using MudBlazor;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace KafkaSender.Pages;

[Route("/")]
[Route("/main")]
[Authorize]
public class MainPage : ComponentBase
{
    #region Inject

    [Inject] 
    public HttpService HttpService { get; set; } = null!;
    [Inject] 
    public IConfiguration Configuration { get; set; } = null!;
    [Inject] 
    public IOptions<ApiOptions> ApiOptions { get; set; } = null!;
    /// <summary>
    /// Not injected: OnInitializedAsync sets it, and every request URL is built as ApiUrl followed
    /// by "/api/...". A configured value that ends in a slash therefore produces a double slash
    /// before "api".
    /// </summary>
    public string ApiUrl { get; set; } = null!;
    [Inject] 
    public NavigationManager NavigationManager { get; set; } = null!;
    [Inject] 
    public ISnackbar Snackbar { get; set; } = null!;

    #endregion

    /// <summary>
    /// One flag for the whole page, read by the progress bar in RenderSendButtons. Each request
    /// sets it before posting and clears it once its response arrives. When two requests run at
    /// once, the first response to arrive clears it.
    /// </summary>
    public bool isLoading { get; set; }
    /// <summary>
    /// Each counter is the number shown on one card and is reset to 0 when that card's send starts.
    /// SubscriptionAgreementsMessageCount and SellingsMessageCount have no card of their own; they
    /// appear only through their sum in AgreementMessagesCount.
    /// </summary>
    public int CategoriesMessageCount { get; set; }
    public int ServiceCentersMessageCount { get; set; }
    public int SubscriptionAgreementsMessageCount { get; set; }
    public int SellingsMessageCount { get; set; }
    public int DeviceMovementsMessageCount { get; set; }
    public int BuyoutsMessageCount { get; set; }
    public int PaymentsMessageCount { get; set; }
    public int FixedAssetsMessagesCount { get; set; }
    public int OrderMessagesCount { get; set; }
    public int PartMessagesCount { get; set; }
    public int WarehousePartMessagesCount { get; set; }
    public int ServiceMessagesCount { get; set; }
    public int AgreementMessagesCount { get; set; }
    public int EquipmentTransferToClientCount { get; set; }
    public int EquipmentTransferFromClientCount { get; set; }
    public int OldSellingsAndSubscriptionsCount { get; set; }
    public int NewSellingsAndSubscriptionsCount { get; set; }
    public int ReceiptsCount { get; set; }
    public int ActsCount { get; set; }
    /// <summary>
    /// Sent as a URL path segment by the receipts, new sellings, new subscription agreements,
    /// movements, payments and buyouts requests; the other requests ignore it. It starts with the
    /// current time of day. A date picked in InputDate has a midnight time.
    /// </summary>
    private DateTime SelectedDate { get; set; } = DateTime.Now;

    protected override async Task OnInitializedAsync()
    {
        // Reads the section named after ApiOptions through the GetOptions extension. Nothing here
        // awaits, so the value is set before the first render makes any button clickable.
        ApiUrl = Configuration.GetOptions<ApiOptions>(nameof(ApiOptions)).Url;

        var uri = new Uri(NavigationManager.Uri);
        // AbsolutePath excludes the query string, so "/?x=1" has the path "/" and is redirected to
        // "/main" without its query. A visit to "/main" itself is left alone.
        if (uri.AbsolutePath == "/")
        {
            NavigationManager.NavigateTo("/main");
        }
    }

    /// <summary>
    /// Each single-export handler follows the same order. It zeroes its counter so the card shows 0
    /// while the request runs, then sets isLoading, posts with an empty body, and parses the
    /// response body as the count. The response body must be a bare integer. Any other error
    /// status throws before the body is parsed, and ProcessSend shows it.
    /// </summary>
    private async Task SendCategories()
    { 
        CategoriesMessageCount = 0;

        isLoading = true;

        var response = await HttpService.PostAsync($"{ApiUrl}/api/categories/send-categories", null);

        // 401 is handled here. Other error statuses throw at EnsureSuccessStatusCode.
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        // Cleared before the status check, so an error status has already stopped the progress bar
        // when ProcessSend reports the exception thrown below.
        isLoading = false;

        response.EnsureSuccessStatusCode();
        // int.Parse uses the current culture and allows surrounding whitespace, so " 42\n" gives
        // 42. A JSON-quoted "\"42\"" or an empty body throws FormatException, and ProcessSend does
        // not catch that exception.
        var content = await response.Content.ReadAsStringAsync();

        // The counter was zeroed at the start, so the sum normally equals the parsed body. If the
        // card is clicked again before the first response arrives, both results are added: two
        // responses of 5 show 10.
        CategoriesMessageCount = CategoriesMessageCount + int.Parse(content);

        ProcessSuccess($"{CategoriesMessageCount} categories sent successfully");
    }

    private async Task SendReceipts()
    {
        ReceiptsCount = 0;

        isLoading = true;

        // The date is written as year-month-day, a literal T, 24-hour hours:minutes:seconds and a
        // literal Z. The local value is used with no UTC conversion, and the colons are the
        // current culture's time separator.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/receipts/send-receipts/" + SelectedDate.ToString("yyyy-MM-ddTHH:mm:ssZ"), null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            // Inline copy of ProcessUnauthorized: the same snackbar settings and message, and it
            // clears isLoading itself before returning.
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Configuration.SnackbarVariant = Variant.Filled;
            Snackbar.Configuration.ShowTransitionDuration = 0;

            Snackbar.Add("Пользователь не авторизован", Severity.Error);
            isLoading = false;
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        ReceiptsCount = ReceiptsCount + int.Parse(content);

        // The same settings that ProcessSuccess applies, written out here before the success
        // message.
        Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
        Snackbar.Configuration.SnackbarVariant = Variant.Filled;
        Snackbar.Configuration.ShowTransitionDuration = 0;

        Snackbar.Add($"{ReceiptsCount} receipts sent successfully", Severity.Success);
    }

    private async Task SendActs()
    {
        ActsCount = 0;

        isLoading = true;

        // No date segment. The path ends in a slash with nothing after it.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/acts/send-acts/", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Configuration.SnackbarVariant = Variant.Filled;
            Snackbar.Configuration.ShowTransitionDuration = 0;

            Snackbar.Add("Пользователь не авторизован", Severity.Error);
            isLoading = false;
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        ActsCount = ActsCount + int.Parse(content);

        Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
        Snackbar.Configuration.SnackbarVariant = Variant.Filled;
        Snackbar.Configuration.ShowTransitionDuration = 0;

        Snackbar.Add($"{ActsCount} acts sent successfully", Severity.Success);
    }

    private async Task SendServiceCenters()
    {
        ServiceCentersMessageCount = 0;

        isLoading = true;

        var response = await HttpService.PostAsync($"{ApiUrl}/api/servicecenters/send-service-centers", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        ServiceCentersMessageCount = ServiceCentersMessageCount + int.Parse(content);

        ProcessSuccess($"{ServiceCentersMessageCount} service centers sent successfully");
    }

    private async Task SendAgreements()
    {
        AgreementMessagesCount = 0;

        // Both requests start before either is awaited, so they overlap, and each one shows its
        // own success snackbar before the total appears. If either throws at
        // EnsureSuccessStatusCode, WhenAll rethrows here, the lines below are skipped, and
        // ProcessSend reports the error.
        await Task.WhenAll(new List<Task>
        {
            SendSubscriptionAgreements(),
            SendSellings()
        });

        // A 401 in a sub-send leaves its counter at the 0 it was reset to. For example, a 401 for
        // subscription agreements and "7" for sellings gives a total of 7.
        AgreementMessagesCount = SubscriptionAgreementsMessageCount + SellingsMessageCount;
        ProcessSuccess($"{AgreementMessagesCount} agreements sent successfully");
        // Runs after both sub-sends, so the progress bar is off once the total has been shown.
        isLoading = false;
    }

    private async Task SendSubscriptionAgreements()
    {
        // Unlike the other handlers, this one raises the flag before zeroing its counter; the
        // order has no effect because nothing awaits in between.
        isLoading = true;
        SubscriptionAgreementsMessageCount = 0;

        var response = await HttpService.PostAsync($"{ApiUrl}/api/subscription-agreement/send-subscription-agreements", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        // Read afterwards by SendAgreements, which sums this value with SellingsMessageCount.
        SubscriptionAgreementsMessageCount = SubscriptionAgreementsMessageCount + int.Parse(content);

        ProcessSuccess($"{SubscriptionAgreementsMessageCount} subscription agreements sent successfully");

    }

    private async Task SendSellings()
    {
        SellingsMessageCount = 0;

        isLoading = true;

        var response = await HttpService.PostAsync($"{ApiUrl}/api/sellings/send-sellings", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        // Read afterwards by SendAgreements; a 401 returns early and leaves the value at 0.
        SellingsMessageCount = SellingsMessageCount + int.Parse(content);

        ProcessSuccess($"{SellingsMessageCount} sellings sent successfully");
    }

    /// <summary>
    /// Old sellings and old subscriptions are sent concurrently. The total is the sum of the
    /// returned counts, and a 401 contributes 0 instead of stopping the total message.
    /// </summary>
    public async Task SendOldSellingsAndSubscriptions()
    {
        OldSellingsAndSubscriptionsCount = 0;

        isLoading = true;
        // Both requests start before the await, so they run concurrently. Each returns its parsed
        // count instead of storing it in a field.
        var results = await Task.WhenAll(new List<Task<int>>
        {
            SendOldSellings(),
            SendOldSubscriptionAgreements()
        });

        // Enumerable.Sum over ints is checked: counts of 3 and 4 give 7, but a total above
        // int.MaxValue throws OverflowException, which ProcessSend does not catch.
        OldSellingsAndSubscriptionsCount = results.Sum();

        // Applied before the combined message. The sub-sends show no success snackbar of their
        // own, so only this total appears.
        Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
        Snackbar.Configuration.SnackbarVariant = Variant.Filled;
        Snackbar.Configuration.ShowTransitionDuration = 0;

        Snackbar.Add($"{OldSellingsAndSubscriptionsCount} sellings and subscriptions sent successfully", Severity.Success);

        isLoading = false;
    }

    public async Task SendNewSellingsAndSubscriptions()
    {
        NewSellingsAndSubscriptionsCount = 0;

        isLoading = true;

        var results = await Task.WhenAll(new List<Task<int>>
        {
            SendNewSellings(),
            SendNewSubscriptionAgreements()
        });

        // Same summing rule as the old sellings card: a 401 from either request adds 0.
        NewSellingsAndSubscriptionsCount = results.Sum();

        Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
        Snackbar.Configuration.SnackbarVariant = Variant.Filled;
        Snackbar.Configuration.ShowTransitionDuration = 0;

        // This handler does not reset isLoading afterwards; each sub-send cleared it when its
        // response arrived.
        Snackbar.Add($"{NewSellingsAndSubscriptionsCount} sellings and subscriptions sent successfully", Severity.Success);
    }

    /// <summary>
    /// Returns the parsed count to SendOldSellingsAndSubscriptions instead of storing it in a
    /// field.
    /// </summary>
    public async Task<int> SendOldSellings()
    {
        // Zeroes SellingsMessageCount, the counter SendAgreements sums; the count returned below
        // is not written back to it.
        SellingsMessageCount = 0;

        isLoading = true;

        var response = await HttpService.PostAsync($"{ApiUrl}/api/sellings/send-old-sellings/", null);
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Configuration.SnackbarVariant = Variant.Filled;
            Snackbar.Configuration.ShowTransitionDuration = 0;

            Snackbar.Add("Пользователь не авторизован", Severity.Error);
            isLoading = false;
            // Returning 0 lets the caller's sum continue, so the combined success message still
            // appears after this error snackbar.
            return 0;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        // The count goes only to the caller's sum; no counter field is updated here.
        return int.Parse(content);
    }

    public async Task<int> SendNewSellings()
    {
        isLoading = true;

        // Uses the same Z-suffixed format as the receipts request, so both new-records requests
        // send the same date string.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/sellings/send-new-sellings/" + SelectedDate.ToString("yyyy-MM-ddTHH:mm:ssZ"), null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Configuration.SnackbarVariant = Variant.Filled;
            Snackbar.Configuration.ShowTransitionDuration = 0;

            Snackbar.Add("Пользователь не авторизован", Severity.Error);
            isLoading = false;
            return 0;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        return int.Parse(content);
    }
    /// <summary>
    /// Returns its parsed count to SendNewSellingsAndSubscriptions; a 401 shows the error and
    /// returns 0.
    /// </summary>
    public async Task<int> SendNewSubscriptionAgreements()
    {
        isLoading = true;

        var response = await HttpService.PostAsync($"{ApiUrl}/api/subscription-agreement/send-new-subscription-agreements/" + SelectedDate.ToString("yyyy-MM-ddTHH:mm:ssZ"), null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Configuration.SnackbarVariant = Variant.Filled;
            Snackbar.Configuration.ShowTransitionDuration = 0;

            Snackbar.Add("Пользователь не авторизован", Severity.Error);
            isLoading = false;
            return 0;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        return int.Parse(content);
    }

    /// <summary>
    /// Returns its parsed count to SendOldSellingsAndSubscriptions; this request takes no date.
    /// </summary>
    public async Task<int> SendOldSubscriptionAgreements()
    {
        isLoading = true;

        var response = await HttpService.PostAsync($"{ApiUrl}/api/subscription-agreement/send-old-subscription-agreements/", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Configuration.SnackbarVariant = Variant.Filled;
            Snackbar.Configuration.ShowTransitionDuration = 0;

            Snackbar.Add("Пользователь не авторизован", Severity.Error);
            isLoading = false;
            return 0;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        return int.Parse(content);
    }

    private async Task SendDeviceMovements()
    {
        DeviceMovementsMessageCount = 0;

        isLoading = true;

        // This format has no trailing Z, unlike the other date-dependent URLs, so the path ends
        // with the seconds.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/device-movements/send-movements/" + SelectedDate.ToString("yyyy-MM-ddTHH:mm:ss"), null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        DeviceMovementsMessageCount = DeviceMovementsMessageCount + int.Parse(content);

        ProcessSuccess($"{DeviceMovementsMessageCount} device movements sent successfully");
    }

    private async Task SendPayments()
    {
        PaymentsMessageCount = 0;

        isLoading = true;

        // Same date format as receipts, appended after the trailing slash of the path.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/payments/send-payments/" + SelectedDate.ToString("yyyy-MM-ddTHH:mm:ssZ"), null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        PaymentsMessageCount = PaymentsMessageCount + int.Parse(content);

        ProcessSuccess($"{PaymentsMessageCount} payments sent successfully");
    }

    private async Task SendBuyouts()
    {
        BuyoutsMessageCount = 0;

        isLoading = true;

        // Same date format as receipts and payments.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/buyouts/send-buyouts/" + SelectedDate.ToString("yyyy-MM-ddTHH:mm:ssZ"), null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        BuyoutsMessageCount = BuyoutsMessageCount + int.Parse(content);

        ProcessSuccess($"{BuyoutsMessageCount} buyouts sent successfully");
    }

    private async Task SendFixedAssets()
    {
        FixedAssetsMessagesCount = 0;

        isLoading = true;

        // No date segment; this and the other "send-to-kafka" paths below are posted with no
        // parameters.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/fixed-assets/send-to-kafka", null);
        
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            // Inline copy of ProcessUnauthorized, including clearing isLoading before returning.
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Configuration.SnackbarVariant = Variant.Filled;
            Snackbar.Configuration.ShowTransitionDuration = 0;

            Snackbar.Add("Пользователь не авторизован", Severity.Error);
            isLoading = false;
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        FixedAssetsMessagesCount = FixedAssetsMessagesCount + int.Parse(content);

        Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
        Snackbar.Configuration.SnackbarVariant = Variant.Filled;
        Snackbar.Configuration.ShowTransitionDuration = 0;

        Snackbar.Add($"{FixedAssetsMessagesCount} fixed assets sent successfully", Severity.Success);
    }

    private async Task SendOrders()
    {
        OrderMessagesCount = 0;

        isLoading = true;

        // No date segment. The success text says "entries" instead of naming the record type, as
        // the parts, services and equipment transfer handlers also do.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/orders/send-to-kafka", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        OrderMessagesCount = OrderMessagesCount + int.Parse(content);

        ProcessSuccess($"{OrderMessagesCount} entries sent successfully");
    }

    private async Task SendParts()
    {
        PartMessagesCount = 0;

        isLoading = true;

        // Posts to the parts path under services-and-parts; no date segment.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/services-and-parts/parts/send-to-kafka", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        PartMessagesCount = PartMessagesCount + int.Parse(content);

        ProcessSuccess($"{PartMessagesCount} entries sent successfully");
    }

    private async Task SendWarehouseParts()
    {
        WarehousePartMessagesCount = 0;

        isLoading = true;

        // Same pattern as SendParts, for the warehouse-parts path.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/services-and-parts/warehouse-parts/send-to-kafka", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        WarehousePartMessagesCount = WarehousePartMessagesCount + int.Parse(content);

        ProcessSuccess($"{WarehousePartMessagesCount} entries sent successfully");
    }

    private async Task SendServices()
    {
        ServiceMessagesCount = 0;

        isLoading = true;

        // Same pattern as SendParts, for the services path.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/services-and-parts/services/send-to-kafka", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        ServiceMessagesCount = ServiceMessagesCount + int.Parse(content);

        ProcessSuccess($"{ServiceMessagesCount} entries sent successfully");
    }

    private async Task SendEquipmentTransfersToClient()
    {
        EquipmentTransferToClientCount = 0;

        isLoading = true;

        // The to-clients path; the from-clients handler below differs only in path and counter.
        var response = await HttpService.PostAsync($"{ApiUrl}/api/equipment-transfers/to-clients/send-to-kafka", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        EquipmentTransferToClientCount = EquipmentTransferToClientCount + int.Parse(content);

        ProcessSuccess($"{EquipmentTransferToClientCount} entries sent successfully");
    }

    private async Task SendEquipmentTransfersFromClient()
    {
        EquipmentTransferFromClientCount = 0;

        isLoading = true;

        var response = await HttpService.PostAsync($"{ApiUrl}/api/equipment-transfers/from-clients/send-to-kafka", null);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ProcessUnauthorized();
            return;
        }

        isLoading = false;

        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();

        EquipmentTransferFromClientCount = EquipmentTransferFromClientCount + int.Parse(content);

        ProcessSuccess($"{EquipmentTransferFromClientCount} entries sent successfully");
    }

    /// <summary>
    /// Used on a 401 by handlers that return before their own reset, so it clears isLoading to stop
    /// the progress bar.
    /// </summary>
    private void ProcessUnauthorized()
    {
        isLoading = false;
        Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
        Snackbar.Configuration.SnackbarVariant = Variant.Filled;
        Snackbar.Configuration.ShowTransitionDuration = 0;
        Snackbar.Add("Пользователь не авторизован", Severity.Error);
    }

    /// <summary>
    /// Runs a card's export. A failed request or an error status stops the progress bar and shows
    /// the error, instead of leaving the click handler with an exception.
    /// </summary>
    private async Task ProcessSend(Func<Task> send)
    {
        try
        {
            // Awaiting here means exceptions from every await inside the handler, including a
            // rethrow from Task.WhenAll, reach this catch.
            await send();
        }
        catch (HttpRequestException exception)
        {
            isLoading = false;
            // In the browser an error status's message is a resource key, so the status is shown.
            var reason = exception.StatusCode is { } status ? $"{(int)status} {status}" : exception.Message;
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Configuration.SnackbarVariant = Variant.Filled;
            Snackbar.Configuration.ShowTransitionDuration = 0;
            Snackbar.Add($"Ошибка отправки: {reason}", Severity.Error);
        }
    }

    /// <summary>
    /// The settings are on the snackbar service's shared configuration and apply to snackbars added
    /// after them, so each helper sets them again before Add.
    /// </summary>
    private void ProcessSuccess(string message)
    {
        Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
        Snackbar.Configuration.SnackbarVariant = Variant.Filled;
        Snackbar.Configuration.ShowTransitionDuration = 0;
        Snackbar.Add(message, Severity.Success);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers mark frame positions for the diff and must be constants. Each nested
        // lambda gets its own builder, so its numbering starts again at 0.
        builder.OpenComponent<MudContainer>(0);
        builder.AddAttribute(1, nameof(MudContainer.ChildContent), (RenderFragment)(container =>
        {
            container.OpenComponent<MudPaper>(0);
            container.AddAttribute(1, nameof(MudPaper.Elevation), 2);
            container.AddAttribute(2, nameof(MudPaper.Class), "mt-3 p-3");
            // The method group runs when the MudPaper renders its content, so it reads
            // SelectedDate at render time.
            container.AddAttribute(3, nameof(MudPaper.ChildContent), (RenderFragment)RenderDatePicker);
            container.CloseComponent();

            container.OpenComponent<MudPaper>(4);
            container.AddAttribute(5, nameof(MudPaper.Elevation), 2);
            container.AddAttribute(6, nameof(MudPaper.Class), "mt-5 p-5");
            container.AddAttribute(7, nameof(MudPaper.ChildContent), (RenderFragment)RenderSendButtons);
            container.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderDatePicker(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-2");
        builder.AddMarkupContent(2, "<label>Введите дату выгрузки:</label>");
        // This Value, ValueChanged and ValueExpression trio replaces @bind-Value, because the tree
        // is built by hand.
        builder.OpenComponent<InputDate<DateTime>>(3);
        builder.AddAttribute(4, "class", "form-control");
        builder.AddAttribute(5, nameof(InputDate<DateTime>.Value), SelectedDate);
        builder.AddAttribute(6, nameof(InputDate<DateTime>.ValueChanged),
            EventCallback.Factory.Create<DateTime>(this, value => { SelectedDate = value; }));
        // InputBase throws if ValueExpression is missing. Normally @bind-Value generates this
        // expression.
        builder.AddAttribute(7, nameof(InputDate<DateTime>.ValueExpression),
            (Expression<Func<DateTime>>)(() => SelectedDate));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderSendButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddAttribute(1, nameof(MudGrid.ChildContent), (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(0);
            // xs 6 of 12 columns puts the two columns side by side at every width.
            grid.AddAttribute(1, nameof(MudItem.xs), 6);
            grid.AddAttribute(2, nameof(MudItem.ChildContent), (RenderFragment)(column =>
            {
                // Each card's position (0–8 here, 0–7 in the second column) becomes its region
                // number, so each card's inner numbers, which all start at 0, do not clash. The
                // counts are read now, on each render.
                AddSendCard(column, 0, "Send Categories", SendCategories, CategoriesMessageCount);
                AddSendCard(column, 1, "Send Service Centers", SendServiceCenters, ServiceCentersMessageCount);
                AddSendCard(column, 2, "Send Agreements", SendAgreements, AgreementMessagesCount);
                AddSendCard(column, 3, "Send Movements", SendDeviceMovements, DeviceMovementsMessageCount);
                AddSendCard(column, 4, "Send Payments", SendPayments, PaymentsMessageCount);
                AddSendCard(column, 5, "Send Buyouts", SendBuyouts, BuyoutsMessageCount);
                AddSendCard(column, 6, "Send Products", SendFixedAssets, FixedAssetsMessagesCount);
                AddSendCard(column, 7, "Send Orders", SendOrders, OrderMessagesCount);
                AddSendCard(column, 8, "Send Services", SendServices, ServiceMessagesCount);
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(3);
            grid.AddAttribute(4, nameof(MudItem.xs), 6);
            grid.AddAttribute(5, nameof(MudItem.ChildContent), (RenderFragment)(column =>
            {
                AddSendCard(column, 0, "Send Parts", SendParts, PartMessagesCount);
                AddSendCard(column, 1, "Send WarehouseParts", SendWarehouseParts, WarehousePartMessagesCount);
                AddSendCard(column, 2, "Send EquipmentTransfersToClient", SendEquipmentTransfersToClient, EquipmentTransferToClientCount);
                AddSendCard(column, 3, "Send EquipmentTransfersFromClient", SendEquipmentTransfersFromClient, EquipmentTransferFromClientCount);
                AddSendCard(column, 4, "Send Old Sellings And Subscriptions", SendOldSellingsAndSubscriptions, OldSellingsAndSubscriptionsCount);
                AddSendCard(column, 5, "Send New Sellings And Subscriptions", SendNewSellingsAndSubscriptions, NewSellingsAndSubscriptionsCount);
                AddSendCard(column, 6, "Send Acts", SendActs, ActsCount);
                AddSendCard(column, 7, "Send Receipts", SendReceipts, ReceiptsCount);
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudProgressLinear>(2);
        builder.AddAttribute(3, nameof(MudProgressLinear.Color), Color.Primary);
        // The bar animates only while isLoading is true; the handlers change the flag, and the
        // next render picks up the new value.
        builder.AddAttribute(4, nameof(MudProgressLinear.Indeterminate), isLoading);
        builder.AddAttribute(5, nameof(MudProgressLinear.Class), "my-7");
        builder.CloseComponent();
    }

    private void AddSendCard(RenderTreeBuilder builder, int sequence, string title, Func<Task> send, int sentCount)
    {
        // The region gives this card its own sequence-number scope inside the caller's builder, so
        // the constant numbers below can be reused by every card.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudCardContent>(0);
        builder.AddAttribute(1, nameof(MudCardContent.ChildContent), (RenderFragment)(card =>
        {
            card.OpenComponent<MudButton>(0);
            // With this page as the receiver, Blazor re-renders after the handler's synchronous
            // part and again when its task completes. The zeroed count and moving bar show first,
            // then the result. Each click goes through ProcessSend, so an HttpRequestException
            // becomes a snackbar.
            card.AddAttribute(1, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => ProcessSend(send)));
            card.AddAttribute(2, nameof(MudButton.Color), Color.Primary);
            card.AddAttribute(3, nameof(MudButton.Variant), Variant.Filled);
            card.AddAttribute(4, nameof(MudButton.Size), Size.Large);
            card.AddAttribute(5, nameof(MudButton.ChildContent), (RenderFragment)(label => label.AddContent(0, title)));
            card.CloseComponent();

            card.OpenComponent<MudText>(6);
            card.AddAttribute(7, nameof(MudText.Typo), Typo.body1);
            card.AddAttribute(8, nameof(MudText.ChildContent), (RenderFragment)(text =>
            {
                text.AddContent(0, "Отправлено записей: ");
                // sentCount is the value passed in at render time, so the text changes only when
                // the page renders again.
                text.AddContent(1, sentCount);
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
