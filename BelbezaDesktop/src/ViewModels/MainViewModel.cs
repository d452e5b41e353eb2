using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// A janela: o pareamento, o login do operador ou o shell, conforme o estado dos serviços. Nada chama
/// de volta depois do login ou da saída: a tela segue o operador de <see cref="AppServices"/>.
/// </summary>
public sealed partial class MainViewModel : ObservableObject
{
    public MainViewModel(AppServices services)
    {
        Services = services;
        Services.PropertyChanged += OnServicesChanged;
        Update();
    }

    public AppServices Services { get; }

    [ObservableProperty]
    public partial object? Screen { get; private set; }

    void OnServicesChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AppServices.Operator)) Update();
    }

    void Update()
    {
        var step = !Services.Identity.IsPaired ? typeof(PairingViewModel)
            : Services.Operator is null ? typeof(OperatorLoginViewModel)
            : typeof(ShellViewModel);
        // Só a troca de etapa monta uma tela nova; a que sai é descartada.
        if (Screen?.GetType() == step) return;
        var old = Screen;
        Screen = step == typeof(PairingViewModel) ? new PairingViewModel(Services, Update)
            : step == typeof(OperatorLoginViewModel) ? new OperatorLoginViewModel(Services)
            : new ShellViewModel(Services);
        (old as IDisposable)?.Dispose();
    }
}
