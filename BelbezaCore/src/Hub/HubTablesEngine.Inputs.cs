/*
 * Turns JSON request bodies into typed records for the hub engine and matches parsed routes
 * against a method and path pattern. Each Parse reads its fields through Input, throwing an
 * invalid_body error named after the failing field, and calls input.Strict() after the last field
 * read. Discount parsing checks for duplicate ids and the percent ceiling only after Strict.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Extensions;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine : IDisposable {
  internal sealed record TicketInput(string ProductId, int NetGrams, string WeighedBy, string RequestId,
      int? Number, string Id, string AccountId, string ItemId) {
    public static TicketInput Parse(ReadOnlyMemory<byte> body) {
      var input = Input.Parse(body);
      var productId = input.Uuid("productId", false);
      var netGrams = input.Int("netGrams", 1, ComandeiraMaxGrams)!.Value;
      // Accepted only when it is a JSON string equal to "scale" or "manual"; any other kind or
      // value throws.
      var weighedBy = input.Element("weighedBy") is {ValueKind: JsonValueKind.String} weighed
          && weighed.GetString() is "scale" or "manual"
          ? weighed.GetString()!
          : throw Input.Invalid("weighedBy", "invalid_body");
      var requestId = input.Uuid("requestId", false);
      // Unlike netGrams, this result stays nullable and is passed to the record as it comes back.
      var number = input.Int("number", 1, MaxNumber, true);
      var id = input.Uuid("id", true);
      var accountId = input.Uuid("accountId", true);
      var itemId = input.Uuid("itemId", true);
      input.Strict();
      return new TicketInput(productId, netGrams, weighedBy, requestId, number, id, accountId, itemId);
    }
  }

  internal sealed record Route(string Method, string[] Parts, string Query, ReadOnlyMemory<byte> Body,
      string Path, bool InProcess) {
    /// <summary>
    /// Comparing lengths first keeps Parts[index] in range, and "*" matches any segment, so
    /// ("tickets", "*") matches ["tickets", "abc"] but not ["tickets"].
    /// </summary>
    public bool Is(string method, params string[] pattern) =>
        Method == method && Parts.Length == pattern.Length && pattern
            .Select((part, index) => part == "*" || part == Parts[index]).All(match => match);
  }

  internal sealed record DiscountInput(IReadOnlyList<string> Items, string Mode, long Value) {
    public static DiscountInput Parse(ReadOnlyMemory<byte> body) {
      var input = Input.Parse(body);
      var hasItemIds = input.Has("itemIds");
      // Exactly one of the two item keys must be present; both or neither throws.
      if (hasItemIds == input.Has("items")) throw Input.Invalid("itemIds", "invalid_body");
      var itemKey = hasItemIds ? "itemIds" : "items";
      var items = input.UuidList(itemKey, 1, 2000);
      var mode = input.Element("mode") is {ValueKind: JsonValueKind.String} modeValue
                 && modeValue.GetString() is DiscountPercent or DiscountAmount
          ? modeValue.GetString()!
          : throw Input.Invalid("mode", "invalid_body");
      // Integral, non-negative and within range, else invalid_body.
      var value = input.Element("value") is {ValueKind: JsonValueKind.Number} amount
                  && amount.TryGetDecimal(out var amountValue)
                  && amountValue == decimal.Truncate(amountValue)
                  && amountValue >= 0
                  && amountValue <= 99999999999L
          ? amountValue
          : throw Input.Invalid("value", "invalid_body");
      // Checked but its value is not kept.
      input.Uuid("requestId", true);
      input.Strict();
      // Comparison is ordinal, so ids differing only in case count as distinct.
      if (items.Distinct(StringComparer.Ordinal).Count() != items.Count) throw Input.Invalid("itemIds", "invalid_body");
      // Percent mode is further capped at DiscountMaxBp, while amount mode keeps only the general
      // bound.
      if (mode == DiscountPercent && amountValue > DiscountMaxBp) throw Input.Invalid("value", "invalid_body");
      // The value is integral and at most 99999999999, so the cast to long loses nothing; 12.0
      // becomes 12, while 12.5 never reaches here.
      return new DiscountInput(items, mode, (long)amountValue);
    }
  }

  internal sealed record PayPayment(string Method, long? AmountCents, long? ReceivedCents,
      string? PaymentMethodId, string? DueDate);
}
