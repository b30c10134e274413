/*
 * Wires the client's services in one call, which both Program.cs and the test context use, so both
 * run the same authorization setup.
 */
using KafkaSender.Options;
using KafkaSender.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;

namespace KafkaSender.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers every service the pages inject, except the HttpClient, which the host gives.
    /// </summary>
    public static IServiceCollection AddKafkaSender(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddMudServices();
        services.Configure<ApiOptions>(configuration.GetSection(nameof(ApiOptions)));

        services.AddScoped<ITokenService, TokenService>();
        services.AddScoped<HttpService>();
        services.AddScoped<IAuthService, AuthService>();

        services.AddAuthorizationCore();
        services.AddCascadingAuthenticationState();
        services.AddScoped<TokenAuthenticationStateProvider>();
        // Forwards the base type to the concrete scoped instance, so LoginPage's
        // NotifyStateChanged reaches the provider that the cascading state listens to. A second
        // plain registration would create two instances per scope.
        services.AddScoped<AuthenticationStateProvider>(provider => provider.GetRequiredService<TokenAuthenticationStateProvider>());

        return services;
    }
}
