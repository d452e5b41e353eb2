/*
 * Checks the ESC/POS layouts Receipts builds for a sale and a cash close by decoding them with
 * EscPosPreview into text lines, along with the split of a combo discount, the bar widths of a
 * comandeira ticket and the printer model lookup. Expected two-column rows are rebuilt with Row,
 * which pads left and right text to Cols, the column count the Elgin i9 model reports for 80 mm
 * paper. One sale receipt is also sent through TcpNetPrinterTransport to a FakePrinter, and the
 * lines it receives must match the decoded bytes.
 */
using Belbeza.Core.Api;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Printing;
using Belbeza.Core.Sales;

namespace BelbezaCore.Tests;

public class PrintingReceiptsTests
{
    static readonly PrinterModel Model = PrinterModels.ElginI9;
    static readonly int Cols = Model.Columns(80);

    static readonly MeCompany Company = new("c1", "Pizzaria Boa Ltda", "Pizzaria Boa", "pro", "owner", "",
        "12345678000195", "123456", "11987654321", "", "01310100", "Av. Paulista", "1000", "", "Bela Vista",
        "São Paulo", "SP", false, "");

    /// <summary>
    /// If left and right are together longer than Cols, the space count is negative and new string
    /// throws.
    /// </summary>
    static string Row(string left, string right) => left + new string(' ', Cols - left.Length - right.Length) + right;

    static List<string> Text(byte[] bytes) => EscPosPreview.Decode(bytes).Select(l => l.Text).ToList();

    [Fact]
    public async Task Sale_receipt_lays_out_cart_items_totals_and_change()
    {
        var cart = new List<CartLine>
        {
            new(1, "p1", "Coca-Cola 2L", "789", 2000, 1200, 400),
            new(2, "p2", "Pão de queijo", "2", 1500, 1000, 0, PromoDiscountCents: 300, PromotionId: "promo"),
        };
        var totals = CartTotals.Of(cart);
        // Subtotal 39,00 minus 4,00 discount and 3,00 promotion leaves 32,00; cash of 50,00 gives
        // 18,00 change. The UTC time 15:04 is expected to print as 12:04.
        var sale = new Sale("s1", 42, "done", "2026-03-10T15:04:00Z", null, null,
            totals.SubtotalCents, totals.DiscountCents, totals.TotalCents, cart.Count, PizzaCart.ReceiptItems(cart),
            [new SalePayment("cash", totals.TotalCents, 5000, 5000 - totals.TotalCents, null)],
            "Ana", null, null, null, 0, PromoDiscountCents: totals.PromoCents);

        var bytes = Receipts.Sale(sale, Company, Model, 80);
        var preview = EscPosPreview.Decode(bytes);
        var lines = preview.Select(l => l.Text).ToList();
        // A receipt printer on the network gets the same bytes through the Core's TCP transport.
        using var printer = new FakePrinter();
        await TcpNetPrinterTransport.Instance.SendAsync(printer.Endpoint, bytes, CancellationToken.None);
        Assert.Equal(string.Join("\n", lines), await printer.ReadAsync(CancellationToken.None));

        // The trade name comes first, then the legal name, then the CNPJ digits "12345678000195"
        // formatted as 12.345.678/0001-95 along with the IE.
        Assert.Equal(new PreviewLine("Pizzaria Boa", true, true, 1), preview[0]);
        Assert.Equal("Pizzaria Boa Ltda", lines[1]);
        Assert.Equal("CNPJ 12.345.678/0001-95 IE 123456", lines[2]);
        Assert.Contains(Row("Venda #00042", "10/03/2026 12:04"), lines);
        var item1 = lines.IndexOf("001 Coca-Cola 2L");
        Assert.Equal(Row("    2 x 12,00", "24,00"), lines[item1 + 1]);
        Assert.Equal(Row("    desconto", "-4,00"), lines[item1 + 2]);
        Assert.Equal("002 Pão de queijo", lines[item1 + 3]);
        Assert.Equal(Row("    1,5 x 10,00", "15,00"), lines[item1 + 4]);
        Assert.Equal(Row("    promoção", "-3,00"), lines[item1 + 5]);
        Assert.Contains(Row("Subtotal", "R$ 39,00"), lines);
        Assert.Contains(Row("Promoção", "-R$ 3,00"), lines);
        Assert.Contains(Row("Descontos", "-R$ 4,00"), lines);
        var total = preview.Single(l => l.Text.StartsWith("TOTAL", StringComparison.Ordinal));
        Assert.True(total.Big);
        Assert.EndsWith("R$ 32,00", total.Text);
        Assert.Contains(Row("Dinheiro", "R$ 50,00"), lines);
        Assert.Contains(Row("TROCO", "R$ 18,00"), lines);
        Assert.Contains("Vendedor: Ana", lines);
        // A cash-only sale has no signature line; the credit sale in the next test does.
        Assert.DoesNotContain("Assinatura do cliente", lines);
    }

