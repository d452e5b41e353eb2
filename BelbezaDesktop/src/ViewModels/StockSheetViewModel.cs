/*
 * Runs the stock dialog for one product, starting from a StockRow handed in by the inventory
 * screen. The constructor starts loading the product's movements, and the user then picks a kind,
 * types a quantity, cost and note, and posts a movement. On success the returned stock replaces
 * Row and is passed to the owner through Replace, the form is cleared and the movements are
 * reloaded. The minimum quantity is saved separately with a PATCH. Busy blocks the move command
 * and closing while a move is in flight.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

/*
  The per-product stock screen: the current balance, the last movements
  and the three things you can do — a purchase receipt (in), a loss or
  spoilage (out) or a recount (adjust). A recount lands the count you
  typed as the new balance.
*/
namespace Belbeza.Desktop.ViewModels {
    /*
      One movement, formatted for the screen: when, what happened, the
      quantity signed and the balance after it.
    */
    public sealed record MovementRow(StockMovement M) {
        public string When => SaleListRow.At(M.CreatedAt, "dd/MM HH:mm");
        /// <summary>
        /// A sale shows its sale number and a purchase shows "C" plus five digits, so purchase 42
        /// reads " C00042". A note follows after " · ".
        /// </summary>
        public string Label => StockText.Kind(M.Kind)
            + (M.OrderNumber is { } n ? " " + Belbeza.Core.Sales.Money.SaleNumber(n)
                : M.PurchaseNumber is { } p ? " C" + p.ToString("00000") : "")
            + (M.Note is null ? "" : " · " + M.Note);
        /// <summary>
        /// Only positive quantities get an explicit "+". Zero gets none.
        /// </summary>
        public string Quantity => (M.Quantity > 0 ? "+" : "") + StockText.Qty(M.Quantity);
        public string Balance => "saldo " + StockText.Qty(M.BalanceAfter);
        public bool Inflow => M.Quantity > 0;
        public string Who => M.CreatedByName ?? "";
    }

    public sealed partial class StockSheetViewModel : ObservableObject {
        private readonly AppServices _s;
        private readonly InventoryViewModel _owner;
        /// <summary>
        /// Sent with every movement post. It is renewed only after a successful post, so a retry
        /// after an ApiException sends the same id.
        /// </summary>
        private string _requestId = Guid.NewGuid().ToString();

        public StockSheetViewModel(AppServices s, InventoryViewModel owner, StockRow row) {
            _s = s;
            _owner = owner;
            Row = row;
            Min = row.MinQuantity is { } m ? StockText.Qty(m) : "";
            // Loading is not awaited. An ApiException during the load shows up through Error.
            _ = LoadMovementsAsync();
        }

        public ObservableCollection<MovementRow> Movements { get; } = new();
        /// <summary>
        /// Read from the owner on each access. It is part of CanMoveNow, but changes to it do not
        /// refresh the command here.
        /// </summary>
        public bool CanMove => _owner.CanMove;

        [ObservableProperty, NotifyPropertyChangedFor(nameof(Balance))]
        public partial StockRow Row { get; private set; }

        public string Balance => StockText.Qty(Row.Quantity);

        // What is being done: in, out or adjust.
        [ObservableProperty, NotifyPropertyChangedFor(nameof(QuantityLabel), nameof(IsIn)), NotifyCanExecuteChangedFor(nameof(MoveCommand))]
        public partial string Kind { get; set; } = "in";

        public bool IsIn => Kind == "in";

