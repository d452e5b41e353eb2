using System;
using System.Collections.Generic;
using System.Linq;

namespace Belbeza.Core.Sales
{
    // Accumulates the people's choices on the site, item by item: size, each
    // half's flavour and the extras. Kept apart from `Pizza` so it can change
    // freely while the payload stays small and the server re-prices from its own
    // catalogue. It is mutable state on purpose — one session, one configurator.
    public sealed class PizzaBuilder
    {
        public Api.PizzaCatalog Catalog { get; private set; } = null!;

        /// <summary>
        /// What is being assembled. Inside a combo component,
        /// <see cref="FixedSizeId"/> and <see cref="AllowedKinds"/> restrict it.
        /// </summary>
        public ComposedLine Line { get; }

        public string? FixedSizeId { get; }
        public IReadOnlyList<string>? AllowedKinds { get; }

        public string? SizeId { get; private set; }

        public Api.PizzaSize? Size =>
            SizeId is null ? null : Catalog.Sizes.FirstOrDefault(s => s.Id == SizeId);

        // Flavours for the size; one when no size is set. Clamped to four
        // however it is set.
        public int MaxFlavors => Math.Clamp(Size?.MaxFlavors ?? 1, 1, 4);

        // One entry per flavour slot; null while the slot is still empty.
        private readonly List<string?> _flavors;
        public IReadOnlyList<string?> Flavors => _flavors;
        public int FlavorCount => _flavors.Count;

        /// <summary>
        /// The flavour slot being picked; tapping a flavour lands there and the
        /// cursor then moves to the first one still empty, so a cardapier choosing
        /// a large pie fills it in one pass — no picking a slot each time.
        /// </summary>
        public int ActiveSlot { get; private set; }

        /// <summary>Position in <see cref="PizzaSplit.For"/> for this flavour count.</summary>
        public int SplitIndex { get; private set; }

        /// <summary>
        /// SplitIndex can be left past the end when the flavour count changes without a reset, so
        /// it is clamped here rather than trusted.
        /// </summary>
        public PizzaSplit Split => PizzaSplit.For(FlavorCount)[Math.Min(SplitIndex, PizzaSplit.For(FlavorCount).Count - 1)];

        public string? CrustId { get; private set; }
        public string? DoughId { get; private set; }
        public IReadOnlyList<Api.PizzaIngredientInput> Extras => _extras;
        public IReadOnlyList<Api.PizzaIngredientInput> Removals => _removals;

        // The builder holds the same inputs as the payload, so the ingredient
        // lists are the payload's own lists. Toggling goes through one place.
        private readonly List<Api.PizzaIngredientInput> _extras;
        private readonly List<Api.PizzaIngredientInput> _removals;

        public int Quantity { get; private set; } = 1;

        public string? Note { get; set; }

        // One sentence after a rejected choice (size unavailable, flavour missing
        // at this width, too many) — cleared when the next choice succeeds.
        public string? Notice { get; private set; }

        public bool Complete => Size is not null && _flavors.All(f => f is not null);

        // A combo component comes with its size fixed and its flavour kinds
        // limited; a plain pizza with neither. Starts with one empty flavour slot.
        public PizzaBuilder(Api.PizzaCatalog catalog, string? fixedSizeId = null, IReadOnlyList<string>? allowedKinds = null, ComposedLine? line = null)
        {
            Catalog = catalog ?? throw new ArgumentNullException(nameof(catalog));
            FixedSizeId = fixedSizeId;
            AllowedKinds = allowedKinds;
            Line = line ?? ComposedLine.Pizza;
            SizeId = fixedSizeId;
            _flavors = [null];
            _extras = [];
            _removals = [];
        }

        // --- What may be offered, derived from the catalogue ------------------

        private static IEnumerable<T> Ordered<T>(IEnumerable<T> list, Func<T, int> pos, Func<T, string> name) => list.OrderBy(pos).ThenBy(name, StringComparer.CurrentCultureIgnoreCase);

        public IReadOnlyList<Api.PizzaSize> Sizes => Catalog.Sizes
            .Where(s => s.Active).OrderBy(s => s.Position).ThenBy(s => s.Name, StringComparer.CurrentCultureIgnoreCase).ToList();

