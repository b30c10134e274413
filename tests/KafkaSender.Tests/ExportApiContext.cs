using System.Net;
using Bunit;
using KafkaSender.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace KafkaSender.Tests;

/// <summary>
/// The client's services joined as Program.cs joins them, with localStorage in bUnit's JS interop
/// and an HttpClient whose handler stands for the export API.
/// </summary>
public class ExportApiContext : BunitContext
{
    public const string ApiUrl = "http://export-api.test";

    /// <summary>
    /// Every request the client sent: its address and its Authorization header.
    /// </summary>
    public List<(string Url, string? Authorization)> Requests { get; } = [];

    /// <summary>
    /// How the export API answers a request address; the tests set it.
    /// </summary>
    public Func<string, HttpResponseMessage> Answer { get; set; } = _ => new HttpResponseMessage(HttpStatusCode.NotFound);

    public ExportApiContext(string? storedToken)
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        var getItem = JSInterop.Setup<string?>("localStorage.getItem", "token");
        getItem.SetResult(storedToken);
        JSInterop.SetupVoid("localStorage.setItem", invocation =>
        {
            getItem.SetResult((string?)invocation.Arguments[1]);
            return true;
        }).SetVoidResult();

        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["ApiOptions:Url"] = ApiUrl })
            .Build();

        Services.AddSingleton<IConfiguration>(configuration);
        Services.AddSingleton(new HttpClient(new Handler(this)));
        // bUnit's stand-in for authorization gives way to the real one that the client registers.
        Services.RemoveAll<IAuthorizationService>();
        Services.AddKafkaSender(configuration);
    }

    /// <summary>
    /// The values stored under the token key, in order.
    /// </summary>
    public IEnumerable<string?> StoredTokens =>
        JSInterop.Invocations["localStorage.setItem"].Select(invocation => (string?)invocation.Arguments[1]);

    private class Handler(ExportApiContext context) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var url = request.RequestUri!.ToString();
            context.Requests.Add((url, request.Headers.Authorization?.ToString()));

            return Task.FromResult(context.Answer(url));
        }
    }
}
