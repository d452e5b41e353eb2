using System;

namespace Belbeza.Core.Kitchen;

/// <summary>Constantes do módulo</summary>
public static class KitchenConst
{
    public const string Module = "kitchen";
    /// <summary>
    /// Default warning threshold, as a percentage, for the board flow.
    /// </summary>
    public const int WarnPctDefault = 75;
    public const int RecallDefault = 30;
    public const int DefaultPrep = 15;
    /// <summary>
    /// Age after which a printer entry is treated as stale.
    /// </summary>
    public static readonly TimeSpan PrinterStale = TimeSpan.FromMinutes(10);
    public const int MaxSectors = 30;

    /// <summary>Máximo de impressoras listadas por dispositivo</summary>
    public const int DeviceMaxPrinters = 40;
    /// <summary>
    /// Length limits for printer names and for claims in one request.
    /// </summary>
    public const int PrinterNameMax = 60;
    public const int ClaimMax = 20;

    /// <summary>Máximo de tentativas de uma impressão</summary>
    public const int PrintMaxAttempts = 5;

    /// <summary>
    /// Origem do pedido por extenso. Origem desconhecida aparece como veio, nunca nula
    /// </summary>
    public static string SourceLabel(string? source) => source switch
    {
        "pos" => "PDV",
        "counter" => "Balcão",
        "table" => "Mesa",
        "tab" => "Comanda",
        "pizzeria" => "Pizzaria",
        "acai" => "Açaí",
        "sorvete" => "Sorvete",
        "burger" => "Hambúrguer",
        "comandeira" => "Comandeira",
        _ => source ?? "",
    };
}

/// <summary>Configuração da cozinha</summary>
public sealed record KitchenSettings(
    int WarnPct,
    int RecallMinutes,
    int DefaultPrepMinutes,
    string? DefaultSectorId = null,
    bool PrintEnabled = true,
    string? MigratedAt = null);

/// <summary>O trio de números do fluxo do QUADRO</summary>
public sealed record KitchenBoardSettings(int WarnPct, int RecallMinutes, int DefaultPrepMinutes);

/// <summary>Seção da cozinha</summary>
public sealed record KitchenSector(string Id, string Name, string Kind, int Position, bool Active);

/// <summary>Sabor de uma pizza fracionada e a fração que ocupa</summary>
public sealed record KitchenPizzaFlavor(string Name, string Fraction);

/// <summary>Alteração de uma pizza, opcionalmente ligada a uma fração</summary>
public sealed record KitchenPizzaChange(int? FractionIndex, string Name);
