/*
 * Exercises the numeric keypad that picks a table or tab. TableKeypad collects digits, Decide
 * matches the number against the active account summaries, and TableKeypadFlow puts a waiter login
 * before the launch. The shared accounts give one of each status the tests need: 7 open, 8 in
 * prebill and 9 paid. The last tests check the merged and stale notice texts and the transfer
 * target rules of TableRequests.
 */
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace BelbezaCore.Tests;

public class SalesTableKeypadTests
{
    /// <summary>
    /// openedAt fills all three time fields, so the stale test sets the account's age with one
    /// value.
    /// </summary>
    static TableSummary Account(string id, int number, string status, string openedAt = "2026-03-10T12:00:00Z") =>
        new(id, number, number, status, "w1", "Ana", 2, openedAt, openedAt, openedAt, 1, 1000, 0, false);

    static readonly TableSummary[] Accounts =
        [Account("a7", 7, "open"), Account("a8", 8, "prebill"), Account("a9", 9, "paid")];

    [Fact]
    public void Typing_keeps_one_to_9999_without_leading_zero()
    {
        var pad = new TableKeypad();
        // A leading zero is refused, and Type accepts both char and int digits. A fifth digit or a
        // non-digit is refused, which caps the number at 9999.
        Assert.False(pad.Type(0));
        Assert.True(pad.Type('1') && pad.Type(2) && pad.Type(3) && pad.Type(4));
        Assert.False(pad.Type(5));
        Assert.False(pad.Type('x'));
        Assert.Equal(1234, pad.Number);
        Assert.Equal("Comanda 1234", pad.Display(TableWords.Comandas));
        Assert.True(pad.Back());
        Assert.Equal(123, pad.Number);
        pad.Clear();
        Assert.Null(pad.Number);
        Assert.False(pad.Back());
    }

    [Theory]
    [InlineData(7, false, TableKeypadKind.Open, "a7")]
    [InlineData(8, false, TableKeypadKind.NotOpen, "a8")]
    [InlineData(9, false, TableKeypadKind.Capture, null)]
    [InlineData(9, true, TableKeypadKind.New, null)]
    [InlineData(null, false, TableKeypadKind.None, null)]
    [InlineData(10000, true, TableKeypadKind.None, null)]
    public void Decide_reads_the_number_against_the_active_accounts(int? number, bool sequential, TableKeypadKind kind, string? id)
    {
        // A paid number gives Capture outside sequential mode and New inside it, while no number,
        // or one above 9999, gives None.
        var d = TableKeypad.Decide(number, Accounts, sequential);
        Assert.Equal((kind, id), (d.Kind, d.AccountId));
    }

    [Fact]
    public void Flow_asks_the_waiter_login_before_launching_and_then_runs()
    {
        var flow = new TableKeypadFlow();
        flow.Pad.Type(7);
        // With waiterRequired, an open account first asks for the login and waits in Pending.
        // Confirming again runs it only once loginReady is true.
        Assert.Equal(TableKeypadStep.AskLogin, flow.Confirm(Accounts, false, waiterRequired: true));
        Assert.Equal(TableKeypadStage.Login, flow.Stage);
        Assert.Equal(TableKeypadStep.None, flow.Confirm(Accounts, false, true, loginReady: false));
        Assert.Equal(TableKeypadStep.Run, flow.Confirm(Accounts, false, true, loginReady: true));
        Assert.Equal("a7", flow.Pending!.AccountId);

        flow.Reset();
        // the empty display in sequential mode opens the next tab, which also needs the login
        Assert.Equal(TableKeypadStep.AskLogin, flow.Confirm(Accounts, true, waiterRequired: true));
        Assert.Equal(TableKeypadKind.OpenNext, flow.Pending!.Kind);

        flow.Reset();
        // a number with no open account opens a new one: the login comes first there too
        flow.Pad.Type(9);
        Assert.Equal(TableKeypadStep.AskLogin, flow.Confirm(Accounts, false, waiterRequired: true));
        Assert.Equal(TableKeypadKind.Capture, flow.Pending!.Kind);

        flow.Reset();
        flow.Pad.Type(8);
        // An account in prebill is reported as not open and leaves nothing pending.
        Assert.Equal(TableKeypadStep.NotOpen, flow.Confirm(Accounts, false, true));
        Assert.Null(flow.Pending);
        Assert.Equal("Mesa 8 não está aberta", TableKeypad.NotOpenText(TableWords.Mesas, 8));
    }

    [Fact]
    public void Merged_and_stale_notices()
    {
        var merged = new[] { new TableMergedNumber("a3", 3, "a7", 7) };
        // A merged number points to its host, but a number that is itself an active open account
        // gets no merged notice.
        Assert.Equal("Mesa 3 está juntada à mesa 7.", TableKeypad.MergedText(3, Accounts, merged, false));
        Assert.Null(TableKeypad.MergedText(7, Accounts, [new TableMergedNumber("x", 7, "a8", 8)], false));

        var old = Account("a1", 1, "open", "2026-03-10T02:00:00Z");
        var now = DateTimeOffset.Parse("2026-03-10T15:30:00Z");
        // Shown in Brasília time (UTC−3), 02:00Z is 23:00 the day before, and the age is 13 h 30.
        // At 11 h 30 of age no notice is given.
        Assert.Equal("Comanda 1 está aberta há 13 h 30 (desde 09/03 23:00). Toque ✓ de novo para lançar nela.",
            TableKeypad.StaleText(TableWords.Comandas, old, now));
        Assert.Null(TableKeypad.StaleText(TableWords.Comandas, old, now.AddHours(-2)));
    }

    [Theory]
    [InlineData("7", "self", false, TransferTargetKind.Self)]
    [InlineData("7", "other", false, TransferTargetKind.Existing)]
    [InlineData("8", "other", false, TransferTargetKind.Locked)]
    [InlineData("9", "other", false, TransferTargetKind.New)]
    [InlineData("9", "other", true, TransferTargetKind.TabNotOpen)]
    [InlineData("0", "other", false, TransferTargetKind.Invalid)]
    [InlineData("12345", "other", false, TransferTargetKind.Invalid)]
    public void TransferTo_points_at_the_target_account(string text, string self, bool sequential, TransferTargetKind kind)
    {
        // In the "self" rows account 7 takes the id "self", so typing 7 targets the account
        // itself. TransferProblem is null only for Existing and New.
        var accounts = Accounts.Select(a => a.Id == "a7" && self == "self" ? a with { Id = "self" } : a);
        var target = TableRequests.TransferTo(text, accounts, "self", sequential);
        Assert.Equal(kind, target.Kind);
        Assert.Equal(kind is TransferTargetKind.Existing or TransferTargetKind.New,
            TableRequests.TransferProblem(TableWords.Mesas, target) is null);
    }
}
