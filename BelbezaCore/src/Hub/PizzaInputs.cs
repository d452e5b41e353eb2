/*
 * Validates the JSON of one launch line for composed food kinds and turns it into a
 * LaunchItemInput. ParseItem dispatches on "kind" to a single-item parser or a combo parser, and
 * both reach ParsePizza for each configuration. Each level walks the object's properties and
 * rejects any unexpected name, wrong JSON type or out-of-range value. When a name repeats, the
 * later value overwrites the earlier one. Every rejection throws the same invalid-body error from
 * Bad.
 */
using System.Text.Json;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

/// Strict parse of the pizza/combo fields of a launch line.
internal static class PizzaInputs
{
  /// <summary>
  /// Upper bound for any cents amount accepted by Cents.
  /// </summary>
  private const long PriceMax = 99_999_999_999L;
  private const int MaxFlavors = 4;
  private const int ExtrasMax = 20;
  private const int SlotsMax = 10;
  private const int NoteRawMax = 560;

  /// <summary>
  /// Every failure yields this one error against "items", so the caller cannot tell which field
  /// failed.
  /// </summary>
  private static HubTablesException Bad() =>
    Input.Invalid("items", "invalid_body");

  /// Launch item kind -> composed line. Unknown kind -> invalid body.
  public static LaunchItemInput ParseItem(JsonElement e)
  {
    // GetProperty throws KeyNotFoundException when "kind" is absent, which is a different
    // exception from the one Bad raises.
    var kind = e.GetProperty("kind");
    if (kind.ValueKind != JsonValueKind.String) throw Bad();
    // Each family has a single and a combo form. The ComposedLine passed along also names the
    // property key that carries the single item's configuration.
    return kind.GetString() switch
    {
      "pizza" => ParsePizzaItem(e, ComposedLine.Pizza),
      "pizzaCombo" => ParseComboItem(e, ComposedLine.Pizza),
      "acai" => ParsePizzaItem(e, ComposedLine.Acai),
      "acaiCombo" => ParseComboItem(e, ComposedLine.Acai),
      "sorvete" => ParsePizzaItem(e, ComposedLine.Sorvete),
      "sorveteCombo" => ParseComboItem(e, ComposedLine.Sorvete),
      "burger" => ParsePizzaItem(e, ComposedLine.Burger),
      "burgerCombo" => ParseComboItem(e, ComposedLine.Burger),
      _ => throw Bad(),
    };
  }

  /// Only a marked line is passed on with the item.
  private static ComposedLine? Mark(ComposedLine line) =>
    line.IsMarked ? line : null;

  private static LaunchItemInput ParsePizzaItem(JsonElement e, ComposedLine line)
  {
    PizzaInput? pizza = null;
    string? id = null;
    int? qty = null;
    long? unit = null;
    // Besides kind, id, quantity and unitPriceCents, the only property name allowed is line.Key.
    // Any other name is rejected.
    foreach (var p in e.EnumerateObject())
    {
      switch (p.Name)
      {
        case "kind": break;
        case "id": id = Input.ParseUuid(p.Value) ?? throw Bad(); break;
        case "quantity":
          qty = Input.ParseInt(p.Value, 1, 99) ?? throw Bad();
          break;
        case "unitPriceCents":
          unit = Cents(p.Value) ?? throw Bad();
          break;
        default:
          if (p.Name != line.Key) throw Bad();
          pizza = ParsePizza(p.Value);
          break;
      }
    }
    // The configuration, quantity and unit price are required, while id stays optional.
    if (pizza is null || qty is null || unit is null) throw Bad();
    return new LaunchItemInput("", qty.Value, null, id, pizza, unit, null, null,
      null, Mark(line));
  }

  private static LaunchItemInput ParseComboItem(JsonElement e, ComposedLine line)
  {
    PizzaComboInput? combo = null;
    List<string>? ids = null;
    long? total = null;
    foreach (var p in e.EnumerateObject())
    {
      switch (p.Name)
      {
        case "kind": break;
        case "ids":
          if (p.Value.ValueKind != JsonValueKind.Array) throw Bad();
          // Every element must parse as a UUID, and the list must hold 1 to SlotsMax entries.
          ids = [.. p.Value.EnumerateArray()
                            .Select(x => Input.ParseUuid(x) ?? throw Bad())];
          if (ids.Count < 1 || ids.Count > SlotsMax) throw Bad();
          break;
        case "combo":
          combo = ParseCombo(p.Value);
          break;
        case "totalCents":
          total = Cents(p.Value) ?? throw Bad();
          break;
        default:
          throw Bad();
      }
    }
    if (combo is null || total is null) throw Bad();
    // A combo always launches as quantity 1, priced by totalCents rather than a unit price.
    return new LaunchItemInput("", 1, null, null, null, null, combo, total, ids,
      Mark(line));
  }

  private static long? Cents(JsonElement v)
  {
    // Only whole, non-negative numbers up to PriceMax pass. For example, 1250 and 1.0 are
    // accepted, while 12.5 and -1 return null.
    if (v.ValueKind != JsonValueKind.Number || !v.TryGetDecimal(out var d) ||
        d != decimal.Truncate(d) || d < 0 || d > PriceMax) return null;
    return (long)d;
  }

