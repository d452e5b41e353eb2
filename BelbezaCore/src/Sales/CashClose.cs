namespace Belbeza.Core.Sales;
using Belbeza.Core.Api;

// Semântica de CONFERÊNCIA do caixa. Os rótulos saem deste núcleo, alinhados aos rótulos de
// PAGAMENTO (PaymentMethods.Label), que é o ÚNICO glossário de formas de pagamento do produto:
// caixa físico → «Dinheiro»; eletrônicos → os MESMOS nomes dos recebimentos («PIX», «Cartão de
// débito», «Cartão de crédito») — nunca os nomes internos «débito/crédito» da maquininha.
public static class CashClose
{
    /// <summary>
    /// Order here fixes the order of the per-method dictionary built in Build.
    /// </summary>
    public static readonly IReadOnlyList<string> Methods = ["cash", "pix", "debit", "credit_card"];
    public static string Label(string method) => method switch
    {
        "cash" => "Dinheiro",
        "pix" => "PIX",
        "debit" => "Cartão de débito", // PaymentMethods.Label("debit")
        "credit_card" => "Cartão de crédito", // PaymentMethods.Label("credit_card")
        _ => PaymentMethods.Label(method),
    };
    // Recolhido pelo digitador: maquininha → o relatório fechado na máquina; PIX → recibo/extrato do
    // banco; dinheiro → contagem da gaveta/cofre.
    public static string Hint(string method) => method switch
    {
        "cash" => "Cédulas e moedas na gaveta",
        "pix" => "Extrato do banco",
        _ => "Relatório da maquininha",
    };

    // O que constava no sistema para uma forma, em centavos. Dinheiro = o esperado em caixa;
    // eletrônica = a soma das vendas pagas naquela forma (0 sem byMethod ou sem a forma).
    public static long? SystemCents(CashSession session, string method)
    {
        ArgumentNullException.ThrowIfNull(session);
        // Cash returns the expected drawer total rather than the sum of cash sales; the nullable
        // return allows ExpectedCents to be null.
        if (method == "cash") return session.Totals.ExpectedCents;
        return (session.ByMethod ?? []).Where(m => m.Method == method).Sum(m => m.AmountCents);
    }

    // Monta o fechamento a partir do que o digitador contou — uma chave por forma. O dinheiro é
    // obrigatório: ausente ou negativo → null. As demais formas vão no dicionário; ausente conta
    // como 0 e contagem negativa é limpa para 0.
    public static CashCloseInput? Build(IReadOnlyDictionary<string, long?> counted, string? note)
    {
        ArgumentNullException.ThrowIfNull(counted);
        // A missing key and a null value both fail here, so cash must be counted explicitly; zero
        // is accepted.
        if (counted.GetValueOrDefault("cash") is not long cash || cash < 0) return null;
        // Only the non-cash methods from Methods are kept; extra keys in counted are dropped, and
        // a method counted as null becomes 0.
        var d = Methods.Where(m => m != "cash")
            .ToDictionary(m => m, m => Math.Max(0L, counted.GetValueOrDefault(m) ?? 0));
        // The trailing null is the blind-close flag; SkipCount passes true with no counts instead.
        return new CashCloseInput(cash, string.IsNullOrWhiteSpace(note) ? null : note.Trim(), d, null);
    }

    // Máscara da contagem: vazio ou com algum dígito diferente de zero vale a máscara de dinheiro
    // (Money.MaskMoney). Só zeros → «0,00», salvo quando se apaga a partir de um «0,00»
    // (previous = o conteúdo ANTES da tecla): aí o campo esvazia.
    public static string MaskCount(string? input, string? previous = null)
    {
        var digits = new string((input ?? "").Where(char.IsAsciiDigit).ToArray());
        // Empty input and any non-zero digit go to the money mask; only all-zero input reaches the
        // special cases below.
        if (digits.Length == 0 || digits.Any(c => c != '0'))
            return Money.MaskMoney(input);
        // Example: previous "0,00" and input "0,0" (a backspace) gives "", while typing "00" from
        // empty gives "0,00".
        if (previous != "0,00" || (input ?? "").Length >= "0,00".Length) return "0,00";
        return "";
    }

