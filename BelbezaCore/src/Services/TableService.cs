using System.Globalization;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Services;

/// <summary>
/// Table and tab accounts over one API; the module ("tables" or "tabs") is the path prefix.
/// </summary>
public sealed class TableService(BelbezaApi api, string module = "tables")
{
    /// <summary>
    /// Every route, including accounts, waiters, stations and tickets, is built on this prefix, so
    /// one instance never crosses into the other module. For example, new TableService(api,
    /// "tabs").GetAsync("x") reads "/tabs/accounts/x". The module text is placed into the path as
    /// given, with no check that it is "tables" or "tabs". Open calls go through OpenInput, which
    /// draws a new request id each time, so each call carries a distinct id. OpenTabAsync sends its
    /// tab number in the table-number slot and forces people to one for individual tabs. For
    /// example, individual with people 4 sends 1. OpenInput turns a blank or whitespace waiter
    /// login into null. LiveAsync formats the version with the invariant culture, so digits never
    /// pick up local grouping or symbols.
    /// </summary>
    private readonly string B = "/" + module;
    /// <summary>
    /// Kept apart from B so callers can read the bare module name without the leading slash.
    /// </summary>
    public string Module { get; } = module;
    /// <summary>
    /// Ordinal, case-sensitive comparison, so "Tabs" or "TABS" yields false even though the paths
    /// still use that text.
    /// </summary>
    public bool IsTabs => Module == "tabs";

    /// <summary>Live state of the module, polled with the last seen version.</summary>
    /// <param name="version">Poll cursor; pass null for the full read.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The live state.</returns>
    public Task<TableLive> LiveAsync(long? version = null, CancellationToken ct = default) =>
        api.GetAsync($"{B}/live{BelbezaApi.Query(("version", version?.ToString(CultureInfo.InvariantCulture)))}", BelbezaJson.Default.TableLive, ct);

    /// <summary>Replaces the module settings.</summary>
    /// <param name="settings">The new settings.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The stored settings.</returns>
    public Task<TableSettings> SaveSettingsAsync(TableSettings settings, CancellationToken ct = default) =>
        api.PutAsync($"{B}/settings", settings, BelbezaJson.Default.TableSettings, BelbezaJson.Default.TableSettings, ct);

    /// <summary>Re-reads one account graph.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="ct">Cancels a network round trip.</param>
    /// <returns>The account graph.</returns>
    public Task<TableAccount> GetAsync(string id, CancellationToken ct = default) =>
        api.GetAsync($"{B}/accounts/{id}", BelbezaJson.Default.TableAccount, ct);

