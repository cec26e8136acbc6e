/*
 * Checks the price report and flags of TarkovMarketItem on items built by hand, with no server
 * involved.
 */
using TarkyMarket.Data;
using Xunit;

namespace Tests;

public class ItemTests
{
    [Fact]
    public void PriceReportNamesTheTraderWhenItPaysMore()
    {
        // The trader price of 250 beats the 24-hour average of 200, so the report should name the
        // trader and give 250 divided by the 3 slots.
        var report = new TarkovMarketItem { traderName = "Therapist", traderPrice = 250, avg24hPrice = 200, slots = 3, diff24h = 5.5f, diff7days = -3 }.ToPriceString();
        Assert.Contains("24 hr diff: +5.5%", report);
        Assert.Contains("7 day diff: -3%", report);
        Assert.Contains("Sell to: Therapist", report);
        Assert.Contains($"Price per slot: {250f / 3}", report);
    }

    [Fact]
    public void PriceReportNamesTheFleaMarketOtherwise()
    {
        // Diffs left unset should print as +0%, and the flea price of 300 over 2 slots gives 150.
        var report = new TarkovMarketItem { traderName = "Therapist", traderPrice = 100, avg24hPrice = 300, slots = 2 }.ToPriceString();
        Assert.Contains("24 hr diff: +0%", report);
        Assert.Contains("7 day diff: +0%", report);
        Assert.Contains("Sell to: Flea market", report);
        Assert.Contains("Price per slot: 150", report);
        // When the trader and flea prices tie at 300, the flea market should still be chosen.
        Assert.Equal("Flea market", new TarkovMarketItem { traderName = "Therapist", traderPrice = 300, avg24hPrice = 300 }.sellToString);
    }

    [Fact]
    public void FleaBannedOnlyWithZeroSevenDayAverage()
    {
        // A new item has a seven-day average of zero, so it should count as banned.
        Assert.True(new TarkovMarketItem().fleaBanned);
        Assert.False(new TarkovMarketItem { avg7daysPrice = 1 }.fleaBanned);
    }
}