    // «Não consigo contar»: fechamento cego — SEM contagem.
    public static CashCloseInput SkipCount(string? note) =>
        new(null, string.IsNullOrWhiteSpace(note) ? null : note.Trim(), null, true);

    // «falta X» / «sobra Y» / «confere» — espelha cashDifferenceText. long: o total contado escala.
    public static string DifferenceText(long difference) =>
        difference != 0 ? (difference < 0 ? "falta " + Money.Brl(-difference) : "sobra " + Money.Brl(difference)) : "confere";
    /// <summary>
    /// Returns a tone key, not display text; zero is "ok", negative means the counted amount is
    /// short.
    /// </summary>
    public static string Tone(long difference) => difference != 0 ? (difference < 0 ? "short" : "over") : "ok";

    // Divergências da conferência em português (cashAuditLabels do embarcador); null quando está ok.
    public static IReadOnlyList<string>? AuditLines(CashAudit? audit)
    {
        // Ok wins even if issues are listed; an empty issue list is also treated as no divergence.
        if (audit == null || audit.Ok || audit.Issues.Count == 0) return null;
        return [.. audit.Issues.Select(i =>
        {
            var line = AuditLabel(i.Code);
            // Only the two mismatch codes show a field; `is ... or ...` binds to Code, so both
            // patterns test Code.
            if (!string.IsNullOrEmpty(i.Field) && i.Code is "total_mismatch" or "count_mismatch")
                line += " (" + AuditField(i.Field) + ")";
            // salesCount is a count, not money, so its values print as plain numbers; the *Cents
            // names hold it anyway.
            if (i.ExpectedCents != null && i.ActualCents != null)
                line += i.Field == "salesCount"
                    ? $": apurado {i.ExpectedCents}, gravado {i.ActualCents}"
                    : ": apurado " + Money.Brl(i.ExpectedCents.Value) + ", gravado " + Money.Brl(i.ActualCents.Value);
            return line;
        })];
    }
    // Rótulo do campo que diverge; fora dos campos conhecidos, o rótulo da forma de pagamento.
    private static string AuditField(string? field) => field switch
    {
        "salesCount" => "nº de vendas",
        "cashSalesCents" => "vendas em dinheiro",
        "suppliesCents" => "suprimentos",
        "withdrawalsCents" => "sangrias",
        "refundsCents" => "estornos",
        "receiptsCents" => "recebimentos",
        "payoutsCents" => "pagamentos",
        "expectedCents" => "esperado",
        "differenceCents" => "diferença",
        _ => Label(field!),
    };

    // Rótulo legível de cada código de CashClose.Audit (paridade auditCodes). Códigos fora dele
    // saem como vieram.
    public static string AuditLabel(string code) => code switch
    {
        "total_mismatch" => "Total do fechamento diferente do apurado",
        "count_mismatch" => "Valor do sistema na conferência por forma diferente do apurado",
        "order_payments" => "Venda com pagamentos diferentes do total",
        "order_items" => "Venda com itens diferentes do total",
        "order_allocations" => "Venda de mesa/comanda com itens diferentes dos pagos na conta",
        "order_service" => "Taxa de serviço da venda diferente da calculada",
        "order_cover" => "Couvert da venda diferente do calculado",
        "order_outside_session" => "Venda fora do período do caixa",
        "deposit_outside_session" => "Adiantamento fora do período do caixa",
        "deposit_overused" => "Adiantamento usado além do valor recebido",
        "deposit_stranded" => "Conta encerrada com adiantamento sobrando",
        "audit_failed" => "A conferência não pôde ser feita",
        _ => code,
    };
}