  private static PizzaComboInput ParseCombo(JsonElement v)
  {
    if (v.ValueKind != JsonValueKind.Object) throw Bad();
    string? comboId = null;
    List<PizzaComboPizzaInput>? pizzas = null;
    foreach (var p in v.EnumerateObject())
    {
      switch (p.Name)
      {
        case "comboId": comboId = Input.ParseUuid(p.Value) ?? throw Bad(); break;
        case "pizzas":
          // An empty array passes and yields an empty list, which still satisfies the non-null
          // check below.
          if (p.Value.ValueKind != JsonValueKind.Array ||
              p.Value.GetArrayLength() > SlotsMax) throw Bad();
          pizzas = [];
          foreach (var s in p.Value.EnumerateArray())
          {
            if (s.ValueKind != JsonValueKind.Object) throw Bad();
            int? slot = null;
            PizzaInput? pz = null;
            foreach (var q in s.EnumerateObject())
            {
              if (q.Name == "slot")
                slot = Input.ParseInt(q.Value, 1, SlotsMax) ?? throw Bad();
              else if (q.Name == "pizza") pz = ParsePizza(q.Value);
              else throw Bad();
            }
            if (slot is null || pz is null) throw Bad();
            pizzas.Add(new(slot.Value, pz));
          }
          break;
        default:
          throw Bad();
      }
    }
    if (comboId is null || pizzas is null) throw Bad();
    return new(comboId, pizzas);
  }

  internal static PizzaInput ParsePizza(JsonElement v)
  {
    if (v.ValueKind != JsonValueKind.Object) throw Bad();
    string? sizeId = null;
    string? crustId = null;
    string? doughId = null;
    List<PizzaFlavorInput>? flavors = null;
    List<PizzaIngredientInput>? extras = null;
    List<PizzaIngredientInput>? removals = null;
    string? note = null;
    foreach (var p in v.EnumerateObject())
    {
      switch (p.Name)
      {
        case "sizeId": sizeId = Input.ParseUuid(p.Value) ?? throw Bad(); break;
        case "flavors":
          if (p.Value.ValueKind != JsonValueKind.Array ||
              p.Value.GetArrayLength() is < 1 or > MaxFlavors) throw Bad();
          flavors = [];
          foreach (var fl in p.Value.EnumerateArray())
          {
            if (fl.ValueKind != JsonValueKind.Object) throw Bad();
            string? fid = null, frac = null;
            foreach (var q in fl.EnumerateObject())
            {
              if (q.Name == "flavorId") fid = Input.ParseUuid(q.Value) ?? throw Bad();
              else if (q.Name == "fraction")
              {
                // Only the fraction's type and length (at most 5 characters) are checked here.
                if (q.Value.ValueKind != JsonValueKind.String ||
                    q.Value.GetString()!.Length > 5) throw Bad();
                frac = q.Value.GetString();
              }
              else throw Bad();
            }
            if (fid is null || frac is null) throw Bad();
            flavors.Add(new(fid, frac));
          }
          break;
        case "crustId":
          // An explicit JSON null clears the crust, and any other value must be a UUID.
          crustId = p.Value.ValueKind == JsonValueKind.Null ? null
            : Input.ParseUuid(p.Value) ?? throw Bad();
          break;
        case "doughId":
          doughId = p.Value.ValueKind == JsonValueKind.Null ? null
            : Input.ParseUuid(p.Value) ?? throw Bad();
          break;
        case "extras": extras = Ingredients(p.Value); break;
        case "removals": removals = Ingredients(p.Value); break;
        case "note":
          // A null note stays null. A string up to NoteRawMax characters goes through
          // PizzaCart.CleanNote, and any other type or a longer string is rejected.
          note = p.Value.ValueKind == JsonValueKind.Null ? null
            : p.Value.ValueKind == JsonValueKind.String &&
              p.Value.GetString()!.Length <= NoteRawMax
              ? PizzaCart.CleanNote(p.Value.GetString())
              : throw Bad();
          break;
        default:
          throw Bad();
      }
    }
    // Size and flavors are required. Missing extras or removals become empty lists.
    if (sizeId is null || flavors is null) throw Bad();
    return new(sizeId, flavors, crustId, doughId, extras ?? [], removals ?? [], note);
  }

  private static List<PizzaIngredientInput> Ingredients(JsonElement v)
  {
    // At most ExtrasMax + 1 (21) entries are allowed.
    if (v.ValueKind != JsonValueKind.Array ||
        v.GetArrayLength() > ExtrasMax + 1) throw Bad();
    var list = new List<PizzaIngredientInput>();
    foreach (var el in v.EnumerateArray())
    {
      if (el.ValueKind != JsonValueKind.Object) throw Bad();
      int? fi = null;
      // The fractionIndex key must be present even when its value is null. A null index is kept,
      // and a number must fall from 0 to 3.
      bool hasFi = false;
      string? id = null;
      foreach (var q in el.EnumerateObject())
      {
        if (q.Name == "fractionIndex")
        {
          hasFi = true;
          fi = q.Value.ValueKind == JsonValueKind.Null ? null
            : Input.ParseInt(q.Value, 0, 3) ?? throw Bad();
        }
        else if (q.Name == "ingredientId") id = Input.ParseUuid(q.Value) ?? throw Bad();
        else throw Bad();
      }
      // An entry missing either fractionIndex or ingredientId is rejected.
      if (!hasFi || id is null) throw Bad();
      list.Add(new(fi, id));
    }
    return list;
  }
}