        // Every active flavour, priced or not — the panel shows them all and
        // locks the ones this size does not serve.
        public IReadOnlyList<Api.PizzaFlavor> AllFlavors =>
            Ordered(Catalog.Flavors.Where(f => f.Active), f => f.Position, f => f.Name).ToList();

        // 1-based and stable over the whole list, so one code means one flavour
        // at every size — "código 16" means the same thing on every pie.
        public int CodeOf(string flavorId)
        {
            var all = AllFlavors;
            for (var i = 0; i < all.Count; i++)
            {
                if (all[i].Id == flavorId) return i + 1;
            }
            // Zero means the id is not among the active flavours; codes start at 1.
            return 0;
        }

        public bool Allows(Api.PizzaFlavor f)
        {
            System.ArgumentNullException.ThrowIfNull(f);
            // With no size chosen, every active flavour of an allowed kind passes; the price check
            // waits for a size.
            return f.Active && (SizeId is null || f.Prices.ContainsKey(SizeId))
                && (AllowedKinds is null || AllowedKinds.Contains(f.Kind));
        }

        // Serve price at this size; null if no size is chosen or the flavour is
        // not served there.
        public long? FlavorPrice(Api.PizzaFlavor? f) => f is not null && SizeId is not null && f.Prices.TryGetValue(SizeId, out var v) ? v : null;

        public IReadOnlyList<Api.PizzaOption> Crusts => SizeId is null ? new List<Api.PizzaOption>() :
            Ordered(Catalog.Crusts.Where(c => c.Active && c.Prices.ContainsKey(SizeId)), c => c.Position, c => c.Name).ToList();

        public IReadOnlyList<Api.PizzaOption> Doughs => SizeId is null ? new List<Api.PizzaOption>() :
            Ordered(Catalog.Doughs.Where(c => c.Active && c.Prices.ContainsKey(SizeId)), c => c.Position, c => c.Name).ToList();

        public IReadOnlyList<Api.PizzaIngredient> ExtraOptions => SizeId is null ? new List<Api.PizzaIngredient>() :
            Ordered(Catalog.Ingredients.Where(i => i.Active && i.Extra && i.Prices.ContainsKey(SizeId)), i => i.Position, i => i.Name).ToList();

        // Ingredients the flavour at one half carries as removable — a flavour
        // without the field has none, which is the usual case.
        public IReadOnlyList<Api.PizzaIngredient> RemovableOf(int index)
        {
            // The index is range-checked because callers pass slot positions that may be out of
            // date after a shrink.
            if (index < 0 || index >= _flavors.Count || _flavors[index] is not { } id) return Array.Empty<Api.PizzaIngredient>();
            var f = Catalog.Flavors.FirstOrDefault(f => f.Id == id);
            if (f is null) return Array.Empty<Api.PizzaIngredient>();
            // Removable ingredients whose id is not in the catalogue are skipped rather than
            // failing.
            return f.Ingredients.Where(r => r.Removable).Select(r => r.IngredientId).ToList()
                .Select(rid => Catalog.Ingredients.FirstOrDefault(i => i.Id == rid)).OfType<Api.PizzaIngredient>().ToList();
        }

        /// <summary>
        /// The whole ficha técnica of the flavour at one half — every ingredient
        /// it carries, in order, flagging which ones are retirable.
        /// </summary>
        public IReadOnlyList<(Api.PizzaIngredient Ingredient, bool Removable)> RecipeOf(int index)
        {
            if (index < 0 || index >= _flavors.Count || _flavors[index] is not { } id
                || Catalog.Flavors.FirstOrDefault(f => f.Id == id) is not { } f)
                return Array.Empty<(Api.PizzaIngredient, bool)>();
            return f.Ingredients
                .Select(r => (Ingredient: Catalog.Ingredients.FirstOrDefault(i => i.Id == r.IngredientId), r.Removable))
                .Where(x => x.Ingredient is not null)
                .Select(x => (x.Ingredient!, x.Removable)).ToList();
        }

        // --- Choices -----------------------------------------------------------

