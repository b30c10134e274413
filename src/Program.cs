/*
 * Mounts App on #app and registers an HttpClient based at the host address plus the client's
 * services, then runs.
 */
using KafkaSender.Components;
using KafkaSender.Extensions;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);

builder.RootComponents.Add<App>("#app");

builder.Services.AddScoped(_ => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddKafkaSender(builder.Configuration);

await builder.Build().RunAsync();