    /// <summary>Opens an account on a table.</summary>
    /// <param name="tableNumber">The table number.</param>
    /// <param name="people">People seated.</param>
    /// <param name="coverCharged">Cover charge override; null leaves it to the settings.</param>
    /// <param name="waiterId">Who serves (employee login); null or blank for none.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The opened graph.</returns>
    public Task<TableAccount> OpenAsync(int tableNumber, int people, bool? coverCharged = null, string? waiterId = null, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts", OpenInput(tableNumber, people, coverCharged, waiterId: waiterId), BelbezaJson.Default.TableOpenInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Opens a tab (individual or shared, optionally linked, optionally with a number).</summary>
    /// <param name="individual">Individual tab; seats one.</param>
    /// <param name="people">People on the tab; individual tabs use one.</param>
    /// <param name="coverCharged">Cover charge override; null leaves it to the settings.</param>
    /// <param name="linkedTableId">Table account to link to; null for none.</param>
    /// <param name="waiterId">Who serves (employee login); null or blank for none.</param>
    /// <param name="tabNumber">Tab number; null lets the server assign.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The opened graph.</returns>
    public Task<TableAccount> OpenTabAsync(bool individual, int people, bool? coverCharged = null,
        string? linkedTableId = null, string? waiterId = null, int? tabNumber = null, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts", OpenInput(tabNumber, individual ? 1 : people,
            coverCharged, individual, linkedTableId, waiterId),
            BelbezaJson.Default.TableOpenInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Builds the open call — one factory so table and tab opens cannot drift.</summary>
    /// <param name="tableNumber">The table number; null lets the server assign.</param>
    /// <param name="people">People seated.</param>
    /// <param name="coverCharged">Cover charge override; null leaves it to the settings.</param>
    /// <param name="individual">Individual tab flag; null for regular tables.</param>
    /// <param name="linkedTableId">Table account to link to; null for none.</param>
    /// <param name="waiterId">Who serves (employee login); null or blank for none.</param>
    /// <returns>The body, fresh request id per call.</returns>
    public static TableOpenInput OpenInput(int? tableNumber, int people, bool? coverCharged,
        bool? individual = null, string? linkedTableId = null, string? waiterId = null) =>
        new(Guid.NewGuid().ToString(), tableNumber, people, coverCharged, individual, linkedTableId,
            string.IsNullOrWhiteSpace(waiterId) ? null : waiterId);

    /// <summary>Links a tab to a table account.</summary>
    /// <param name="id">The tab's account id.</param>
    /// <param name="tableId">The table's account id.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The linked graph.</returns>
    public Task<TableAccount> LinkAsync(string id, string tableId, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/link", new TableLinkInput(tableId), BelbezaJson.Default.TableLinkInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Links a tab to a table by its number.</summary>
    /// <param name="id">The tab's account id.</param>
    /// <param name="tableNumber">The table's number.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The linked graph.</returns>
    public Task<TableAccount> LinkNumberAsync(string id, int tableNumber, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/link", new TableLinkNumberInput(tableNumber), BelbezaJson.Default.TableLinkNumberInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Posts the finish action on an account.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> FinishAsync(string id, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/finish", new EmptyInput(), BelbezaJson.Default.EmptyInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Launches item lines on an account.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="input">The item lines.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> LaunchAsync(string id, TableLaunchInput input, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/items", input, BelbezaJson.Default.TableLaunchInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Cancels <paramref name="quantity"/> of one launched item.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="itemId">The launched item id.</param>
    /// <param name="quantity">Quantity to cancel.</param>
    /// <param name="reason">The reason.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> CancelItemAsync(string id, string itemId, double quantity, string reason, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/items/{itemId}/cancel",
            new TableCancelItemInput(quantity, reason),
            BelbezaJson.Default.TableCancelItemInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Posts a simple status action on an account.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="action">The action path segment.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> StatusAsync(string id, string action, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/{action}", new EmptyInput(), BelbezaJson.Default.EmptyInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Edits an account.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="input">The fields to change.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> PatchAsync(string id, TablePatchInput input, CancellationToken ct = default) =>
        api.PatchAsync($"{B}/accounts/{id}", input, BelbezaJson.Default.TablePatchInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Sets or clears the customer name on an account.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="name">Name text, or blank to clear the recorded name.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> SetCustomerNameAsync(string id, string? name, CancellationToken ct = default) =>
        PatchAsync(id, new TablePatchInput(null, null, null, Tables.CustomerNameBody(name)), ct);

    /// <summary>Merges another account into this one.</summary>
    /// <param name="id">Destination account id.</param>
    /// <param name="fromAccountId">Source account id.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated destination graph.</returns>
    public Task<TableAccount> MergeAsync(string id, string fromAccountId, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/merge", new TableMergeInput(fromAccountId),
            BelbezaJson.Default.TableMergeInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Merges several accounts into this one.</summary>
    /// <param name="id">Destination account id.</param>
    /// <param name="fromAccountIds">The source account ids.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated destination graph.</returns>
    public Task<TableAccount> MergeManyAsync(string id, IReadOnlyList<string> fromAccountIds, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/merge-many", new TableMergeManyInput(fromAccountIds),
            BelbezaJson.Default.TableMergeManyInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Moves chosen items of an account into a new account.</summary>
    /// <param name="id">Source account id.</param>
    /// <param name="account">How to open the new account.</param>
    /// <param name="items">Item ids + quantities to move.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> MoveItemsToNewAsync(string id, TableNewAccountInput account, IReadOnlyList<TableMoveItem> items, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/move-items", new TableMoveItemsInput(null, items, account),
            BelbezaJson.Default.TableMoveItemsInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Moves chosen items of an account into another account.</summary>
    /// <param name="id">Source account id.</param>
    /// <param name="toAccountId">Destination account id.</param>
    /// <param name="items">Item ids + quantities to move.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> MoveItemsAsync(string id, string toAccountId, IReadOnlyList<TableMoveItem> items, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/move-items", new TableMoveItemsInput(toAccountId, items, null),
            BelbezaJson.Default.TableMoveItemsInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Cancels an account.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="reason">The reason.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> CancelAsync(string id, string reason, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/cancel", new TableCancelInput(reason),
            BelbezaJson.Default.TableCancelInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Settles an account.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="input">The settlement body.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The payment result.</returns>
    public Task<TablePayResult> PayAsync(string id, TablePayInput input, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/pay", input, BelbezaJson.Default.TablePayInput, BelbezaJson.Default.TablePayResult, ct);

    /// <summary>Sets the service charge flag on items of an account.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="itemIds">Item ids to change.</param>
    /// <param name="serviceEnabled">Whether service is charged on the items.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> ItemsServiceAsync(string id, IReadOnlyList<string> itemIds, bool serviceEnabled, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/items/service", new TableItemsServiceInput(itemIds, serviceEnabled),
            BelbezaJson.Default.TableItemsServiceInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Applies a discount to selected items of an account.</summary>
    /// <param name="id">The account id.</param>
    /// <param name="input">The discount body.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> DiscountItemsAsync(string id, TableItemDiscountInput input, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/items/discount", input,
            BelbezaJson.Default.TableItemDiscountInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Separates an account from a merged one.</summary>
    /// <param name="id">The linked account id.</param>
    /// <param name="fromAccountId">The account to unlink.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The updated graph.</returns>
    public Task<TableAccount> UnmergeAsync(string id, string fromAccountId, CancellationToken ct = default) =>
        api.PostAsync($"{B}/accounts/{id}/unmerge", new TableUnmergeInput(fromAccountId),
            BelbezaJson.Default.TableUnmergeInput, BelbezaJson.Default.TableAccount, ct);

    /// <summary>Resolves a waiter by login.</summary>
    /// <param name="login">The employee login.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The resolved waiter.</returns>
    public Task<TableWaiterResolved> ResolveWaiterAsync(string login, CancellationToken ct = default) =>
        api.GetAsync($"{B}/waiters/resolve{BelbezaApi.Query(("login", login))}",
            BelbezaJson.Default.TableWaiterResolved, ct);

    /// <summary>The module's waiters.</summary>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The waiters.</returns>
    public Task<List<TableWaiter>> WaitersAsync(CancellationToken ct = default) =>
        api.GetAsync($"{B}/waiters", BelbezaJson.Default.ListTableWaiter, ct);

    /// <summary>The configured stations.</summary>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>Configured stations.</returns>
    public Task<List<TableStation>> StationsAsync(CancellationToken ct = default) =>
        api.GetAsync($"{B}/stations", BelbezaJson.Default.ListTableStation, ct);

    /// <summary>The station's pending tickets.</summary>
    /// <param name="stationId">Station to read.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>Pending tickets for the station.</returns>
    public Task<List<TableTicket>> TicketsAsync(string stationId, CancellationToken ct = default) =>
        api.GetAsync($"{B}/tickets{BelbezaApi.Query(("done", "0"), ("stationId", stationId))}",
            BelbezaJson.Default.ListTableTicket, ct);

    /// <summary>Marks one ticket done.</summary>
    /// <param name="id">Ticket id.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>Success flag.</returns>
    public Task<OkResult> TicketDoneAsync(string id, CancellationToken ct = default) =>
        api.PostAsync($"{B}/tickets/{id}/done", new EmptyInput(), BelbezaJson.Default.EmptyInput, BelbezaJson.Default.OkResult, ct);

    /// <summary>Claims tickets of the given stations for a device.</summary>
    /// <param name="stationIds">Stations to claim for.</param>
    /// <param name="device">Device id.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The claimed tickets.</returns>
    public Task<List<TableTicket>> ClaimAsync(IReadOnlyList<string> stationIds, string device, CancellationToken ct = default) =>
        api.PostAsync($"{B}/tickets/claim", new TableClaimInput(stationIds, device),
            BelbezaJson.Default.TableClaimInput, BelbezaJson.Default.ListTableTicket, ct);
}
