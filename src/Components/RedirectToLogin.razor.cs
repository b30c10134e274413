using Microsoft.AspNetCore.Components;

namespace KafkaSender.Components;

/// <summary>
/// Shown in place of a page that needs a signed-in user.
/// </summary>
public class RedirectToLogin : ComponentBase
{
    [Inject] 
    public NavigationManager NavigationManager { get; set; } = null!;

    protected override void OnInitialized()
    {
        NavigationManager.NavigateTo("/login");
    }
}
