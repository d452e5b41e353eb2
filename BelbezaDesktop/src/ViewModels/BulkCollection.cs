using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// A list that swaps all its items at once: one Reset notice instead of one per item, so a
/// search or a page of thousands of rows redraws the list a single time.
/// </summary>
public sealed class BulkCollection<T> : ObservableCollection<T>
{
    public void ReplaceAll(IEnumerable<T> items)
    {
        CheckReentrancy();
        // Read before clearing, so a source that reads this list still sees the old items.
        var list = items.ToList();
        Items.Clear();
        foreach (var item in list) Items.Add(item);
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
