using System.Net.Http.Json;
using FluentResults;
using KafkaSender.Models;
using KafkaSender.Options;
using Microsoft.Extensions.Options;

namespace KafkaSender.Services;

/// <summary>
/// Signs in at the export API and keeps the token that it answers with.
/// </summary>
public class AuthService(HttpService httpService, ITokenService tokenService, IOptions<ApiOptions> apiOptions) : IAuthService
{
    /// <summary>
    /// A refusal, or a request that does not reach the API, gives a failed result with its reason.
    /// </summary>
    public async Task<Result<string>> AuthorizeAsync(string username, string password)
    {
        HttpResponseMessage response;
        try
        {
            response = await httpService.PostAsync($"{apiOptions.Value.Url}/api/auth/login",
                JsonContent.Create(new AuthModel(username, password)));
        }
        catch (HttpRequestException exception)
        {
            return Result.Fail(exception.Message);
        }

        if (!response.IsSuccessStatusCode)
        {
            return Result.Fail(await GetRefusalMessage(response));
        }

        var token = await tokenService.SaveTokenAsync(await response.Content.ReadAsStringAsync());

        return Result.Ok(token);
    }

    /// <summary>
    /// A refused refresh leaves the stored token as it was.
    /// </summary>
    public async Task<Result> RefreshTokenAsync(string refreshToken)
    {
        var response = await httpService.PostAsync($"{apiOptions.Value.Url}/api/auth/refresh",
            JsonContent.Create(refreshToken));

        if (!response.IsSuccessStatusCode)
        {
            return Result.Fail(await GetRefusalMessage(response));
        }

        await tokenService.SaveTokenAsync(await response.Content.ReadAsStringAsync());

        return Result.Ok();
    }

    /// <summary>
    /// The API's own text when it gives one, else the status code.
    /// </summary>
    private static async Task<string> GetRefusalMessage(HttpResponseMessage response)
    {
        var content = await response.Content.ReadAsStringAsync();

        return string.IsNullOrWhiteSpace(content) ? $"{(int)response.StatusCode} {response.ReasonPhrase}" : content;
    }
}