        public string QuantityLabel =>
            Kind == "adjust" ? "Saldo contado (novo saldo)" : "Quantidade";

        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(MoveCommand))]
        public partial string Quantity { get; set; } = "";

        [ObservableProperty]
        private string _unitCost = "";

        /// <summary>
        /// Writing the masked text runs this handler again. That second time the value already
        /// equals its mask, so the recursion stops after one round.
        /// </summary>
        partial void OnUnitCostChanged(string value) {
            var masked = Money.MaskMoney(value);
            if (masked != value) {
                UnitCost = masked;
            }
        }

        [ObservableProperty]
        public partial string Note { get; set; } = "";

        [ObservableProperty]
        public partial string Min { get; set; } = "";

        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(MoveCommand))]
        public partial bool Busy { get; private set; }

        [ObservableProperty]
        public partial string? Error { get; private set; }

        [ObservableProperty]
        public partial string? Info { get; private set; }

        [RelayCommand]
        private void SetKind(string kind) => Kind = kind;

        private async Task LoadMovementsAsync() {
            try {
                var page = await _s.Api.GetAsync<StockMovementPage>(
                    "/inventory/" + Row.ProductId + "/movements",
                    BelbezaJson.Default.StockMovementPage);
                Movements.Clear();
                foreach (var m in page.Rows) {
                    Movements.Add(new MovementRow(m));
                }
            } catch (ApiException e) {
                Error = e.Message;
            }
        }

        // The quantity in the server's real unit, from what was typed;
        // null when it does not parse.
        private double? Qty => Kind == "adjust"
            ? (Quantity.Trim() == "0" ? 0d
                : Money.ParseQuantity(Quantity) is { } c ? c / 1000.0 : null)
            : Money.ParseQuantity(Quantity) is { } q ? q / 1000.0 : null;

        /// <summary>
        /// Qty divides ParseQuantity's thousandths by 1000, so 2500 becomes 2.5. For adjust, a
        /// typed "0" is taken as zero before parsing. The command stays disabled while Qty is null,
        /// and it is re-checked when Kind, Quantity or Busy change.
        /// </summary>
        private bool CanMoveNow => CanMove && !Busy && Qty is not null;

        [RelayCommand(CanExecute = nameof(CanMoveNow))]
        private async Task MoveAsync() {
            Busy = true;
            // Both messages are cleared so that only this attempt's outcome shows.
            Error = Info = null;
            try {
                // Unit cost is sent only for "in", as cents, or null if it doesn't parse. A note
                // that is blank after trimming is sent as null.
                var result = await _s.Api.PostAsync<StockMovementInput, StockMovementResult>(
                    "/inventory/movements",
                    new StockMovementInput(
                        _requestId,
                        Row.ProductId,
                        Kind,
                        Qty!.Value,
                        Kind == "in" ? Money.MaskToCents(UnitCost) : null,
                        Note.Trim() is { Length: > 0 } n ? n : null),
                    BelbezaJson.Default.StockMovementInput, BelbezaJson.Default.StockMovementResult);
                Row = result.Stock;
                _owner.Replace(result.Stock);
                // When Changed is false the server recorded nothing, for example a recount equal
                // to the current balance.
                Info = result.Changed
                    ? StockText.Kind(Kind) + " registrada. Saldo: " + StockText.Qty(result.Stock.Quantity) + "."
                    : "Saldo já estava igual: nada lançado.";
                // Emptying Quantity makes Qty null, which disables Move until a new quantity is
                // typed.
                Quantity = UnitCost = Note = "";
                // A new move is a new request.
                _requestId = Guid.NewGuid().ToString();
                await LoadMovementsAsync();
            } catch (ApiException e) {
                Error = e.Message;
            } finally {
                Busy = false;
            }
        }

        [RelayCommand]
        private async Task SaveMinAsync() {
            Error = null;
            // Blank means remove the minimum (null), and "0" is an explicit zero. Any other text
            // goes through ParseQuantity, so 1500 becomes 1.5.
            var v = Min.Trim().Length == 0 ? null
                : Min.Trim() == "0" ? (double?)0
                : Money.ParseQuantity(Min) is { } c ? c / 1000.0 : (double?)null;
            // Text that is not blank but doesn't parse stops here, before any request is sent.
            if (Min.Trim().Length > 0 && v is null) {
                Error = "Mínimo inválido.";
                return;
            }
            try {
                // Row takes the server's copy, including the new minimum, and the owner's list
                // gets the same row.
                Row = await _s.Api.PatchAsync<StockMinInput, StockRow>(
                    "/inventory/" + Row.ProductId, new StockMinInput(v),
                    BelbezaJson.Default.StockMinInput, BelbezaJson.Default.StockRow);
                _owner.Replace(Row);
                Info = v is null ? "Mínimo removido." : "Mínimo salvo: " + StockText.Qty(v.Value) + ".";
            } catch (ApiException e) {
                Error = e.Message;
            }
        }

        [RelayCommand]
        private void Close() {
            // While a move is posting, Close does nothing, so the dialog stays open until the
            // result arrives.
            if (!Busy) {
                _s.CloseDialog();
            }
        }
    }
}
