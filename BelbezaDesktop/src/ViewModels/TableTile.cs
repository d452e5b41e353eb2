using System.Globalization;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Um cartão de mesa, já formatado para a tela: rótulo, status, associação e valor.</summary>
public sealed record TableTile(TableSummary S, DateTimeOffset Now, int IdleMinutes, TableWords Words)
{
    public string Id => S.Id;
    public string Number => S.TableNumber.ToString(CultureInfo.InvariantCulture);
    public string Status => S.Status;

    /// <summary>
    /// O texto do selo. "Fechada"/"Closed" lê como estado, mas aqui quer dizer "falta pagar", então
    /// a mesa fechada mostra "Pagar"; os demais status usam o rótulo padrão.
    /// </summary>
    public string StatusLabel => S.Status == "closed"
        ? "Pagar"
        : Tables.StatusLabel(S.Status);

    /// <summary>
    /// A null Individual counts as not individual.
    /// </summary>
    public string People => PeopleText(S.Individual, S.People);

    /// <summary>"individual", "1 pessoa" ou "N pessoas": o cartão e a conta aberta dizem igual.</summary>
    public static string PeopleText(bool? individual, int people) => individual == true
        ? "individual"
        : (people == 1 ? "1 pessoa" : $"{people} pessoas");

    public string Label => Words.One + " " + Number;

    /// <summary>A mesa está virada numa só comanda com mais gente?</summary>
    public string? LinkText
    {
        get
        {
            // A link to another table takes precedence over the tab count, so both are never
            // shown.
            if (S.Link is { } link) return $"Mesa {link.TableNumber}";
            // A missing tab count counts as zero, and zero or negative hides the text.
            var n = S.LinkedTabs ?? 0;
            if (n <= 0) return null;
            return n == 1 ? "1 comanda" : $"{n} comandas";
        }
    }

    /// <summary>
    /// A zero or negative amount shows "sem itens" instead of a value.
    /// </summary>
    public string Due => S.DueCents > 0 ? Money.Brl(S.DueCents) : "sem itens";

    public string Opened => Tables.Duration(Tables.MinutesSince(S.OpenedAt, Now));
    /// <summary>
    /// An empty name becomes null, the same as a missing one.
    /// </summary>
    public string? CustomerName => string.IsNullOrEmpty(S.CustomerName) ? null : S.CustomerName;

    /// <summary>A mesa está aberta há tempo demais sem nada novo pedido?</summary>
    public bool Idle => IdleMinutes > 0 && S.Status == "open"
        && Tables.MinutesSince(S.LastItemAt ?? S.OpenedAt, Now) >= IdleMinutes;

    /// <summary>
    /// Measures from the last item, or from opening when nothing was ordered, the same base Idle
    /// uses. The text is built even when Idle is false.
    /// </summary>
    public string IdleText => "ociosa " +
        Tables.Duration(Tables.MinutesSince(S.LastItemAt ?? S.OpenedAt, Now));
}
