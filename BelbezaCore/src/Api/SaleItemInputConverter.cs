using System.Text.Json;
using System.Text.Json.Serialization;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Api;

/// <summary>
/// A linha de venda é polimórfica na venda: um produto do cardápio, uma **pizza composta** (o meio-a-meio de
/// vários sabores) ou um **combo de pizza** (sabores escolhidos por quem pediu). Essas duas últimas trazem o
/// detalhe da montagem na própria linha.
///
/// No fio a linha leva o discriminador <c>kind</c>: um kind que não é de <see cref="ComposedLine"/> (ou
/// ausente) é produto; o kind de venda do molde é a pizza, com a montagem na chave do molde,
/// <c>"quantity"</c>, <c>"unitPriceCents"</c> e <c>"discountCents"</c>; qualquer outro kind do molde é o
/// combo, com <c>"combo"</c>, <c>"totalCents"</c> e <c>"discountCents"</c>. Um cliente antigo, que não
/// sabe do polimorfismo, aparece como produto.
/// </summary>
public sealed class SaleItemInputConverter : JsonConverter<SaleItemInput>
{
    public override SaleItemInput Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using JsonDocument doc = JsonDocument.ParseValue(ref reader);
        JsonElement e = doc.RootElement;
        // A missing or non-numeric money field reads as 0 instead of failing the whole line.
        long Long(string name) => e.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt64() : 0;

        string? kind = e.TryGetProperty("kind", out JsonElement kEl) && kEl.ValueKind == JsonValueKind.String ? kEl.GetString() : null;
        // Any kind that ComposedLine does not recognise, or a missing or non-string kind, is read
        // as a plain product, so older clients still parse.
        if (ComposedLine.OfKind(kind) is ComposedLine line)
        {
            // O kind de venda do molde é a pizza; qualquer outro kind do molde é lido como combo.
            if (kind == line.SaleKind)
                return SaleItemInput.ForPizza(JsonSerializer.Deserialize<PizzaInput>(e.GetProperty(line.Key), BelbezaJson.Default.PizzaInput) ?? throw new JsonException(line.Key),
                    (int)Long("quantity"), Long("unitPriceCents"), Long("discountCents"), line);
            // A combo line needs a "combo" object; GetProperty throws when it is absent, and a
            // JSON null throws JsonException.
            return SaleItemInput.ForPizzaCombo(JsonSerializer.Deserialize<PizzaComboInput>(e.GetProperty("combo"), BelbezaJson.Default.PizzaComboInput) ?? throw new JsonException("combo"),
                Long("totalCents"), Long("discountCents"), line);
        }
        string? promo = e.TryGetProperty("promotionId", out JsonElement pEl) && pEl.ValueKind == JsonValueKind.String ? pEl.GetString() : null;
        double qty = e.TryGetProperty("quantity", out JsonElement qEl) && qEl.ValueKind == JsonValueKind.Number ? qEl.GetDouble() : 0;
        string? note = e.TryGetProperty("note", out JsonElement noteEl) && noteEl.ValueKind == JsonValueKind.String ? noteEl.GetString() : null;
        // productId is required for product lines: GetProperty throws if it is missing, and a JSON
        // null becomes an empty id.
        return new SaleItemInput(e.GetProperty("productId").GetString() ?? "", qty, Long("unitPriceCents"), Long("discountCents"),
            promo, null, null, null, null, note);
    }

    public override void Write(Utf8JsonWriter writer, SaleItemInput value, JsonSerializerOptions options)
    {
        ArgumentNullException.ThrowIfNull(writer);
        ArgumentNullException.ThrowIfNull(value);
        writer.WriteStartObject();
        // Only a pizza line that actually carries its pizza is written in the pizza shape;
        // otherwise, a kind that does not match or a missing assembly falls through to the product
        // shape.
        if (ComposedLine.OfKind(value.Kind) is ComposedLine line && value.Kind == line.SaleKind && value.Pizza is { } pizza)
        {
            // A pizza: a montagem na chave do molde e a quantidade arredondada para inteiro.
            writer.WriteString("kind", line.SaleKind);
            writer.WritePropertyName(line.Key);
            JsonSerializer.Serialize(writer, pizza, BelbezaJson.Default.PizzaInput);
            // Pizza quantity is an integer in JSON, so 2.6 goes out as 3 and Read casts it back to
            // int.
            writer.WriteNumber("quantity", (long)Math.Round(value.Quantity));
            writer.WriteNumber("unitPriceCents", value.UnitPriceCents);
            writer.WriteNumber("discountCents", value.DiscountCents);
        }
        else if (ComposedLine.OfKind(value.Kind) is ComposedLine combo && value.Kind == combo.ComboKind && value.Combo is { } combination)
        {
            // O combo: sem total próprio, o preço unitário vale como total.
            writer.WriteString("kind", combo.ComboKind);
            writer.WritePropertyName("combo");
            JsonSerializer.Serialize(writer, combination, BelbezaJson.Default.PizzaComboInput);
            // A combo with no TotalCents of its own sends its unit price as the total, so 4500
            // unit with no total is written as "totalCents": 4500.
            writer.WriteNumber("totalCents", value.TotalCents ?? value.UnitPriceCents);
            writer.WriteNumber("discountCents", value.DiscountCents);
        }
        else
        {
            writer.WriteString("productId", value.ProductId);
            writer.WriteNumber("quantity", value.Quantity);
            writer.WriteNumber("unitPriceCents", value.UnitPriceCents);
            writer.WriteNumber("discountCents", value.DiscountCents);
            if (value.PromotionId is not null) writer.WriteString("promotionId", value.PromotionId);
            // An empty note is left out of the output, the same as a null one.
            if (value.Note is { Length: > 0 }) writer.WriteString("note", value.Note);
        }
        writer.WriteEndObject();
    }
}