    [Fact]
    public void Sale_receipt_splits_a_combo_and_asks_a_signature_on_credit()
    {
        // The combo's parts are worth 6200 for the pizza and 800 for the drink, 7000 in all.
        var quote = new PizzaComboQuote("c1", "Família", 7000, 0, 8800, 800, 7000, 1800,
            [new PizzaComboQuoteLine(1, "pizza", 6200, Pizza: PizzaQuoteOf("Pizza Grande Calabresa", 8000), ListPriceCents: 8000),
             new PizzaComboQuoteLine(2, "product", 800, ProductId: "coca", Description: "Coca 2L", Quantity: 1)]);
        var line = PizzaCart.ComboLine(1, new PizzaComboInput("c1", []), quote) with { DiscountCents = 700 };
        var items = PizzaCart.ReceiptItems([line]);
        // the 7,00 off the combo is shared by the parts' values (6200 : 800)
        Assert.Equal(new long[] { 620, 80 }, items.Select(i => i.DiscountCents));
        // Splitting the combo must not change the money: the parts' totals add up to the combo
        // line's total.
        Assert.Equal(line.TotalCents, items.Sum(i => i.TotalCents));

        var sale = new Sale("s2", 0, "done", "2026-03-10T15:04:00Z", "cu1", "João", 7000, 700, 6300, 2, items,
            [new SalePayment("credit", 6300, null, 0, "2026-04-10")], null, null, null, null, 0);
        // With no company the header is "BELBEZA", and with pendingNumber 3 and sale number 0 the
        // receipt reads "Venda local 3".
        var lines = Text(Receipts.Sale(sale, null, Model, 80, pendingNumber: 3));
        Assert.Equal("BELBEZA", lines[0]);
        Assert.Contains(lines, l => l.StartsWith("Venda local 3", StringComparison.Ordinal));
        Assert.Contains("    combo Família", lines);
        // The credit due date 2026-04-10 prints as 10/04/2026 under its payment.
        Assert.Contains("   vencimento 10/04/2026", lines);
        Assert.Contains("Cliente: João", lines);
        Assert.Contains("Assinatura do cliente", lines);
    }

    /// <summary>
    /// The two null! arguments are never read by the receipt code these tests reach.
    /// </summary>
    static PizzaQuote PizzaQuoteOf(string description, long cents) =>
        new("g", "Grande", "pz", description, "average", [new PizzaQuoteFlavor("cal", "Calabresa", "1", cents)],
            null!, null!, [], [], cents, 0, 0, 0, cents);

