/*
 * Runs the library's search, full listing and tag calls against the stub server, which answers
 * from items.json. Through the class fixture, xUnit creates one StubServer before the MarketTests
 * tests and disposes it after them. StubServer's constructor sets TARKOV_MARKET_API to the stub's
 * address and returns only once the stub answers.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using TarkyMarket.Data;
using Xunit;

namespace Tests;

// Starts the stand-in of the market API (stubs/) on a free loopback port and points the library at it.
public sealed class StubServer : IDisposable
{
    private readonly Process _process;

    public StubServer()
    {
        // Binding port 0 lets the OS pick a free port. The listener is stopped at once so the stub
        // can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var address = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        // The quotes keep a DLL path that contains spaces as one argument.
        _process = Process.Start("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "stubs.dll")}\" --urls {address}");
        Environment.SetEnvironmentVariable("TARKOV_MARKET_API", address);
        using HttpClient client = new();
        // This loop waits for the stub to come up. Any answer ends the wait, even a 401 from the
        // missing key, because GetAsync throws only when the request fails. After 100 caught
        // failures, about ten seconds, the filter turns false and the error leaves the
        // constructor.
        for (var tries = 0; ; tries++)
        {
            try { client.GetAsync(address).Wait(); return; }
            catch when (tries < 100) { Thread.Sleep(100); }
        }
    }

    /// <summary>
    /// Killing the process stops the stub once the class's tests are done.
    /// </summary>
    public void Dispose() => _process.Kill();
}

public class MarketTests : IClassFixture<StubServer>
{
    private static IEnumerable<string> Names(List<TarkovMarketItem> items) => items.Select(item => item.name);

    [Fact]
    public async Task SearchFindsTheMatchingItems()
    {
        var items = await TarkovMarket.GetItemsAsync("salewa");
        Assert.Equal(new[] { "Salewa first aid kit" }, Names(items));
        Assert.Equal(2, items[0].slots);
        // The # must reach the stub intact for the name match to succeed.
        Assert.Equal(new[] { "#FireKlean gun lube" }, Names(await TarkovMarket.GetItemsAsync("#FireKlean gun lube")));
    }

    [Fact]
    public async Task AllItemsAreListed()
    {
        // The expected order is the order in items.json, since the stub does not sort.
        Assert.Equal(new[] { "Salewa first aid kit", "Esmarch tourniquet", "#FireKlean gun lube" }, Names(await TarkovMarket.GetAllItemsAsync()));
    }

    [Fact]
    public async Task TagsSelectTheItemsWithAllOfThem()
    {
        Assert.Equal(new[] { "Salewa first aid kit", "Esmarch tourniquet" }, Names(await TarkovMarket.GetItemsByTagAsync("Meds")));
        // The stub keeps only the items that carry every requested tag.
        Assert.Equal(new[] { "Salewa first aid kit" }, Names(await TarkovMarket.GetItemsByTagsAsync(new[] { "Meds", "Medkit" })));
    }

    [Fact]
    public async Task EmptyNameGivesAnEmptyList()
    {
        // An empty search is expected to give an empty list, not an error.
        Assert.Empty(await TarkovMarket.GetItemsAsync(""));
    }
}
