using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace KafkaSender.Services;

/// <summary>
/// The user counts as authenticated while ITokenService holds a token; the API itself decides
/// whether the token is still valid.
/// </summary>
public class TokenAuthenticationStateProvider(ITokenService tokenService) : AuthenticationStateProvider
{
    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var token = await tokenService.GetTokenAsync();

        var identity = string.IsNullOrEmpty(token)
            ? new ClaimsIdentity()
            : new ClaimsIdentity([new Claim(ClaimTypes.Name, "operator")], "token");

        return new AuthenticationState(new ClaimsPrincipal(identity));
    }

    /// <summary>
    /// Called after the token changes, so that AuthorizeRouteView reads the state again.
    /// </summary>
    public void NotifyStateChanged()
    {
        NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
    }
}
