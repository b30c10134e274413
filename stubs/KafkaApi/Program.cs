// Stand-in for the export API: it signs users in from its settings and, for each export, counts
// the records of data.json that the real server would read from 1C, logging them as sent instead
// of publishing them to Kafka.
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors(options => options.AddDefaultPolicy(policy => policy.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader()));

var app = builder.Build();
app.UseCors();

var users = app.Configuration.GetSection("Users").Get<Dictionary<string, string>>() ?? [];
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "data.json")))!.AsObject();
var tokens = new ConcurrentDictionary<string, bool>();
var logJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

string IssueToken()
{
    var token = Guid.NewGuid().ToString();
    tokens[token] = true;
    return token;
}

app.MapPost("/api/auth/login", (Credentials credentials) =>
    !string.IsNullOrEmpty(credentials.Username) && !string.IsNullOrEmpty(credentials.Password)
        && users.TryGetValue(credentials.Username, out var password) && password == credentials.Password
        ? Results.Text(IssueToken())
        : Results.Text("Неверный логин или пароль", statusCode: StatusCodes.Status401Unauthorized));

app.MapPost("/api/auth/refresh", ([FromBody] string token) =>
    tokens.TryRemove(token, out _)
        ? Results.Text(IssueToken())
        : Results.Text("Токен не выдан этим сервером", statusCode: StatusCodes.Status401Unauthorized));

// Takes the records of one data set, from the day of the date on when a date is given, and of
// one period when a period is given; answers with their count as the real server does.
IResult Send(HttpRequest request, string dataSet, string? date = null, string? period = null)
{
    var header = request.Headers.Authorization.ToString();
    if (!header.StartsWith("Bearer ") || !tokens.ContainsKey(header["Bearer ".Length..]))
    {
        return Results.Unauthorized();
    }

    var records = data[dataSet]!.AsArray()
        .Where(record => date == null || string.CompareOrdinal((string)record!["date"]!, date[..10]) >= 0)
        .Where(record => period == null || (string?)record!["period"] == period)
        .ToList();

    foreach (var record in records)
    {
        app.Logger.LogInformation("Sent to {DataSet}: {Record}", dataSet, record!.ToJsonString(logJson));
    }

    return Results.Text(records.Count.ToString());
}

app.MapPost("/api/categories/send-categories", (HttpRequest request) => Send(request, "categories"));
app.MapPost("/api/servicecenters/send-service-centers", (HttpRequest request) => Send(request, "serviceCenters"));
app.MapPost("/api/subscription-agreement/send-subscription-agreements", (HttpRequest request) => Send(request, "subscriptionAgreements"));
app.MapPost("/api/subscription-agreement/send-old-subscription-agreements/", (HttpRequest request) => Send(request, "subscriptionAgreements", period: "Old"));
app.MapPost("/api/subscription-agreement/send-new-subscription-agreements/{date}", (HttpRequest request, string date) => Send(request, "subscriptionAgreements", date, "New"));
app.MapPost("/api/sellings/send-sellings", (HttpRequest request) => Send(request, "sellings"));
app.MapPost("/api/sellings/send-old-sellings/", (HttpRequest request) => Send(request, "sellings", period: "Old"));
app.MapPost("/api/sellings/send-new-sellings/{date}", (HttpRequest request, string date) => Send(request, "sellings", date, "New"));
app.MapPost("/api/device-movements/send-movements/{date}", (HttpRequest request, string date) => Send(request, "movements", date));
app.MapPost("/api/payments/send-payments/{date}", (HttpRequest request, string date) => Send(request, "payments", date));
app.MapPost("/api/buyouts/send-buyouts/{date}", (HttpRequest request, string date) => Send(request, "buyouts", date));
app.MapPost("/api/receipts/send-receipts/{date}", (HttpRequest request, string date) => Send(request, "receipts", date));
app.MapPost("/api/acts/send-acts/", (HttpRequest request) => Send(request, "acts"));
app.MapPost("/api/fixed-assets/send-to-kafka", (HttpRequest request) => Send(request, "fixedAssets"));
app.MapPost("/api/orders/send-to-kafka", (HttpRequest request) => Send(request, "orders"));
app.MapPost("/api/services-and-parts/parts/send-to-kafka", (HttpRequest request) => Send(request, "parts"));
app.MapPost("/api/services-and-parts/warehouse-parts/send-to-kafka", (HttpRequest request) => Send(request, "warehouseParts"));
app.MapPost("/api/services-and-parts/services/send-to-kafka", (HttpRequest request) => Send(request, "services"));
app.MapPost("/api/equipment-transfers/to-clients/send-to-kafka", (HttpRequest request) => Send(request, "equipmentTransfersToClients"));
app.MapPost("/api/equipment-transfers/from-clients/send-to-kafka", (HttpRequest request) => Send(request, "equipmentTransfersFromClients"));

app.Run();

record Credentials(string? Username, string? Password);
