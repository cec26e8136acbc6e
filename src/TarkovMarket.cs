/*
 * Queries a Tarkov market web API for item lists and turns the JSON responses into item objects
 * with derived price summaries. Each public query builds a URL, then hands it to a shared fetcher
 * that sends the key header and deserializes the body. The fetcher returns an empty list on a
 * failed status or an empty body, so callers can iterate without null checks.
 */
using Newtonsoft.Json;
using static System.Net.WebRequestMethods;

namespace TarkyMarket.Data;

public class TarkovMarket
{
    //ApiKey
    private static string _apiKey = "Add your api key here";
    /// <summary>
    /// Read once when the type initializes, so changing the environment variable later has no
    /// effect.
    /// </summary>
    private static string _apiAddress = Environment.GetEnvironmentVariable("TARKOV_MARKET_API") ?? "https://api.tarkov-market.app";

    public static async Task<List<TarkovMarketItem>> GetItemsAsync(string itemName)
    {
        // Escaping keeps names with spaces or ampersands from breaking the query string.
        var address = $"{_apiAddress}/api/v1/item?q={Uri.EscapeDataString(itemName)}";

        return await GetItemsFromAddressAsync(address);
    }

    public static async Task<List<TarkovMarketItem>> GetAllItemsAsync()
    {
        var address = $"{_apiAddress}/api/v1/items/all";

        return await GetItemsFromAddressAsync(address);
    }
    
    public static async Task<List<TarkovMarketItem>> GetItemsByTagAsync(string tag)
    {
        var address = $"{_apiAddress}/api/v1/items/all?tags={tag}";

        return await GetItemsFromAddressAsync(address);
    }

    public static async Task<List<TarkovMarketItem>> GetItemsByTagsAsync(IEnumerable<string> tags)
    {
        // Tags are comma-joined, so ["ammo","keys"] becomes tags=ammo,keys; an empty sequence
        // sends tags= with no value.
        var address = $"{_apiAddress}/api/v1/items/all?tags={string.Join(',',tags)}";

        return await GetItemsFromAddressAsync(address);
    }

    /// <summary>
    /// Non-success status, blank body and null deserialization all yield an empty list, while
    /// network errors and malformed JSON propagate as exceptions.
    /// </summary>
    private static async Task<List<TarkovMarketItem>> GetItemsFromAddressAsync(string address)
    {
        List<TarkovMarketItem> items = new();

        using HttpClient client = new();

        // Sends the key with every request without header-format validation.
        client.DefaultRequestHeaders.TryAddWithoutValidation("x-api-key", _apiKey);
        using HttpResponseMessage response = await client.GetAsync(address);
        if (response.IsSuccessStatusCode)
        {
            var responseBody = await response.Content.ReadAsStringAsync();
            if (!string.IsNullOrWhiteSpace(responseBody))
            {
                var itemsRaw = JsonConvert.DeserializeObject<List<TarkovMarketItem>>(responseBody);
                if (itemsRaw is not null)
                    items.AddRange(itemsRaw);
            }
        }

        return items;
    }
}

/// <summary>
/// Newtonsoft maps JSON keys onto these properties, and the initializers stand in when a key is
/// absent.
/// </summary>
public class TarkovMarketItem
{
    public string uid { get; set; } = string.Empty;
    public string name { get; set; } = string.Empty;
    public string[] tags { get; set; } = new string[0];
    public string shortName { get; set; } = string.Empty;
    public string traderName { get; set; } = string.Empty;
    public string traderPriceCur { get; set; } = string.Empty;
    public string icon { get; set; } = string.Empty;
    public string link { get; set; } = string.Empty;
    public string wikiLink { get; set; } = string.Empty;
    public string img { get; set; } = string.Empty;
    public string imgBig { get; set; } = string.Empty;
    public string bsgId { get; set; } = string.Empty;
    public bool isFunctional { get; set; } = true;
    public string reference { get; set; } = string.Empty;

    public long price { get; set; } = 0;
    public long basePrice { get; set; } = 0;
    public long avg24hPrice { get; set; } = 0;
    public long avg7daysPrice { get; set; } = 0;
    public long traderPrice { get; set; } = 0;
    public DateTime updated { get; set; } = DateTime.MinValue;
    public long slots { get; set; } = 0;

    public float diff24h { get; set; } = 0;
    public float diff7days { get; set; } = 0;

    public string diff24hString
    {
        get
        {
            var plus = "+";
            // Only negative values lack the added plus, so 3.5 gives "+3.5%", -2 gives "-2%" and 0
            // gives "+0%".
            if (diff24h < 0)
                plus = "";
            return $"{plus}{diff24h}%";
        }
    }

    public string diff7dString
    {
        get
        {
            var plus = "+";
            if (diff7days < 0)
                plus = "";
            return $"{plus}{diff7days}%";
        }
    }

    public string sellToString
    {
        get
        {
            // Ties favour the flea market, so traderPrice 100 against avg24hPrice 100 gives "Flea
            // market".
            if (traderPrice > avg24hPrice)
                return traderName;
            return "Flea market";
        }
    }
    public float pricePerSlot {
        get
        {
            // Uses the larger of trader and 24-hour prices, so 5000 against 12000 over 4 slots
            // gives 3000; zero slots gives Infinity, or NaN when the price is also zero.
            var price = traderPrice;
            if (avg24hPrice > traderPrice)
                price = avg24hPrice;
            return (float)price / slots;
        }
    }

    public bool fleaBanned
    {
        get
        {
            // A zero seven-day average is read as the item not trading on the flea market.
            return avg7daysPrice == 0;
        }
    }



    public string ToPriceString()
    {
        // Combines raw fields with the derived properties into one multi-line report.
        return $"Vendor: {traderName}\nCurrency: {traderPriceCur}\nPrice: {price}\nBase price: {basePrice}\nSell price: {traderPrice}\nWiki: {wikiLink}\n\nFlea market:\n24 hr avg: {avg24hPrice}\n7 day avg: {avg7daysPrice}\n24 hr diff: {diff24hString}\n7 day diff: {diff7dString}\n\nSell to: {sellToString}\nPrice per slot: {pricePerSlot}";
    }
}