        // Swap the configured menu. The current choices are kept where still
        // valid; everything the new menu does not have is dropped — an unknown id
        // would only be rejected at submission. A fixed size is always kept.
        public void UseCatalog(Api.PizzaCatalog catalog)
        {
            Catalog = catalog ?? throw new ArgumentNullException(nameof(catalog));
            // A size that is now missing or inactive is cleared unless it is the combo's fixed
            // size, which stays even when the menu drops it.
            if (SizeId is not null && (Size is not { Active: true }) && FixedSizeId is null) SizeId = null;
            Prune();
        }

        public bool SelectSize(string sizeId)
        {
            Notice = null;
            if (FixedSizeId is not null && sizeId != FixedSizeId)
            {
                Notice = Cap(Line.InThis) + " do combo o tamanho é fixo.";
                return false;
            }
            var s = Catalog.Sizes.FirstOrDefault(s => s.Id == sizeId);
            if (s is null || !s.Active) return false;
            SizeId = sizeId;
            // Prune also clears flavours the new size does not price, and it sets Notice after the
            // reset above.
            Prune(); // a smaller size has less room: flavour count and flavours shrink
            return true;
        }

        // Drops what the new size has no room for or does not serve, keeping the
        // rest. Flavours go first; crust, dough, extras and removals are
        // resynchronised afterwards.
        private void Prune()
        {
            while (_flavors.Count > MaxFlavors) RemoveAt(_flavors.Count - 1);

            var dropped = new List<string>();
            for (var i = 0; i < _flavors.Count; i++)
            {
                if (_flavors[i] is not { } id) continue;
                var f = Catalog.Flavors.FirstOrDefault(f => f.Id == id);
                if (f is null || !Allows(f))
                {
                    // A flavour id missing from the catalogue is named by the generic word "sabor"
                    // in the notice.
                    dropped.Add(f?.Name ?? "sabor");
                    _flavors[i] = null;
                    // The cleared slot's per-half removals would point at a flavour that is gone.
                    _removals.RemoveAll(r => r.FractionIndex == i);
                }
            }

            if (CrustId is not null && Crusts.All(c => c.Id != CrustId)) CrustId = null;
            if (DoughId is not null && Doughs.All(c => c.Id != DoughId)) DoughId = null;
            var extras = ExtraOptions.Select(e => e.Id).ToHashSet();
            _extras.RemoveAll(e => !extras.Contains(e.IngredientId));
            PruneRemovals();

            // An empty slot wins; otherwise the cursor is pulled back inside the list, which never
            // drops below one slot since MaxFlavors is at least 1.
            ActiveSlot = FirstEmpty() ?? Math.Min(ActiveSlot, _flavors.Count - 1);

            if (dropped.Count > 0) Notice = string.Join(", ", dropped) + " não tem neste tamanho: escolha outro sabor.";
        }

        private int? FirstEmpty()
        {
            for (var i = 0; i < _flavors.Count; i++) if (_flavors[i] is null) return i;
            return null;
        }

        public void SetFlavorCount(int count)
        {
            Notice = null;
            // Asking for more than the size holds still applies the maximum and keeps the notice
            // explaining why.
            var clamped = Math.Clamp(count, 1, MaxFlavors);
            if (count > MaxFlavors) Notice = (Size?.Name ?? "Este tamanho") + $" aceita até {MaxFlavors} {(MaxFlavors == 1 ? "sabor" : "sabores")}.";
            while (_flavors.Count < clamped) _flavors.Add(null);
            while (_flavors.Count > clamped) RemoveAt(_flavors.Count - 1);
            SplitIndex = 0;
            // The cursor goes to the first empty slot, or to the last one when all are filled.
            ActiveSlot = FirstEmpty() ?? _flavors.Count - 1;
        }

