/*
 * Builds ESC/POS byte arrays for thermal printer slips: the sale receipt, the paper NFC-e, cash
 * opening and closing, the table pre-bill, production tickets, kitchen pizza slips, a raster image
 * and a test page. Each public builder creates its own EscPos writer from the model, paper width
 * and optional column count. It writes lines from top to bottom and finishes with Cut().ToArray(),
 * so the order of calls is the printed order. Header, Stamp, Amount and Brl are shared by several
 * builders. The pre-bill also uses PrebillMargin, PrebillWaiters, FirstOrderAt and Permanence,
 * which can be called on their own. Nothing is kept between calls.
 */
using System.Globalization;
using System.Text;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Printing;

/// <summary>
/// Os cupons que o BELBEZA imprime, já prontos para o fio em ESC/POS pelo <see cref="EscPos"/>:
/// venda, NFC-e em papel, abertura e fechamento de caixa, pré-conta, pedidos da cozinha e teste.
/// Quando falta dado, omitir é sempre melhor que inventar (o mesmo critério da NFC-e em papel).
/// </summary>
public static class Receipts
{
    /// <summary>
    /// The cent count is turned into a decimal before formatting, so 123456 cents becomes 1234.56.
    /// It then prints with grouped thousands and exactly two decimals, using the separators of
    /// Money.PtBr.
    /// </summary>
    private static string Amount(long cents) => ((decimal)cents / 100).ToString("#,0.00", Money.PtBr);
    /// <summary>
    /// Amount with "R$ " in front; for example, 500 cents formats 5.00 after the prefix.
    /// </summary>
    private static string Brl(long cents) => $"R$ {Amount(cents)}";

