/*
 * Drives the whole App through bUnit, with ExportApiContext answering for localStorage and the
 * export API. Each test starts with or without a stored token, then renders at an address or signs
 * in through the form. It then checks the final address, the requests sent, the snackbars shown
 * and what was written to localStorage.
 */
using System.Net;
using Bunit;
using KafkaSender.Components;
using KafkaSender.Pages;
using KafkaSender.Services;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace KafkaSender.Tests;

public class AuthTests
{
    private static HttpResponseMessage Text(HttpStatusCode status, string text) => new(status) { Content = new StringContent(text) };

    private static IRenderedComponent<App> RenderAt(ExportApiContext context, string path)
    {
        // Navigating before rendering makes the Router's first render match this path.
        context.Services.GetService<NavigationManager>()!.NavigateTo(path);
        return context.Render<App>();
    }

    private static void SignIn(IRenderedComponent<App> app, string username, string password)
    {
        var inputs = app.FindAll("input");
        // The form renders the login field before the password field, so index 0 is the username
        // and index 1 the password.
        inputs[0].Change(username);
        inputs[1].Change(password);
        app.FindAll("button").Single(button => button.TextContent == "Войти").Click();
    }

    [Fact]
    public async Task WithoutATokenTheGuardedPagesEndOnLogin()
    {
        await using var context = new ExportApiContext(null);
        var navigation = context.Services.GetService<NavigationManager>()!;

        var app = RenderAt(context, "/main");
        // WaitForAssertion retries until the asynchronous authorization check and
        // RedirectToLogin's navigation have run.
        app.WaitForAssertion(() => Assert.Equal("http://localhost/login", navigation.Uri));
        app.WaitForState(() => app.HasComponent<LoginPage>());

        // The root address is checked too: without a token it also ends on /login.
        navigation.NavigateTo("/");
        app.WaitForAssertion(() => Assert.Equal("http://localhost/login", navigation.Uri));
    }

    [Fact]
    public async Task WithATokenTheRootEndsOnMain()
    {
        await using var context = new ExportApiContext("stored-token");

        var app = RenderAt(context, "/");

        app.WaitForAssertion(() => Assert.Equal("http://localhost/main", context.Services.GetService<NavigationManager>()!.Uri));
        Assert.True(app.HasComponent<MainPage>());
    }

    [Fact]
    public async Task SigningInStoresTheTokenAndShowsMain()
    {
        await using var context = new ExportApiContext(null);
        context.Answer = _ => Text(HttpStatusCode.OK, "new-token");
        var app = RenderAt(context, "/login");

        SignIn(app, "operator", "secret");

        app.WaitForState(() => app.HasComponent<MainPage>());
        Assert.Equal("http://localhost/main", context.Services.GetService<NavigationManager>()!.Uri);
        // Exactly one request, the login call, reached the API. Its body became the stored token,
        // and the context's setItem handler also returns it from later getItem calls, so the
        // guarded page sees a signed-in user.
        Assert.Equal($"{ExportApiContext.ApiUrl}/api/auth/login", Assert.Single(context.Requests).Url);
        Assert.Equal(["new-token"], context.StoredTokens);
    }

    [Fact]
    public async Task RefusedOrFailedSignInShowsWhyAndStoresNothing()
    {
        await using var context = new ExportApiContext(null);
        context.Answer = _ => Text(HttpStatusCode.Unauthorized, "Неверный логин или пароль");
        var app = RenderAt(context, "/login");

        SignIn(app, "operator", "wrong");

        app.WaitForAssertion(() => Assert.Contains(context.Services.GetService<ISnackbar>()!.ShownSnackbars,
            snackbar => snackbar.Message == "Неверный логин или пароль"));
        Assert.Equal("http://localhost/login", context.Services.GetService<NavigationManager>()!.Uri);
        Assert.Empty(context.StoredTokens);

        // A thrown HttpRequestException models an unreachable API. AuthorizeAsync turns its
        // message into the failed result, so it reaches the snackbar the same way.
        context.Answer = _ => throw new HttpRequestException("Failed to fetch");
        SignIn(app, "operator", "secret");

        app.WaitForAssertion(() => Assert.Contains(context.Services.GetService<ISnackbar>()!.ShownSnackbars,
            snackbar => snackbar.Message == "Failed to fetch"));
        Assert.Equal("http://localhost/login", context.Services.GetService<NavigationManager>()!.Uri);
        Assert.Empty(context.StoredTokens);
    }

    [Fact]
    public async Task RefreshStoresTheNewTokenAndARefusedRefreshKeepsTheOld()
    {
        await using var context = new ExportApiContext("old-token");
        var authService = context.Services.GetService<IAuthService>()!;

        // An empty body makes GetRefusalMessage fall back to the status line, here "401
        // Unauthorized"; the test checks only the failure and that nothing was stored.
        context.Answer = _ => Text(HttpStatusCode.Unauthorized, "");
        Assert.True((await authService.RefreshTokenAsync("old-token")).IsFailed);
        Assert.Empty(context.StoredTokens);

        context.Answer = _ => Text(HttpStatusCode.OK, "new-token");
        Assert.True((await authService.RefreshTokenAsync("old-token")).IsSuccess);
        Assert.Equal(["new-token"], context.StoredTokens);
        Assert.All(context.Requests, request => Assert.Equal($"{ExportApiContext.ApiUrl}/api/auth/refresh", request.Url));
    }
}
