using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

/*
  One line of a purchase receipt: the product, the quantity and the
  unit cost as typed (the cost masked as money), and the line total.
  Every change asks the editor to recalculate.
*/
namespace Belbeza.Desktop.ViewModels {
    public sealed partial class PurchaseLineViewModel : ObservableObject {
        private readonly PurchaseEditorViewModel _owner;

        public PurchaseLineViewModel(PurchaseEditorViewModel owner, LocalProduct product) {
            _owner = owner;
            Product = product;
        }

        public LocalProduct Product { get; }
        public string Description => Product.Description;

        [ObservableProperty, NotifyPropertyChangedFor(nameof(Total))]
        public partial string Quantity { get; set; } = "1";

        /// <summary>
        /// Every quantity edit asks the editor to recalculate, so the receipt totals follow each
        /// keystroke.
        /// </summary>
        partial void OnQuantityChanged(string value) => _owner.Recalc();

        [ObservableProperty, NotifyPropertyChangedFor(nameof(Total))]
        public partial string UnitCost { get; set; } = "";

        /// <summary>
        /// Reassigning the masked text re-enters this handler, so Recalc can run more than once for
        /// one edit.
        /// </summary>
        partial void OnUnitCostChanged(string value) {
            var masked = Money.MaskMoney(value);
            if (masked != value) {
                UnitCost = masked;
            }
            _owner.Recalc();
        }

        public long? QtyMilli => Money.ParseQuantity(Quantity);
        /// <summary>
        /// An unparsable quantity makes the line total 0, and an empty or unreadable cost counts as
        /// 0 cents. A half-typed line therefore never blocks the sum.
        /// </summary>
        public long TotalCents =>
            QtyMilli is { } q ? Money.LineGrossCents(q, Money.MaskToCents(UnitCost) ?? 0) : 0;
        public string Total => Money.Brl(TotalCents);

        [RelayCommand]
        private void Remove() => _owner.RemoveLine(this);
    }
}