    /// <summary>
    /// A hora da venda no horário de São Paulo, que é como o cupom mostra a todo mundo.
    /// </summary>
    private static string Stamp(string iso) =>
        DateTimeOffset.TryParse(iso, CultureInfo.InvariantCulture, DateTimeStyles.None, out var at)
            ? TimeZoneInfo.ConvertTime(at, Payments.SaoPaulo).ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)
            : iso;

    /// <summary>
    /// O que vem antes de qualquer cupom: o nome do estabelecimento, em negrito e letra dobrada,
    /// ele tem que saltar; e CNPJ, inscrição e endereço, os que existirem.
    /// </summary>
    public static void Header(EscPos p, MeCompany? c)
    {
        ArgumentNullException.ThrowIfNull(p);

        // An empty trade name counts as absent, so the legal name (or "BELBEZA" when there is no
        // company) goes in big letters; the legal name is repeated below only when it differs.
        var fantasia = c?.TradeName is { Length: > 0 } ? c.TradeName : null;
        p.Center(fantasia ?? c?.Name ?? "BELBEZA", bold: true, big: true);
        // The legal name gets its own line only when a trade name exists and differs from it.
        // Otherwise the big line above already shows it.
        if (c is not null && fantasia is not null && fantasia != c.Name)
            p.Center(c.Name);

        // Cnpj is preferred, and Document is read only when Cnpj is null. Any value that does not
        // reduce to exactly 14 digits, such as an 11-digit CPF, is left off the header.
        var cnpj = Docs.OnlyDigits(c?.Cnpj ?? c?.Document) is { Length: 14 } d
            ? Docs.MaskDocument(d)
            : null;
        var ie = c?.StateRegistration is { Length: > 0 } ir ? ir : null;
        // Missing parts are dropped before joining with three spaces. With both present the line
        // reads CNPJ then IE, with one it stands alone, and with neither the string is empty, so
        // the check below skips the line.
        var documentos = string.Join(
            "   ",
            new[] { cnpj is null ? null : $"CNPJ {cnpj}", ie is null ? null : $"IE {ie}" }.Where(x => x is not null));
        if (documentos.Length > 0)
            p.Center(documentos);

        if (c is not null)
        {
            // Rua e número juntos com vírgula; complemento e bairro com hífen, como os dados
            // vêm do cadastro.
            var rua = string.Join(", ", new[] { c.Street, c.Number }.Where(x => !string.IsNullOrWhiteSpace(x)));
            // Blank pieces are filtered at both levels. For example, street "Rua A", an empty
            // number and district "Centro" give "Rua A - Centro", with no dangling comma or
            // hyphen.
            var logradouro = string.Join(" - ", new[] { rua, c.Complement, c.District }.Where(x => !string.IsNullOrWhiteSpace(x)));
            if (logradouro.Length > 0)
                p.Center(logradouro);

            var cidade = string.Join("/", new[] { c.City, c.State }.Where(x => !string.IsNullOrWhiteSpace(x)));
            // The postal code is printed only when it has exactly 8 digits; otherwise the locality
            // line carries city/state alone.
            var cep = Docs.OnlyDigits(c.PostalCode) is { Length: 8 } dd ? $"CEP {Docs.MaskCep(dd)}" : null;
            var localidade = string.Join(" - ", new[] { cidade, cep }.Where(x => !string.IsNullOrWhiteSpace(x)));
            if (localidade.Length > 0)
                p.Center(localidade);

            // A non-null Phone wins over Whatsapp, and the line is printed only when masking
            // returns non-empty text.
            var telefone = Docs.MaskPhone(c.Phone ?? c.Whatsapp);
            if (telefone is { Length: > 0 })
                p.Center($"Tel. {telefone}");
        }

        // The '=' divider closes the header, so every caller starts its own title right below it.
        p.Divider('=');
    }

    /// <summary>
    /// O cliente como sai no cupom: o documento, que só entra se vier com tamanho de CPF ou de
    /// CNPJ, e o endereço em linhas corridas. Vazio quando não há nada a dizer, que é quase toda venda.
    /// </summary>
    public static IReadOnlyList<string> CustomerLines(SaleReceiptCustomer? customer, int columns)
    {
        // A null customer yields an empty list, so the caller's loop prints nothing.
        if (customer is null) return [];
        var lines = new List<string>();
        var digits = Docs.OnlyDigits(customer.Document);
        // Only digit counts of 11 and 14 get a label; any other length, including zero, produces
        // no document line.
        var label = digits.Length switch { 11 => "CPF", 14 => "CNPJ", _ => null };
        if (label is not null) lines.AddRange(EscPos.Wrap($"{label}: {Docs.MaskDocument(digits)}", columns));
        // Null AddressLines count as none and blank entries are skipped. Each remaining line is
        // wrapped to the given column count.
        foreach (var line in customer.AddressLines ?? Array.Empty<string>())
            if (!string.IsNullOrWhiteSpace(line)) lines.AddRange(EscPos.Wrap(line, columns));
        return lines;
    }

    /// <summary>
    /// O cupom não fiscal da venda: itens com seus descontos, totais, pagamentos e o cliente.
    /// Venda a prazo ganha a linha de assinatura do cliente.
    /// </summary>
    public static byte[] Sale(Sale s, MeCompany? company, PrinterModel model, int paperMm, int? pendingNumber = null, int? printColumns = null)
    {
        ArgumentNullException.ThrowIfNull(s);
        // The last argument is the margin. Every builder passes 0 except Prebill, which uses
        // PrebillMargin.
        var p = new EscPos(model, paperMm, printColumns, 0);
        // The column count is read back from the writer, which resolves it from paperMm and
        // printColumns. Every wrap and indent below depends on it.
        var columns = p.Columns;
        Header(p, company);
        p.Center("CUPOM NÃO FISCAL", true);

        // A positive Number prints the formatted sale number. Zero or less uses the local pending
        // number when one is passed, and otherwise a generic pending title.
        var title = s.Number > 0
            ? $"Venda {Money.SaleNumber(s.Number)}"
            : pendingNumber is null ? "Venda pendente de envio" : $"Venda local {pendingNumber}";
        p.Row(title, Stamp(s.CreatedAt), true);
        if (s.TableNumber is { } table)
            p.Line($"Mesa {table}");
        if (s.TabNumber is { } tabNumber)
            p.Line($"Comanda {tabNumber}");
        if (s.Canceled)
            p.Center("*** VENDA CANCELADA ***", true);

        p.Divider('-');
        p.Row("ITEM DESCRIÇÃO", "VALOR");
        p.Divider('-');

        // Continuation lines and detail rows are indented 2 spaces below 40 columns and 4 spaces
        // from 40 up.
        var indent = new string(' ', columns < 40 ? 2 : 4);
        var n = 0;
        foreach (var item in s.Items)
        {
            // n numbers the items from 1 and is zero-padded to three digits, so the third item
            // starts with 003.
            n++;
            var first = true;
            // Only the first wrapped line starts at the margin; the following lines carry the
            // indent.
            foreach (var line in EscPos.Wrap($"{n:000} {item.Description}", columns))
            {
                p.Line(first ? line : indent + line);
                first = false;
            }

            // The quantity is scaled to thousandths and rounded before FormatQuantity. For
            // example, 1.5 becomes 1500 and 0.3333 becomes 333.
            var quantity = Money.FormatQuantity((long)Math.Round(item.Quantity * 1000d));
            // The right column shows the gross line value, TotalCents plus DiscountCents. A total
            // of 900 with a 100 discount prints 1000 cents, and the discount rows below bring it
            // back to the net.
            p.Row($"{indent}{quantity} x {Amount(item.UnitPriceCents)}", Amount(item.TotalCents + item.DiscountCents));
            if (item.Composed?.ComboName is { Length: > 0 } combo)
                foreach (var line in EscPos.Wrap($"combo {combo}", columns - indent.Length))
                    p.Line(indent + line);

            // The discount is split three ways. Promo is clamped into 0..DiscountCents, combo into
            // whatever promo left, and the remainder prints as "desconto", so for a non-negative
            // discount the rows add up to DiscountCents. Example: discount 500, promo 300, combo
            // 400 gives promo 300, combo 200 and other 0.
            var promo = Math.Clamp(item.PromoDiscountCents, 0L, item.DiscountCents);
            var comboOff = Math.Clamp(item.ComboDiscountCents, 0L, item.DiscountCents - promo);
            if (promo > 0)
                p.Row(indent + "promoção", "-" + Amount(promo));
            if (comboOff > 0)
                p.Row($"{indent}combo {item.ComboName}".TrimEnd(), "-" + Amount(comboOff));
            var other = item.DiscountCents - promo - comboOff;
            if (other > 0)
                p.Row(indent + "desconto", "-" + Amount(other));
        }

        p.Divider('-');
        // This counts item rows, not units: three units of one product count as 1.
        p.Row("Qtd. total de itens", s.Items.Count.ToString(CultureInfo.InvariantCulture));
        // The subtotal block appears only when the sale has a positive discount. The sale-level
        // promo is clamped the same way as on items, and the rest prints as "Descontos".
        if (s.DiscountCents > 0)
        {
            var promo = Math.Clamp(s.PromoDiscountCents, 0L, s.DiscountCents);
            p.Row("Subtotal", Brl(s.SubtotalCents));
            if (promo > 0)
                p.Row("Promoção", "-" + Brl(promo));
            if (s.DiscountCents - promo > 0)
                p.Row("Descontos", "-" + Brl(s.DiscountCents - promo));
        }

        // Null service and cover count as zero. "Total dos itens" shows TotalCents, and TOTAL adds
        // both on top: 10000 + 1000 + 500 prints 11500 cents.
        var service = s.ServiceCents ?? 0;
        var cover = s.CoverCents ?? 0;
        if (service > 0 || cover > 0)
        {
            p.Row("Total dos itens", Brl(s.TotalCents));
            if (service > 0)
                p.Row("Taxa de serviço", Brl(service));
            if (cover > 0)
                p.Row("Couvert", Brl(cover));
        }
        p.BigRow("TOTAL", Brl(s.TotalCents + service + cover));

        p.Divider('-');
        p.Row("FORMA DE PAGAMENTO", "VALOR PAGO");
        var payments = s.Payments ?? Array.Empty<SalePayment>();
        foreach (var pay in payments)
        {
            // For cash, the amount received is shown when it was recorded; otherwise AmountCents
            // is used, as for every other method.
            var paid = pay.Method == "cash" ? pay.ReceivedCents ?? pay.AmountCents : pay.AmountCents;
            p.Row(pay.Label, Brl(paid));
            if (pay.DueDate is { } due)
                p.Line($"   vencimento {Docs.IsoToBr(due)}");
        }
        // Change is summed across all payments, and the TROCO row appears only when the sum is
        // positive.
        var change = payments.Sum(x => x.ChangeCents);
        if (change > 0)
            p.Row("TROCO", Brl(change), true);

        p.Divider('-');
        // Without a customer name the line reads "Consumidor final", wrapped like any long text.
        foreach (var line in EscPos.Wrap($"Cliente: {s.CustomerName ?? "Consumidor final"}", columns))
            p.Line(line);
        foreach (var line in CustomerLines(s.ReceiptCustomer, columns))
            p.Line(line);
        if (s.SellerName is { } seller)
            p.Line($"Vendedor: {seller}");

        // A single payment with Method "credit" is enough to add the debt acknowledgement. Three
        // blank lines are left above the signature rule.
        if (payments.Any(x => x.Method == "credit"))
        {
            p.Line("");
            p.Center("Reconheço a dívida acima e pagarei até o vencimento.");
            p.Line("").Line("").Line("");
            p.Divider('_');
            p.Center("Assinatura do cliente");
        }

        p.Divider('-');
        p.Center("Documento sem valor fiscal", true);
        p.Center("Obrigado pela preferência!");
        p.Center("Emitido pelo BELBEZA");
        // Cut ends the slip, and ToArray returns everything written to the writer.
        return p.Cut().ToArray();
    }

    /// <summary>
    /// O DANFE da NFC-e em papel, com os textos já formatados que vêm prontos no <see cref="Danfe"/>.
    /// </summary>
    public static byte[] Nfce(Danfe d, PrinterModel model, int paperMm, int? printColumns = null)
    {
        ArgumentNullException.ThrowIfNull(d);
        // There is no shared Header here. The emitter block prints the Danfe strings exactly as
        // they come, without masking.
        var p = new EscPos(model, paperMm, printColumns, 0);
        var columns = p.Columns;
        p.Center(d.Emitter.Name, true);
        p.Center($"CNPJ: {d.Emitter.Document}");
        p.Center(d.Emitter.Address);
        p.Center("Documento Auxiliar da Nota Fiscal de Consumidor Eletrônica", true);
        // The contingency banner is printed here and again after the authorization block.
        if (d.Contingency)
            Contingency(p);

        p.Divider('-');
        p.Row("Código Descrição", "");
        p.Row("Qtde UN x Vl Unit", "Vl Total");
        p.Divider('-');

        var indent = new string(' ', columns < 40 ? 2 : 4);
        foreach (var item in d.Items)
        {
            var first = true;
            foreach (var line in EscPos.Wrap($"{item.Code} {item.Description}", columns))
            {
                p.Line(first ? line : indent + line);
                first = false;
            }
            // Quantity, unit, unit price and total arrive already formatted from Danfe and are
            // printed unchanged.
            p.Row($"{indent}{item.Quantity} {item.Unit} x {item.UnitPrice}", item.Total);
        }

        p.Divider('-');
        p.Row("Qtde. total de itens", d.Totals.ItemsCount.ToString(CultureInfo.InvariantCulture));
        p.Row("Valor total R$", d.Totals.Products);
        // Each optional total gets a row only when Danfe supplies it. The amount to pay is the
        // only bold total.
        if (d.Totals.Surcharge is { } surcharge)
            p.Row("Acréscimos R$", surcharge);
        if (d.Totals.Discount is { } discount)
            p.Row("Desconto R$", discount);
        if (d.Totals.ToPay is { } toPay)
            p.Row("Valor a Pagar R$", toPay, true);
        p.Row("FORMA PAGAMENTO", "VALOR PAGO R$");
        foreach (var pay in d.Payments)
            p.Row(pay.Method, pay.Amount);
        if (d.Change is { } change)
            p.Row("Troco R$", change);

        p.Divider('-');
        p.Center("Consulte pela Chave de Acesso em", true);
        // The consultation URL goes through CenterUnbroken rather than Center, and the access key
        // follows on its own line.
        p.CenterUnbroken(d.ConsultUrl);
        p.Center(d.AccessKey);
        p.Divider('-');
        p.Center(d.Consumer, true);
        p.Center($"NFC-e nº {d.Number} Série {d.Series} {d.IssuedAt}", true);
        // The authorization date is printed only inside the protocol block, so without a protocol
        // neither line appears.
        if (d.Protocol is { } protocol)
        {
            p.Center($"Protocolo de autorização: {protocol}");
            if (d.AuthorizedAt is { } authorizedAt)
                p.Center($"Data de autorização: {authorizedAt}");
        }
        if (d.Contingency)
            Contingency(p);

        p.Line("");
        // The QR code is framed by blank lines above and below.
        p.QrCode(d.QrCode, 5);
        p.Line("");
        foreach (var message in d.FiscalMessages)
            p.Center(message, true);
        // Fiscal messages print centered and bold, while the contributor message is wrapped and
        // left-aligned.
        if (d.ContributorMessage is { } contributor)
            foreach (var line in EscPos.Wrap(contributor, columns))
                p.Line(line);
        if (d.TotalTaxes is { } taxes)
            p.Center($"Tributos Totais Incidentes (Lei Federal 12.741/2012): R$ {taxes}");

        p.Divider('-');
        p.Center("Emitido pelo BELBEZA");
        return p.Cut().ToArray();
    }

    /// <summary>
    /// The banner is framed by '-' dividers on both sides, so it reads the same at both places Nfce
    /// prints it.
    /// </summary>
    private static void Contingency(EscPos p)
    {
        p.Divider('-');
        p.Center("EMITIDA EM CONTINGÊNCIA", true);
        p.Center("Pendente de autorização", true);
        p.Divider('-');
    }

    /// <summary>
    /// O comprovante da abertura do caixa, com o fundo de troco e a assinatura do operador.
    /// </summary>
    public static byte[] CashOpen(CashSession s, MeCompany? company, PrinterModel model, int paperMm, int? printColumns = null)
    {
        ArgumentNullException.ThrowIfNull(s);
        var p = new EscPos(model, paperMm, printColumns, 0);
        Header(p, company);
        p.Center("ABERTURA DE CAIXA", true);
        // The session number formatted by Money.CashNumber goes on the left and the operator who
        // opened the session on the right.
        p.Row(Money.CashNumber(s.Number), s.OpenedByName);
        p.Row("Aberto", Stamp(s.OpenedAt));
        p.Divider('-');
        p.Row("Fundo de troco", Brl(s.OpeningCents), true);
        // The note is printed only when non-empty, wrapped with its "Obs.:" prefix.
        if (s.OpeningNote is { Length: > 0 } note)
            foreach (var line in EscPos.Wrap($"Obs.: {note}", p.Columns))
                p.Line(line);
        // Two blank lines leave room to sign above the rule.
        p.Line("").Line("");
        p.Divider('_');
        p.Center("Assinatura do operador");
        return p.Cut().ToArray();
    }

    /// <summary>
    /// O recibo de fechamento do caixa: o movimento do dinheiro, o esperado contra o contado e,
    /// quando houve conferência por forma, cada forma com o que o sistema esperava.
    /// </summary>
    public static byte[] CashClose(CashSession s, MeCompany? company, PrinterModel model, int paperMm, int? printColumns = null)
    {
        ArgumentNullException.ThrowIfNull(s);
        var p = new EscPos(model, paperMm, printColumns, 0);
        Header(p, company);
        p.Center("FECHAMENTO DE CAIXA", true);
        p.Row(Money.CashNumber(s.Number), s.OpenedByName);
        p.Row("Aberto", Stamp(s.OpenedAt));
        if (s.ClosedAt is { } closedAt)
            p.Row("Fechado", Stamp(closedAt));
        p.Divider('-');

        var totals = s.Totals;
        var byMethod = s.ByMethod ?? Array.Empty<CashMethodTotal>();
        // The cash sale count comes from the ByMethod entry "cash", and is 0 when that entry is
        // missing or ByMethod is null.
        var cashPayments = byMethod.FirstOrDefault(m => m.Method == "cash")?.Payments ?? 0;
        p.Row("Fundo de troco", Brl(s.OpeningCents));
        // Supplies and withdrawals are printed even when zero, while receipts, refunds and payouts
        // appear only when positive.
        p.Row($"Vendas em dinheiro ({cashPayments})", Brl(totals.CashSalesCents ?? 0));
        p.Row("Suprimentos", "+ " + Brl(totals.SuppliesCents));
        if (totals.ReceiptsCents > 0)
            p.Row("Recebimentos", "+ " + Brl(totals.ReceiptsCents));
        p.Row("Sangrias", "- " + Brl(totals.WithdrawalsCents));
        if (totals.RefundsCents > 0)
            p.Row("Estornos", "- " + Brl(totals.RefundsCents));
        if (totals.PayoutsCents > 0)
            p.Row("Pagamentos", "- " + Brl(totals.PayoutsCents));

        p.Divider('-');
        // A null expected or counted value prints as zero.
        p.Row("Esperado na gaveta", Brl(s.ExpectedCents ?? 0), true);
        p.Row("Contado", Brl(s.CountedCents ?? 0), true);
        var difference = s.DifferenceCents ?? 0;
        // The sign picks the label and the amount is shown without sign. Minus 250 prints "Falta"
        // with 250 cents, plus 100 prints "Sobra", and zero prints "Diferença".
        p.Row(difference == 0 ? "Diferença" : difference > 0 ? "Sobra" : "Falta", Brl(Math.Abs(difference)), true);

        var others = byMethod.Where(m => m.Method != "cash").ToList();
        // Per-method counts take precedence. The list of non-cash methods to check on the
        // statement prints only when Counts is null or empty.
        if (s.Counts is { Count: > 0 } counts)
        {
            p.Divider('-');
            p.Line("Conferência por forma");
            foreach (var count in counts)
            {
                // The type is qualified as Sales.CashClose because, inside this class, the bare
                // name CashClose refers to the method.
                p.Row(Sales.CashClose.Label(count.Method), Brl(count.CountedCents));
                p.Row($"  sistema {Brl(count.SystemCents)}", Sales.CashClose.DifferenceText(count.DifferenceCents));
            }
            // Both totals are sums over the counted methods only.
            p.Row("Total no caixa", Brl(counts.Sum(c => c.CountedCents)), true);
            p.Row("Total do sistema", Brl(counts.Sum(c => c.SystemCents)), true);
        }
        else if (others.Count > 0)
        {
            p.Divider('-');
            p.Line("Conferir no extrato:");
            foreach (var method in others)
                p.Row($"{method.Label} ({method.Payments})", Brl(method.AmountCents));
        }

        p.Line("").Line("");
        p.Divider('_');
        p.Center("Assinatura do operador");
        return p.Cut().ToArray();
    }

    /// <summary>
    /// A margem da pré-conta: só nas bobinas largas, que têm coluna sobrando.
    /// </summary>
    public static int PrebillMargin(int printerColumns) => printerColumns < 40 ? 0 : 2;

    /// <summary>
    /// Quem atendeu a mesa, na ordem do primeiro pedido de cada um e sem repetir; sem lançamentos
    /// em aberto, o garçom da própria mesa.
    /// </summary>
    public static IReadOnlyList<string> PrebillWaiters(TableAccount a)
    {
        ArgumentNullException.ThrowIfNull(a);
        var names = new List<string>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Only launches with quantity left after cancellations and moves count, using a small
        // tolerance. Unparseable times sort last, and OrderBy keeps the input order on ties.
        var launches = (a.Launches ?? Array.Empty<TableLaunch>())
            .Where(l => l.Quantity - l.CanceledQty - l.MovedQty > 1e-9)
            .OrderBy(l => Instant(l.CreatedAt) ?? DateTimeOffset.MaxValue);
        // Names are trimmed and deduplicated without regard to case, keeping the first spelling:
        // "Ana" followed by "ANA" yields only "Ana".
        foreach (var launch in launches)
            if (launch.WaiterName?.Trim() is { Length: > 0 } name && seen.Add(name))
                names.Add(name);
        // The table's own waiter is used only when no counted launch supplied a name.
        if (names.Count == 0 && a.WaiterName?.Trim() is { Length: > 0 } waiter)
            names.Add(waiter);
        return names;
    }

    /// <summary>
    /// A hora do primeiro lançamento da mesa, ou a da abertura quando não há nenhum.
    /// </summary>
    public static DateTimeOffset? FirstOrderAt(TableAccount a)
    {
        ArgumentNullException.ThrowIfNull(a);
        // Every launch is considered here, including fully canceled or moved ones, unlike in
        // PrebillWaiters. Unparseable times are skipped, and Min over no values gives null, which
        // falls back to the opening time. That can also be null.
        return (a.Launches ?? Array.Empty<TableLaunch>())
            .Select(l => Instant(l.CreatedAt))
            .Where(t => t.HasValue)
            .Min() ?? Instant(a.OpenedAt);
    }

    /// <summary>
    /// O tempo de permanência em horas e minutos, sem segundos e nunca negativo.
    /// </summary>
    public static string Permanence(TimeSpan span)
    {
        // Minutes are floored and clamped at zero, so 125.7 minutes becomes 125 and a negative
        // span becomes 0.
        var total = Math.Max(0L, (long)Math.Floor(span.TotalMinutes));
        var hours = total / 60;
        var minutes = total % 60;
        if (hours == 0)
            return $"{minutes} min";
        // 125 minutes prints "2 h 05 min", 120 prints "2 h", and 45 prints "45 min".
        return minutes == 0 ? $"{hours} h" : $"{hours} h {minutes:00} min";
    }

    /// <summary>
    /// Unlike Stamp, which returns the raw text, a failed parse here gives null, so callers can
    /// skip the value.
    /// </summary>
    private static DateTimeOffset? Instant(string iso) =>
        DateTimeOffset.TryParse(iso, CultureInfo.InvariantCulture, DateTimeStyles.None, out var at)
            ? at
            : null;

    /// <summary>
    /// A pré-conta da mesa ou comanda: os itens em aberto em colunas quando cabem, os totais,
    /// a divisão por pessoa e o tempo de permanência.
    /// </summary>
    public static byte[] Prebill(TableAccount a, MeCompany? company, PrinterModel model, int paperMm, string now, int? printColumns = null, bool tab = false)
    {
        ArgumentNullException.ThrowIfNull(a);
        ArgumentNullException.ThrowIfNull(model);
        // The margin is chosen from printColumns when given, or else from the model's column count
        // for this paper. That is why model is null-checked above before this call.
        var p = new EscPos(model, paperMm, printColumns, PrebillMargin(printColumns ?? model.Columns(paperMm)));
        var columns = p.Columns;
        Header(p, company);
        p.Center("PRÉ-CONTA", true, true);
        p.Divider('=');
        // The label comes from TableWords for a table or a tab, and the time shown is now, not the
        // opening time.
        p.Row($"{TableWords.Of(tab).One} {a.TableNumber}", Stamp(now), true);

        var waiters = PrebillWaiters(a);
        if (waiters.Count > 0)
        {
            const string label = "Atend: ";
            var first = true;
            // Names are joined with ". " and wrapped to the width left after the label.
            // Continuation lines are padded with as many spaces as the label has characters.
            foreach (var line in EscPos.Wrap(string.Join(". ", waiters), columns - label.Length))
            {
                p.Line((first ? label : new string(' ', label.Length)) + line);
                first = false;
            }
        }

        // Only groups with open quantity become rows, with the quantity scaled to thousandths as
        // on the sale receipt.
        var rows = a.Groups
            .Where(g => g.OpenQty > 1e-9)
            .Select(g => (
                Description: g.Description,
                Quantity: Money.FormatQuantity((long)Math.Round(g.OpenQty * 1000d)),
                Price: Amount(g.UnitPriceCents),
                Value: Amount(g.OpenCents)))
            .ToList();
        var wide = columns >= 40;
        // Each numeric column is 1 plus the longer of its header and its widest value. On 40
        // columns or more it is at least 6, 9 and 9. The extra 1 keeps a space before
        // right-aligned values.
        var quantityWidth = Math.Max(wide ? 6 : 0, 1 + Math.Max("QTDE".Length, rows.Select(r => r.Quantity.Length).DefaultIfEmpty(0).Max()));
        var priceWidth = Math.Max(wide ? 9 : 0, 1 + Math.Max("PRECO".Length, rows.Select(r => r.Price.Length).DefaultIfEmpty(0).Max()));
        var valueWidth = Math.Max(wide ? 9 : 0, 1 + Math.Max("VALOR".Length, rows.Select(r => r.Value.Length).DefaultIfEmpty(0).Max()));
        // The name column takes what is left. For example, 48 columns with short values gives 6, 9
        // and 9, leaving 24 for the name.
        var nameWidth = columns - quantityWidth - priceWidth - valueWidth;

        p.Divider('=');
        // The table layout is used only when at least 8 columns remain for the name. Otherwise
        // each item prints its description across the full width, followed by a quantity x price
        // row.
        if (nameWidth >= 8)
        {
            p.Line("PRODUTO".PadRight(nameWidth) + "QTDE".PadLeft(quantityWidth) + "PRECO".PadLeft(priceWidth) + "VALOR".PadLeft(valueWidth));
            p.Divider('=');
            foreach (var row in rows)
            {
                // Descriptions wrap one column short so a space separates them from the quantity.
                // DefaultIfEmpty guarantees a first line for an empty description, and overflow
                // lines print alone beneath.
                var lines = EscPos.Wrap(row.Description, nameWidth - 1).DefaultIfEmpty("").ToList();
                p.Line(lines[0].PadRight(nameWidth) + row.Quantity.PadLeft(quantityWidth) + row.Price.PadLeft(priceWidth) + row.Value.PadLeft(valueWidth));
                foreach (var line in lines.Skip(1))
                    p.Line(line);
            }
        }
        else
        {
            p.Row("PRODUTO", "VALOR");
            p.Divider('=');
            foreach (var row in rows)
            {
                foreach (var line in EscPos.Wrap(row.Description, columns))
                    p.Line(line);
                p.Row($"  {row.Quantity} x {row.Price}", row.Value);
            }
        }

        p.Divider('=');
        var due = a.Due;
        // The subtotal is shown before the discount: ItemsCents plus DiscountCents.
        p.Row("Subtotal", Amount(due.ItemsCents + due.DiscountCents));
        if (due.DiscountCents > 0)
            p.Row("Desconto", "-" + Amount(due.DiscountCents));
        if (due.ServiceCents > 0)
            p.Row("Serviço (" + ((decimal)a.ServiceBp / 100).ToString("0.##", Money.PtBr) + "%)", Amount(due.ServiceCents));
        if (due.CoverCents > 0)
            p.Row("Couvert", Amount(due.CoverCents));
        if (due.DepositsCents > 0)
            p.Row("Já adiantado", "-" + Amount(due.DepositsCents));

        var total = Brl(due.DueCents);
        // The dash run above the total is right-aligned. It is twice the total's length when
        // "Total", a space and the total fit in half the width, otherwise the total's length, and
        // never more than the column count. Example: 48 columns and an 8-character total give 32
        // spaces and 16 dashes.
        var rule = Math.Min(columns, "Total".Length + 1 + total.Length <= columns / 2 ? total.Length * 2 : total.Length);
        p.Line(new string(' ', columns - rule) + new string('-', rule));
        p.BigRow("Total", total);

        // People is raised to at least 1, and the per-person figure is the first share returned by
        // Tables.SplitEqually.
        var people = Math.Max(1, a.People);
        p.Row("Nº de pessoas", people.ToString(CultureInfo.InvariantCulture));
        p.Row("Total por pessoa", Brl(Tables.SplitEqually(due.DueCents, people)[0]));

        // The first order block appears only when a time is known. The stay length additionally
        // requires now to parse.
        if (FirstOrderAt(a) is { } firstOrder)
        {
            p.Row("Primeiro pedido", TimeZoneInfo.ConvertTime(firstOrder, Payments.SaoPaulo).ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture));
            if (Instant(now) is { } at)
                p.Row("Tempo de permanência", Permanence(at - firstOrder));
        }

        p.Divider('=');
        p.Center("Documento sem valor fiscal", true);
        p.Center("Confira e chame o garçom para pagar.");
        return p.Cut().ToArray();
    }

    /// <summary>
    /// O pedido que sai na praça de produção: itens em letra dobrada, a composição das pizzas e
    /// as observações.
    /// </summary>
    public static byte[] Ticket(TableTicket t, PrinterModel model, int paperMm, int? printColumns = null, bool tab = false)
    {
        ArgumentNullException.ThrowIfNull(t);
        var p = new EscPos(model, paperMm, printColumns, 0);
        var columns = p.Columns;
        // No company header is printed; the ticket opens with the station name in upper case.
        p.Center(t.StationName.ToUpperInvariant(), true);
        p.Center($"{(tab ? "COMANDA" : "MESA")} {t.TableNumber}", true, true);
        // A ticket of kind "cancel" adds a large banner under the table line.
        if (t.Kind == "cancel")
            p.Center("*** CANCELADO ***", true, true);
        p.Row($"Pedido {t.Number}", Stamp(t.CreatedAt));
        p.Line($"Garçom: {t.WaiterName}");
        p.Divider('=');

        foreach (var item in t.Lines)
        {
            // Item lines are bold and enlarged and wrap at half the column count. Size and Bold
            // are switched off right after, so composition and notes print normal.
            p.Bold(true).Size(true);
            foreach (var line in EscPos.Wrap($"{Money.FormatQuantity((long)Math.Round(item.Quantity * 1000d))}x {item.Description}", columns / 2))
                p.Line(line);
            p.Size(false).Bold(false);

            if (item.Pizza is { } pizza)
            {
                if (pizza.ComboName is { Length: > 0 } combo)
                    p.Line($"  ({combo})");
                // Pizza parts come from PizzaCart.Composition on the sale form of the pizza, each
                // bold and indented two spaces.
                foreach (var part in PizzaCart.Composition(pizza.ToSalePizza(), true))
                {
                    p.Bold(true);
                    foreach (var line in EscPos.Wrap("  " + part, columns))
                        p.Line(line);
                    p.Bold(false);
                }
            }

            // The note is prefixed with "  > " and wrapped to full width.
            if (item.Note is { Length: > 0 } note)
                foreach (var line in EscPos.Wrap($"  > {note}", columns))
                    p.Line(line);
            // A blank line separates consecutive items.
            p.Line("");
        }

        p.Divider('=');
        return p.Cut().ToArray();
    }

    /// <summary>
    /// A via da cozinha das pizzas (ou de outra linha montada) de uma venda.
    /// </summary>
    public static byte[] PizzaKitchen(IReadOnlyList<KitchenPizza> pizzas, string saleLabel, string when, string? customer, PrinterModel model, int paperMm, int? printColumns = null, ComposedLine? line = null)
    {
        ArgumentNullException.ThrowIfNull(pizzas);
        // Without a composed line the pizza title and item word are used for the header and the
        // footer.
        var kind = line ?? ComposedLine.Pizza;
        var p = new EscPos(model, paperMm, printColumns, 0);
        var columns = p.Columns;
        p.Center($"{kind.Title.ToUpperInvariant()} - COZINHA", true);
        // The sale label and time are printed as passed; they are not run through Stamp.
        p.Row(saleLabel, when, true);
        if (customer is { Length: > 0 })
            p.Line($"Cliente: {customer}");
        p.Divider('=');

        foreach (var pizza in pizzas)
        {
            p.Bold(true).Size(true);
            // The quantity is printed as it comes, unlike Ticket, which scales it to thousandths
            // first.
            foreach (var text in EscPos.Wrap($"{pizza.Quantity}x {pizza.Title}", columns / 2))
                p.Line(text);
            p.Size(false).Bold(false);

            if (pizza.Combo is { Length: > 0 } combo)
                p.Line($"  ({combo})");
            foreach (var part in pizza.Lines)
            {
                p.Bold(true);
                foreach (var text in EscPos.Wrap("  " + part, columns))
                    p.Line(text);
                p.Bold(false);
            }

            if (pizza.Note is { Length: > 0 } note)
                foreach (var text in EscPos.Wrap($"  > {note}", columns))
                    p.Line(text);
            p.Divider('-');
        }

        // The footer sums the quantities, so slips of 2 and 1 print 3 followed by the item word
        // and "(s)".
        p.Center($"{pizzas.Sum(z => z.Quantity)} {kind.Item}(s)", true);
        return p.Cut().ToArray();
    }

    /// <summary>
    /// A imagem da comanda escrita à mão, impressa em raster.
    /// </summary>
    public static byte[] Comandeira(MonoBitmap image, PrinterModel model, int paperMm, int? printColumns = null)
    {
        ArgumentNullException.ThrowIfNull(image);
        // There is no header or text: the image is rastered and the paper cut.
        return new EscPos(model, paperMm, printColumns, 0).Raster(image, 128).Cut().ToArray();
    }

    /// <summary>
    /// A página de teste: modelo, bobina, acentos e uma régua para conferir as colunas.
    /// </summary>
    public static byte[] Test(MeCompany? company, PrinterModel model, int paperMm, int? printColumns = null)
    {
        ArgumentNullException.ThrowIfNull(model);
        var p = new EscPos(model, paperMm, printColumns, 0);
        var columns = p.Columns;
        Header(p, company);
        p.Center("TESTE DE IMPRESSÃO", true);
        p.Row("Modelo", model.DisplayName);
        p.Row("Bobina", $"{paperMm} mm - {columns} colunas");
        p.Row("Comandos", "ESC/POS");
        // FeedThenCut is checked before HasCutter, so it decides the label even on a model that
        // also has a cutter.
        p.Row("Fim do cupom", model.FeedThenCut ? "guilhotina ou serrilha" : model.HasCutter ? "guilhotina" : "serrilha");
        // The star line is exactly the column count long, so a wrap shows the count is too high.
        p.Line(new string('*', columns));
        p.Line("Acentos: ação, pão, café, você, à");

        var ruler = new StringBuilder();
        // Each column prints the last digit of its position, so column 10 shows 0. A 12-column
        // ruler reads 123456789012.
        for (var i = 1; i <= columns; i++)
            ruler.Append((char)('0' + i % 10));
        p.Line(ruler.ToString());

        foreach (var line in EscPos.Wrap("Se a linha de * ou a régua quebrou em duas, escolha menos colunas em Impressoras no BELBEZA.", columns))
            p.Line(line);
        p.Center("BELBEZA", true, true);
        return p.Cut().ToArray();
    }
}
