using Belbeza.Core.Kitchen;

namespace BelbezaCore.Tests;

public class KitchenRoutingTests
{
    // Active sectors: grill and bar at position 1 (name breaks the tie), pizza at 2; "old" is not active.
    static readonly KitchenRouting Routing = new(
        new Dictionary<string, (int PrintOrder, string Name)>
        {
            ["pizza"] = (2, "Pizza"), ["grill"] = (1, "Grill"), ["bar"] = (1, "Bar"), ["kitchen"] = (3, "Cozinha"),
        },
        new Dictionary<string, IReadOnlyCollection<string>>
        {
            ["burger"] = ["pizza", "grill", "bar", "grill"],
            ["retired"] = ["old"],
        },
        new Dictionary<string, IReadOnlyCollection<string>> { ["drinks"] = ["bar"], ["food"] = ["grill"] },
        "kitchen",
        new Dictionary<string, int?> { ["burger"] = 20, ["retired"] = null },
        null);

    [Theory]
    // Product route wins, deduplicated and ordered by position, then name.
    [InlineData("burger", "drinks", null, "bar,grill,pizza", 20)]
    // A product route of inactive sectors only falls through to the category, then the parent.
    [InlineData("retired", "drinks", null, "bar", 15)]
    [InlineData("retired", "none", "food", "grill", 15)]
    // Nothing matches: the default sector.
    [InlineData("water", "none", null, "kitchen", 15)]
    public void Route_picks_product_then_category_then_parent_then_default(string product, string? category, string? parent, string sectors, int prep)
    {
        var (ids, minutes) = Routing.Route(product, category, parent);
        Assert.Equal(sectors, string.Join(',', ids));
        Assert.Equal(prep, minutes);
    }

    [Fact]
    public void An_inactive_default_sector_routes_nowhere_and_the_default_prep_applies()
    {
        var routing = new KitchenRouting(
            new Dictionary<string, (int, string)> { ["bar"] = (1, "Bar") },
            new Dictionary<string, IReadOnlyCollection<string>>(),
            new Dictionary<string, IReadOnlyCollection<string>>(),
            "gone", new Dictionary<string, int?>(), 25);

        var (ids, minutes) = routing.Route("water", null, null);

        Assert.Empty(ids);
        Assert.Equal(25, minutes);
    }
}
