/*
 * Searches the market for the command-line words and prints each item's name and price report.
 */
using TarkyMarket.Data;

foreach (var item in await TarkovMarket.GetItemsAsync(string.Join(' ', args)))
    Console.WriteLine($"{item.name}\n{item.ToPriceString()}\n");