        public bool PickFlavor(string flavorId)
        {
            Notice = null;
            if (Size is null) { Notice = "Escolha o tamanho primeiro."; return false; }
            var f = Catalog.Flavors.FirstOrDefault(x => x.Id == flavorId);
            if (f is null || !Allows(f))
            {
                Notice = f is null ? "Sabor indisponível." : AllowedKinds is not null && !AllowedKinds.Contains(f.Kind) ? Cap(Line.InThis) + " do combo só " + KindsText(AllowedKinds) + "." : f.Name + " não tem no tamanho " + Size.Name + ".";
                return false;
            }

            // Already on the pizza: tapping it takes it off, instead of landing
            // a second copy in another slot where nothing would move.
            var onPizza = _flavors.IndexOf(flavorId);
            if (onPizza >= 0)
            {
                // Taking the last one off leaves a pizza with no flavour — not a
                // valid state, so the slot is reset instead of removed.
                if (_flavors.Count > 1) RemoveAt(onPizza); else _flavors[0] = null;
                ActiveSlot = FirstEmpty() ?? _flavors.Count - 1;
                return true;
            }

            // The active slot is kept only while it is empty; a filled active slot defers to the
            // first empty one, so a pick never overwrites a flavour while another slot is still
            // open.
            var slot = _flavors[ActiveSlot] is null ? ActiveSlot : FirstEmpty();
            if (slot is null)
            {
                // No empty slot: grow the pizza into one — keeping what is on it —
                // unless the size has no more room, in which case the active slot
                // is simply replaced.
                if (_flavors.Count < MaxFlavors) { _flavors.Add(null); SplitIndex = 0; slot = _flavors.Count - 1; }
                else slot = ActiveSlot;
            }
            _flavors[slot.Value] = flavorId;
            // Only removals tied to the slot by index are dropped; whole-pizza removals stay, and
            // PruneRemovals then drops any the new flavour no longer allows.
            _removals.RemoveAll(r => r.FractionIndex == slot); // the replaced half carried its own removals
            PruneRemovals(); // an ingredient that stops being retirable is removed too
            ActiveSlot = FirstEmpty() ?? slot.Value;
            return true;
        }

        // "sabores doces" / "salgados e doces", from what this component carries.
        private string KindsText(IReadOnlyList<string> kinds) =>
            Line.IsSorvete || Line.IsBurger
                ? kinds.Contains("sweet") && kinds.Contains("savory") ? "sabores tradicionais e especiais"
                  : kinds.Contains("sweet") ? "sabores especiais" : "sabores tradicionais"
            : Line.IsAcai
                ? kinds.Contains("sweet") && kinds.Contains("savory") ? "sabores de açaí e cremes"
                  : kinds.Contains("sweet") ? "cremes" : "sabores de açaí"
            : kinds.Contains("sweet") && kinds.Contains("savory") ? "sabores salgados e doces"
            : kinds.Contains("sweet") ? "sabores doces" : "sabores salgados";

