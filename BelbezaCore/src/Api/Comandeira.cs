using System.Text.Json;

namespace Belbeza.Core.Api;

/// <summary>Entrada do operador — campos mínimos vindos da balança/tela.</summary>
public sealed record ComandeiraTicketInput(
  string ProductId,
  int NetGrams,
  string WeighedBy,
  string RequestId,
  int? Number = null);

/// <summary>Ticket de produção (etiqueta de peso): nome da loja + CNPJ + endereço, produto + peso. Valores monetários em centavos.</summary>
public sealed record ComandeiraTicket(
  string Id,
  int Number,
  string TabAccountId,
  string BusinessDate,
  /// <summary>Descrição do produto (snapshot).</summary>
  string ProductDescription,
  /// <summary>Preço por kg em centavos (ex: 5_900 = R$ 59,00/kg).</summary>
  long PricePerKgCents,
  /// <summary>Tara em gramas — embalagem.</summary>
  int TareGrams,
  /// <summary>Peso líquido em gramas.</summary>
  int NetGrams,
  /// <summary>Total da etiqueta em centavos.</summary>
  long TotalCents,
  string WeighedBy,
  string CreatedAt,
  /// <summary>Nome do operador da balança.</summary>
  string OperatorName,
  /// <summary>Nome da loja (denormalizado no ticket).</summary>
  string CompanyName,
  /// <summary>Itens detalhados da etiqueta.</summary>
  IReadOnlyList<ComandeiraItem> Items,
  /// <summary>Código de barras da etiqueta.</summary>
  string? Barcode,
  /// <summary>Dados completos da empresa (null quando ausentes).</summary>
  ComandeiraCompany? Company = null,
  /// <summary>Imprimir o logo da loja na etiqueta.</summary>
  bool PrintLogo = false,
  /// <summary>Versão do logo (null quando não há logo).</summary>
  string? LogoUpdatedAt = null)
{
  /// <summary>Nome da loja: nome fantasia ‖ razão social ‖ snapshot do nome — "" se nenhum preenchido.</summary>
  public string HeaderName =>
    Company?.TradeName is { } trade && !string.IsNullOrWhiteSpace(trade) ? trade.Trim()
      : Company?.Name is { } name && !string.IsNullOrWhiteSpace(name) ? name.Trim()
      : !string.IsNullOrWhiteSpace(CompanyName) ? CompanyName.Trim()
      : "";

  /// <summary>Linhas de cabeçalho da loja: CNPJ → endereço → cidade+fone. [] sem empresa.</summary>
  public IReadOnlyList<string> HeaderLines
  {
    get
    {
      // Blank or whitespace-only fields count as absent and everything kept is trimmed, so a "  "
      // address never yields an empty header line.
      static string? V(string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();
      // With no company data the header is empty even if CompanyName is set; only HeaderName falls
      // back to that snapshot.
      if (Company is not { } c)
      {
        return [];
      }
      // A fresh list on every get, so callers never share or mutate one instance.
      var l = new List<string>();
      // Order is fixed: CNPJ, then street, then city with phone; each line is skipped
      // independently when its field is blank.
      if (V(c.Document) is { } doc)
      {
        l.Add("CNPJ " + doc);
      }
      if (V(c.Address) is { } st)
      {
        l.Add(st);
      }
      // "Cidade · telefone" na mesma linha
      var bottomLine = string.Join(" · ", new[] { V(c.City), V(c.Phone) }.Where(s => s is not null));
      // Empty when both City and Phone are blank, so no bare separator line is printed; with only
      // one present it stands alone, e.g. "Campinas" without " · ".
      if (bottomLine.Length > 0)
      {
        l.Add(bottomLine);
      }
      return l;
    }
  }
}
/// <summary>Resposta do ticket — sempre <c>{ "ticket": ... }</c>.</summary>
public sealed record ComandeiraTicketResult(ComandeiraTicket Ticket);