    [Fact]
    public void Cash_close_report_sets_expected_against_counted()
    {
        // Opened at 11:00Z and closed at 23:30Z, expected to print as 08:00 and 20:30 local time;
        // the opening change fund is 10000 cents.
        var session = new CashSession("cx", 7, "closed", "2026-03-10T11:00:00Z", "Ana", 10000,
            "2026-03-10T23:30:00Z", "Ana", 41500, 42000, -500, true, null, null,
            new CashTotals(12, 30000, 5000, 3000, 0, 0, 0, 42000),
            [new CashMethodTotal("cash", 9, 30000), new CashMethodTotal("pix", 3, 4500)],
            [],
            [new CashCount("cash", 41500, 42000, -500), new CashCount("pix", 4500, 4500, 0)]);

        var lines = Text(Receipts.CashClose(session, Company, Model, 80));
        var at = lines.IndexOf("FECHAMENTO DE CAIXA");
        // Session number 7 is shown zero-padded as "CX0007".
        Assert.Equal(Row("CX0007", "Ana"), lines[at + 1]);
        Assert.Equal(Row("Aberto", "10/03/2026 08:00"), lines[at + 2]);
        Assert.Equal(Row("Fechado", "10/03/2026 20:30"), lines[at + 3]);
        Assert.Contains(Row("Fundo de troco", "R$ 100,00"), lines);
        Assert.Contains(Row("Vendas em dinheiro (9)", "R$ 300,00"), lines);
        Assert.Contains(Row("Suprimentos", "+ R$ 50,00"), lines);
        Assert.Contains(Row("Sangrias", "- R$ 30,00"), lines);
        Assert.DoesNotContain(lines, l => l.StartsWith("Estornos", StringComparison.Ordinal));
        // Expected cash is 100,00 fund + 300,00 sales + 50,00 added − 30,00 taken out = 420,00;
        // 415,00 was counted, so 5,00 is missing.
        Assert.Contains(Row("Esperado na gaveta", "R$ 420,00"), lines);
        Assert.Contains(Row("Contado", "R$ 415,00"), lines);
        Assert.Contains(Row("Falta", "R$ 5,00"), lines);
        Assert.Contains(Row("  sistema R$ 420,00", "falta R$ 5,00"), lines);
        // Pix counted 45,00 against 45,00 in the system, so its row reads "confere".
        Assert.Contains(Row("  sistema R$ 45,00", "confere"), lines);
        // 460,00 is the counted 415,00 in cash plus the 45,00 in pix.
        Assert.Contains(Row("Total no caixa", "R$ 460,00"), lines);
        // the per-method count replaces the "check on the statement" list
        Assert.DoesNotContain("Conferir no extrato:", lines);
    }

    [Fact]
    public void Comandeira_ticket_draws_its_code_128_bars()
    {
        var t = new ComandeiraTicket("t1", 5, "acc", "2026-03-10", "Buffet", 5900, 250, 400, 2360, "Ana",
            "2026-03-10T15:04:00Z", "Ana", "Restaurante", [], "1234");
        // The stub measure makes a string's width length x size x 0.5, so the layout can run
        // without fonts.
        var drawing = ComandeiraTicketLayout.Build(t, ComandeiraTicketLayout.Width80, (s, size, bold) => s.Length * size * 0.5);
        var text = drawing.Ops.OfType<TicketText>().Last();
        Assert.Equal("1234", text.Text);
        // Code set C packs "1234" as two symbols: start, 12, 34, check and stop make 57 modules
        int mw = ComandeiraTicketLayout.ModuleWidth(57, ComandeiraTicketLayout.Width80);
        // The bars are the fills whose bottom edge sits 4 units above the barcode text's Y.
        var bars = drawing.Ops.OfType<TicketFill>().Where(f => f.Y + f.Height + 4 == text.Y).ToList();
        Assert.NotEmpty(bars);
        int x0 = bars[0].X;
        // Start C is 11010011100: bars of 2, 1 and 3 modules
        Assert.Equal([(0, 2), (3, 1), (6, 3)], bars.Take(3).Select(b => ((b.X - x0) / mw, b.Width / mw)));
        // The last bar must end at module 57, the full symbol width worked out above.
        Assert.Equal(57, (bars[^1].X + bars[^1].Width - x0) / mw);
    }

    [Theory]
    [InlineData(null, null, "EPSON TM-T20X II Receipt", "epson-tm-t20x-ii")]
    [InlineData(0x04B8, 0x0202, null, "epson-tm-t20x-ii")]
    [InlineData(0x04B8, 0x0E15, null, null)]
    [InlineData(null, null, "ELGIN i9(USB)", "elgin-i9")]
    [InlineData(0x2FE7, 0x0001, "printer", null)]
    [InlineData(0x0FE6, 0x811E, "TM-T88III", "tanca-tp-650")]
    [InlineData(0x0FE6, 0x811E, "POS-80", null)]
    [InlineData(null, null, "SI-300S", null)]
    [InlineData(null, null, "Sweda SI-300S", "sweda-si-300s")]
    public void Match_finds_the_model_by_usb_ids_and_name(int? vendor, int? product, string? text, string? id)
    {
        // The tests expect matches by USB vendor and product ids or by name text; a known vendor
        // with another product id, or a known pair of ids with a different name, gives no model,
        // and "SI-300S" alone does not match while "Sweda SI-300S" does.
        Assert.Equal(id, PrinterModels.Match((ushort?)vendor, (ushort?)product, text)?.Id);
    }
}
