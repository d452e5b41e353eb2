namespace Belbeza.Core.Api;

/// <summary>Uma das posições da comandeira.</summary>
public sealed record ComandeiraItem(int Position, string Label);

/// <summary>
/// O que a comandeira usa ao abrir uma mesa nova: reinício diário da numeração,
/// as posições, se podem ser editadas, o próximo número e as opções de impressão
/// e de caixa.
/// </summary>
public sealed record ComandeiraConfig(
    bool DailyReset,
    IReadOnlyList<ComandeiraItem> Items,
    bool CanEditItems,
    // Próximo número a ser usado, já calculado pelo servidor.
    int? NextNumber,
    // Imprimir o cabeçalho da loja nos comprovantes.
    bool PrintLogo = true,
    bool RequireOpenCash = true,
    bool ResetOnCashClose = false,
    string? Numbering = null);
