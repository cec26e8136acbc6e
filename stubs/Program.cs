// Stand-in of the Tarkov Market web API for tests and tries: serves the items in items.json.
using System.Text.Json.Nodes;

var items = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "items.json")))!.AsArray();
var app = WebApplication.Create(args);

app.Use(async (context, next) =>
{
    if (context.Request.Headers.ContainsKey("x-api-key"))
        await next();
    else
        context.Response.StatusCode = 401;
});

app.MapGet("/api/v1/item", (string? q) => string.IsNullOrEmpty(q)
    ? Results.BadRequest()
    : Results.Json(items.Where(item => item!["name"]!.GetValue<string>().Contains(q, StringComparison.OrdinalIgnoreCase)).ToList()));

app.MapGet("/api/v1/items/all", (string? tags) =>
{
    var wanted = (tags ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
    return Results.Json(items.Where(item => wanted.All(tag => item!["tags"]!.AsArray().Any(t => t!.GetValue<string>() == tag))).ToList());
});

app.Run();
