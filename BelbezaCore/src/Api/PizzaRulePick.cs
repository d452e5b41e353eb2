/*
 * Pizza rule choice: drink and sauce picks, optional açaí edits and height, and optional
 * crispiness.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record PizzaRulePick(string DrinkId, string DrinkMethod, string? SauceId, string SauceMethod,
    string[]? AcaiRemove = null, string[]? AcaiToppings = null, decimal AcaiHeightCm = 0, bool? Crispy = null);
