using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Belbeza.Core.Data;
using Belbeza.Desktop.ViewModels;
using SysKey = System.Windows.Input.Key;

namespace Belbeza.Desktop.Views;

public partial class TableLaunchView : UserControl
{
    public TableLaunchView()
    {
        InitializeComponent();
    }

    // Colunas da grade baseadas na largura REAL (mesma técnica do TablesView), em vez de
    // UniformGrid + Columns por DataContext, que não refluía no resize quando o tamanho
    // da janela já havia propagado antes da aba montar esta view.
    public static readonly DependencyProperty TileColumnsProperty =
        DependencyProperty.Register(nameof(TileColumns), typeof(int), typeof(TableLaunchView),
            new PropertyMetadata(6));

    public int TileColumns
    {
        get => (int)GetValue(TileColumnsProperty);
        set => SetValue(TileColumnsProperty, value);
    }

    // Largura mínima de um tile: o XAML já o esticaria p/ preencher as colunas.
    private const double MinTile = 150;
    // Altura de uma linha de tiles, com margem.
    public const double TileHeight = 52;
    // Duas linhas inteiras visíveis; uma terceira já aparecia cortada e parecia um bug.
    public const double TilesMaxHeight = 106;

    private void Tiles_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (!e.WidthChanged || e.NewSize.Width <= 0) return;
        // One extra column beyond what fits at MinTile, clamped to 4..9; e.g. 700px gives
        // floor(4.67)+1 = 5 columns, 1500px gives 11, capped at 9.
        int cols = Math.Clamp((int)Math.Floor(e.NewSize.Width / MinTile) + 1, 4, 9);
        // Assigning only on change avoids re-running layout for every resize that lands on the
        // same count.
        if (TileColumns != cols) TileColumns = cols;
    }

    private TableLaunchViewModel? Vm => DataContext as TableLaunchViewModel;

    private void OnLoaded(object sender, RoutedEventArgs e) => ViewHelpers.FocusLater(Search);

    /// <summary>
    /// async void is required for an event handler; Handled must be set before the await, or the
    /// Enter key would route on before the query finishes.
    /// </summary>
    private async void Search_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        var vm = Vm;
        if (vm is null) return;
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
            await vm.SubmitQueryAsync();
            return;
        }
        // Navegação suave: desce da busca p/ a lista de resultados. Só a seta para
        // baixo, para não brigar com a edição de texto pelo cursor lateral.
        if (e.Key == Key.Down && ResultsList.Items.Count > 0)
        {
            e.Handled = true;
            // Selecting index 0 before focusing keeps the selection even when the container is not
            // generated yet and the focus call is skipped.
            ResultsList.SelectedIndex = 0;
            (ResultsList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
        }
    }

    private void Results_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => AddSelected();

    private void Results_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        e.Handled = true;
        AddSelected();
    }

    private void AddSelected()
    {
        if (ResultsList.SelectedItem is not LocalProduct p || Vm is not { } vm) return;
        vm.AddCommand.Execute(p);
        // Clearing the selection lets the same product be added again by clicking it without first
        // selecting another item.
        ResultsList.SelectedItem = null;
        ViewHelpers.FocusLater(Search);
    }
}
