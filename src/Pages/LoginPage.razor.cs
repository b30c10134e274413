/*
 * Sign-in page built by hand in BuildRenderTree. Two text fields write into Username and Password
 * through ValueChanged callbacks, and the button runs SignIn. SignIn asks IAuthService for a
 * token, then either shows the refusal in a snackbar or marks the user signed in and moves to
 * /main.
 */
using KafkaSender.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace KafkaSender.Pages;

[Route("/login")]
public class LoginPage : ComponentBase
{
    #region Inject

    [Inject] 
    public IAuthService AuthService { get; set; } = null!;
    /// <summary>
    /// Injected by its concrete type because NotifyStateChanged is not on the base class; the
    /// registration makes this the same scoped instance as AuthenticationStateProvider.
    /// </summary>
    [Inject] 
    public TokenAuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;
    [Inject] 
    public NavigationManager NavigationManager { get; set; } = null!;
    [Inject] 
    public ISnackbar Snackbar { get; set; } = null!;

    #endregion

    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;

    /// <summary>
    /// A refusal keeps the user on this page with the API's message; a success announces the new
    /// authentication state, so that the guarded page lets the user in.
    /// </summary>
    private async Task SignIn()
    {
        var result = await AuthService.AuthorizeAsync(Username, Password);

        if (result.IsFailed)
        {
            // These settings change the shared configuration of the scoped snackbar service, so
            // they also hold for every later snackbar in the session.
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Configuration.SnackbarVariant = Variant.Filled;
            Snackbar.Configuration.ShowTransitionDuration = 0;
            // AuthorizeAsync fails with exactly one message: the API body, the status line or the
            // HttpRequestException text. The first error is therefore the whole reason.
            Snackbar.Add(result.Errors[0].Message, Severity.Error);
            return;
        }

        // Notify before navigating. The cascading state is cached, so without this /main would
        // still see an anonymous user and redirect back to /login.
        AuthenticationStateProvider.NotifyStateChanged();
        NavigationManager.NavigateTo("/main");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudContainer>(0);
        builder.AddAttribute(1, nameof(MudContainer.MaxWidth), MaxWidth.Small);
        builder.AddAttribute(2, nameof(MudContainer.ChildContent), (RenderFragment)(container =>
        {
            container.OpenComponent<MudPaper>(0);
            container.AddAttribute(1, nameof(MudPaper.Elevation), 2);
            container.AddAttribute(2, nameof(MudPaper.Class), "mt-5 p-5");
            container.AddAttribute(3, nameof(MudPaper.ChildContent), (RenderFragment)RenderForm);
            container.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers 0 to 14 are fixed per call site so that Blazor's diff can match the fields
    /// between renders; keep them constant and unique when adding elements.
    /// </summary>
    private void RenderForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddAttribute(1, nameof(MudTextField<string>.Label), "Логин");
        builder.AddAttribute(2, nameof(MudTextField<string>.Value), Username);
        // Created with this component as receiver, so each change re-renders the page.
        builder.AddAttribute(3, nameof(MudTextField<string>.ValueChanged),
            EventCallback.Factory.Create<string>(this, value => { Username = value; }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(4);
        builder.AddAttribute(5, nameof(MudTextField<string>.Label), "Пароль");
        builder.AddAttribute(6, nameof(MudTextField<string>.InputType), InputType.Password);
        builder.AddAttribute(7, nameof(MudTextField<string>.Value), Password);
        builder.AddAttribute(8, nameof(MudTextField<string>.ValueChanged),
            EventCallback.Factory.Create<string>(this, value => { Password = value; }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(9);
        builder.AddAttribute(10, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, SignIn));
        builder.AddAttribute(11, nameof(MudButton.Color), Color.Primary);
        builder.AddAttribute(12, nameof(MudButton.Variant), Variant.Filled);
        builder.AddAttribute(13, nameof(MudButton.Class), "mt-5");
        builder.AddAttribute(14, nameof(MudButton.ChildContent), (RenderFragment)(label => label.AddContent(0, "Войти")));
        builder.CloseComponent();
    }
}
