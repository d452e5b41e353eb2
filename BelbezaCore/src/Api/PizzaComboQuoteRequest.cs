using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api
{
    // Combo de pizza: orçamento servidor-side, pelo algoritmo do desktop (Belbeza), com restrições e FixedPrice.
    public record PizzaComboQuoteRequest(int? Combo, int[]? Products, string[]? Parts = null);
}