        /// <summary>
        /// An empty string is returned unchanged, since indexing it would throw.
        /// </summary>
        private static string Cap(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s[1..];

        // Aiming the picker at a half — the others stay.
        public void SelectSlot(int index)
        {
            if (index >= 0 && index < _flavors.Count) ActiveSlot = index;
        }

        public void RemoveFlavorAt(int index)
        {
            if (index < 0 || index >= _flavors.Count) return;
            // The last slot cannot be dropped — a pizza needs at least one flavour,
            // so removing it just leaves the slot empty for a new pick.
            if (_flavors.Count > 1) RemoveAt(index);
            else
            {
                _flavors[0] = null;
                // Clearing the only slot also drops that slot's per-half choices, since the next
                // flavour may not carry them.
                _removals.RemoveAll(r => r.FractionIndex == 0);
                _extras.RemoveAll(e => e.FractionIndex == 0);
            }
            ActiveSlot = FirstEmpty() ?? _flavors.Count - 1;
        }

        private void RemoveAt(int index)
        {
            _flavors.RemoveAt(index);

            // Inputs on the removed half are dropped, and those on later halves move down one.
            // Whole-pizza inputs, with a null index, are left as they are. With halves 0, 1, 2 and
            // index 1 removed, an extra on half 2 becomes half 1.
            List<Api.PizzaIngredientInput> Shift(List<Api.PizzaIngredientInput> list, int c) =>
                list.Where(x => x.FractionIndex != c)
                    .Select(x => x.FractionIndex is { } f && f > c ? x with { FractionIndex = f - 1 } : x)
                    .ToList();

            var ex = Shift(_extras, index);
            _extras.Clear(); _extras.AddRange(ex);
            var rem = Shift(_removals, index);
            _removals.Clear(); _removals.AddRange(rem);

            SplitIndex = 0;
            if (ActiveSlot >= _flavors.Count) ActiveSlot = _flavors.Count - 1;
            PruneRemovals(); // a whole-pizza removal may no longer be allowed by the remaining flavours
        }

        public void SetSplit(int index) => SplitIndex = Math.Clamp(index, 0, PizzaSplit.For(FlavorCount).Count - 1);
        /// <summary>
        /// Wraps to the first split after the last one.
        /// </summary>
        public void NextSplit() => SplitIndex = (SplitIndex + 1) % PizzaSplit.For(FlavorCount).Count;

        /// <summary>
        /// Picking the current crust again clears it, and so does picking an unknown id or null.
        /// The same rule holds for dough.
        /// </summary>
        public void SetCrust(string? id) => CrustId = id is null || id == CrustId || Crusts.All(c => c.Id != id) ? null : id;
        public void SetDough(string? id) => DoughId = id is null || id == DoughId || Doughs.All(c => c.Id != id) ? null : id;

        // The same ingredient on the same half — whole pizza counts as a half —
        // cannot be added and removed at once; the newest choice wins.
        private static bool Conflicts(Api.PizzaIngredientInput a, Api.PizzaIngredientInput b) =>
            a.IngredientId == b.IngredientId && (a.FractionIndex is { } fa && b.FractionIndex is { } fb ? fa == fb : true);

        public bool ToggleExtra(string ingredientId, int? fractionIndex)
        {
            Notice = null;
            var item = new Api.PizzaIngredientInput(FractionFor(fractionIndex), ingredientId);
            // Records compare by value, so the same ingredient on the same half toggles off here
            // before any other check.
            if (_extras.Remove(item)) return true;
            if (ExtraOptions.All(e => e.Id != ingredientId)) return false;
            // Conflicting entries are removed before the cap check, so swapping one for another at
            // the limit still succeeds.
            _extras.RemoveAll(x => Conflicts(x, item)); // the last added item is the one that counts
            if (_extras.Count >= 20) { Notice = $"Até 20 adicionais por {Line.Item}."; return false; }
            _extras.Add(item);
            return true;
        }

        public bool ToggleRemoval(string ingredientId, int? fractionIndex)
        {
            Notice = null;
            var item = new Api.PizzaIngredientInput(FractionFor(fractionIndex), ingredientId);
            if (_removals.Remove(item)) return true;
            if (!CanRemove(item)) { Notice = "Este ingrediente não pode ser retirado."; return false; }
            _removals.RemoveAll(x => Conflicts(x, item));
            // The cap is checked after conflicts are cleared. Unlike extras, reaching it leaves no
            // notice.
            if (_removals.Count >= 20) return false;
            _removals.Add(item);
            return true;
        }

        // Single flavour: the whole pizza and the half are the same thing.
        private int? FractionFor(int? index) => _flavors.Count == 1 ? null : index;

        public bool HasExtra(string ingredientId, int? fractionIndex) => _extras.Contains(new(FractionFor(fractionIndex), ingredientId));
        public bool HasRemoval(string ingredientId, int? fractionIndex) => _removals.Contains(new(FractionFor(fractionIndex), ingredientId));

        // Removable on one half where that flavour's recipe allows it; on the
        // whole pizza only where every flavour carrying it allows it.
        private bool CanRemove(Api.PizzaIngredientInput r)
        {
            if (r.FractionIndex is int i)
            {
                // A half index past the current flavours can remain after a shrink; it is refused
                // so PruneRemovals drops it.
                if (i < 0 || i >= _flavors.Count) return false;
                var f = Catalog.Flavors.FirstOrDefault(f => f.Id == _flavors[i]);
                return f?.Ingredients.FirstOrDefault(x => x.IngredientId == r.IngredientId)?.Removable ?? false;
            }
            // Only flavours that carry the ingredient count. The ingredient must be removable in
            // every one of them, and at least one must carry it, so an ingredient on no flavour is
            // refused.
            var hits = _flavors.Select(flavorId =>
            {
                if (flavorId is null) return null;
                var f = Catalog.Flavors.FirstOrDefault(f => f.Id == flavorId);
                return f?.Ingredients.FirstOrDefault(x => x.IngredientId == r.IngredientId);
            }).Where(x => x is not null).ToList();
            return hits.Count > 0 && hits.All(x => x!.Removable);
        }

        // The flavour composition is independent from the hidden extras/removals;
        // changing the pizza structure must not leave a removal that the server
        // validator would refuse with no visible "remove" button to fix it.
        private void PruneRemovals() => _removals.RemoveAll(r => !CanRemove(r));

        /// <summary>
        /// The quantity is always between 1 and 99, whatever is passed.
        /// </summary>
        public void SetQuantity(int quantity) => Quantity = Math.Clamp(quantity, 1, 99);

        public void Reset(bool keepSize = true)
        {
            _flavors.Clear(); _flavors.Add(null);
            _extras.Clear(); _removals.Clear();
            CrustId = null; DoughId = null;
            SplitIndex = 0; ActiveSlot = 0;
            Quantity = 1; Note = "";
            Notice = null;
            // The fixed combo size survives even a full reset.
            if (!keepSize && FixedSizeId is null) SizeId = null;
        }

        // --- Submission --------------------------------------------------------

        // The wire payload, or null while incomplete. Belbeza re-prices it; this is
        // only the shape — nothing here is trusted as an amount.
        public Api.PizzaInput? ToInput()
        {
            // Complete guarantees a size and no null flavour, so the null-forgiving operators
            // below hold.
            if (!Complete) return null;
            // Split has one fraction per flavour for the current count, so indexing it by flavour
            // position stays in range.
            var fractions = Split.Fractions;
            return new Api.PizzaInput(
                SizeId!,
                _flavors.Select((f, i) => new Api.PizzaFlavorInput(f!, fractions[i])).ToList(),
                CrustId,
                DoughId,
                _extras.ToList(),
                _removals.ToList());
        }

        // The same arithmetic the server runs, so the page totals in real money as
        // the cardapier configures. Confidence, never the order amount — Belbeza
        // quotes again when the sale is placed. Null while incomplete.
        public PizzaResult<Api.PizzaQuote>? Quote()
        {
            var input = ToInput();
            // The line is passed so the pricing follows the same combo context.
            return input is null ? null : PizzaPricing.Quote(Catalog, input, Line);
        }

        /// <summary>Each half's size, for <see cref="PizzaPricing.Price"/> — an uneven split must bill fractionally.</summary>
        public IReadOnlyList<int> Parts => Split.Fractions.Select(f => PizzaPricing.Fractions[f]).ToList();

        // Opens a configurator with an existing pizza — editing the one already
        // on the receipt.
        public void Load(Api.PizzaInput input)
        {
            ArgumentNullException.ThrowIfNull(input);
            Reset(false);
            // Inside a combo the fixed size wins over the loaded one.
            if (FixedSizeId is null) SizeId = input.SizeId;
            _flavors.Clear();
            _flavors.AddRange(input.Flavors.Select(f => f.FlavorId));
            // A payload with no flavours still leaves one empty slot, so the builder keeps its
            // one-slot minimum.
            if (_flavors.Count == 0) _flavors.Add(null);

            // The split is matched by its fractions, in order; the first split
            // is used when none matches.
            var splits = PizzaSplit.For(_flavors.Count);
            var wanted = input.Flavors.Select(f => f.Fraction).ToList();
            // FindIndex returns -1 when no split matches, and Max turns that into the first split.
            SplitIndex = Math.Max(0, splits.ToList().FindIndex(s => s.Fractions.SequenceEqual(wanted)));
            CrustId = input.CrustId;
            DoughId = input.DoughId;
            // Loaded extras and removals are taken as given, with no check against the catalogue;
            // Load does not prune.
            _extras.AddRange(input.Extras ?? Array.Empty<Api.PizzaIngredientInput>());
            _removals.AddRange(input.Removals ?? Array.Empty<Api.PizzaIngredientInput>());
            ActiveSlot = FirstEmpty() ?? _flavors.Count - 1;
        }
    }
}
