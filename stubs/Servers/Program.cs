// Stand-in for the two servers the terminals talk to, in one ASP.NET Core app on 127.0.0.1
// (port 5000 unless --urls says otherwise):
// - the SignalR hub that commands terminals, at /hub: each line typed on this console, and the
//   body of each POST /send, goes to every connected terminal ("ReceiveMessage"); what the
//   terminals send ("SendMessage") is printed here; terminals hear of others coming and going
//   ("EnteredOrExited").
// - the ZenveTra API, at /api/: GET settings and GET products (paged by ?page=&size=, the first
//   page 0), computed from data/settings.json and data/products.json (or the folder --data names).
//   With ?deviceId=, info_device_name is given as "<deviceId>_<name>".
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using TalroRo.Abstractions;
using TalroRo.Models.API;
using TalroRo.Models.StockItems;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:5000");
}
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.AddSignalR();

string dataFolder = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");

var app = builder.Build();

app.MapHub<TerminalHub>("/hub");

app.MapPost("/send", async (HttpRequest request, IHubContext<TerminalHub> hub) =>
{
    string message = await new StreamReader(request.Body).ReadToEndAsync();
    return Results.Text($"sent to {await TerminalHub.Relay(hub, message)} terminal(s)\n");
});

app.MapGet("/api/settings", (HttpRequest request, [FromQuery] string deviceId = null) =>
{
    var settings = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(dataFolder, "settings.json")));
    if (!string.IsNullOrEmpty(deviceId) && settings.TryGetValue(ParamSettingsAbstraction.DeviceNameFromApi, out string name))
    {
        settings[ParamSettingsAbstraction.DeviceNameFromApi] = deviceId + "_" + name;
    }

    return Json(new ApiSettingCollection { Href = request.Path + request.QueryString, Length = settings.Count, Settings = settings });
});

app.MapGet("/api/products", (HttpRequest request, int? page, int? size) =>
{
    var query = new QueryParametersPageSize();
    query.Page = page ?? query.Page;
    query.Size = size ?? query.Size;

    var products = JsonConvert.DeserializeObject<List<StockItem>>(File.ReadAllText(Path.Combine(dataFolder, "products.json")));
    return Json(new ApiJsonStockItemCollectionPaged
    {
        Href = request.Path + request.QueryString,
        Page = query.Page,
        Size = query.Size,
        Length = products.Count,
        Items = products.Skip(query.Page * query.Size).Take(query.Size).ToList()
    });
});

_ = Task.Run(async () =>
{
    var hub = app.Services.GetRequiredService<IHubContext<TerminalHub>>();
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        if (line.Length > 0)
        {
            Console.WriteLine($"sent to {await TerminalHub.Relay(hub, line)} terminal(s)");
        }
    }
});

app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine($"listening on {string.Join(", ", app.Urls)}: hub at /hub, API at /api/ (data: {dataFolder}); type a message to send it to the terminals"));
app.Run();

static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");

class TerminalHub : Hub
{
    private static int connected;

    public static async Task<int> Relay(IHubContext<TerminalHub> hub, string message)
    {
        await hub.Clients.All.SendAsync("ReceiveMessage", message);
        return connected;
    }

    public void SendMessage(string message)
    {
        Console.WriteLine($"[{Context.ConnectionId}] {message}");
    }

    public override async Task OnConnectedAsync()
    {
        Interlocked.Increment(ref connected);
        Console.WriteLine($"[{Context.ConnectionId}] entered");
        await Clients.Others.SendAsync("EnteredOrExited", $"{Context.ConnectionId} entered");
    }

    public override async Task OnDisconnectedAsync(Exception exception)
    {
        Interlocked.Decrement(ref connected);
        Console.WriteLine($"[{Context.ConnectionId}] exited");
        await Clients.Others.SendAsync("EnteredOrExited", $"{Context.ConnectionId} exited");
    }
}
