namespace KafkaSender.Services;

/// <summary>
/// Posts to the export API with the stored token as a bearer token. The response is returned as it
/// comes, so every caller decides itself what a 401 or another status means.
/// </summary>
public class HttpService(HttpClient httpClient, ITokenService tokenService)
{
    public async Task<HttpResponseMessage> PostAsync(string url, HttpContent? content)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };

        var token = await tokenService.GetTokenAsync();
        if (!string.IsNullOrEmpty(token))
        {
            request.Headers.Authorization = new("Bearer", token);
        }

        return await httpClient.SendAsync(request);
    }
}
