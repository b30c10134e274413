using Microsoft.JSInterop;

namespace KafkaSender.Services;

/// <summary>
/// Keeps the token in the browser's localStorage, so it outlives a reload of the page.
/// </summary>
public class TokenService(IJSRuntime jsRuntime) : ITokenService
{
    private const string TokenKey = "token";

    public async Task<string> SaveTokenAsync(string token)
    {
        await jsRuntime.InvokeVoidAsync("localStorage.setItem", TokenKey, token);

        return token;
    }

    /// <summary>
    /// Returns null when no token has been stored.
    /// </summary>
    public async Task<string> GetTokenAsync()
    {
        return await jsRuntime.InvokeAsync<string>("localStorage.getItem", TokenKey);
    }
}
