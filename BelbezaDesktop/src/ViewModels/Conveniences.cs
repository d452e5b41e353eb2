using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// What the navigator calls when a view opens and when it closes.
/// </summary>
public interface IActivatable
{
    /// <summary>
    /// Deactivated has an empty default body, so views only implement it when closing needs work.
    /// </summary>
    void Activated();
    void Deactivated() { }
}

/// <summary>
/// The keyboard cheat sheet; <see cref="Pizzeria"/> set shows the line
/// picker's keys, worded for the <see cref="Line"/> being chosen.
/// </summary>
public sealed partial class ShortcutsViewModel(AppServices s) : ObservableObject
{
    /// <summary>True when opened from the line picker; false for the
    /// global help (F1).</summary>
    public bool Pizzeria { get; init; }

    /// <summary>The line being chosen, so the title names it.</summary>
    public Belbeza.Core.Sales.ComposedLine? Line { get; init; }

    /// <summary>
    /// Açaí is checked before ice cream and burger, so a line reporting several kinds is titled by
    /// the first match; no line at all, or none of the three, falls back to the pizzeria wording.
    /// </summary>
    public string Title =>
        !Pizzeria ? "Atalhos do teclado"
        : "Atalhos " + (Line?.IsAcai ?? false ? "do Açaí"
            : Line?.IsSorvete ?? false ? "da Sorveteria"
            : Line?.IsBurger ?? false ? "da Hamburgueria"
            : "da Pizzaria");

    /// <summary>
    /// Keys is the match key for the relabelled lists, so it must stay unique within PizzeriaItems.
    /// </summary>
    public sealed record Item(string Keys, string Label);

    /// <summary>The global keys — always available.</summary>
    public static IReadOnlyList<Item> All { get; } =
    [
        new("F1", "Mostrar os atalhos"),
        new("F2", "Nova venda"),
        new("F3", "Buscar produto"),
        new("F4", "Cliente (CPF na nota)"),
        new("F6", "Quantidade do item marcado no cupom (sem marcado, do último)"),
        new("F9", "Desconto no item (pelo nº do cupom) · no pagamento, desconto no total"),
        new("F10", "Cancelar item (pelo nº do cupom)"),
        new("F12", "Cobrar · finalizar a venda"),
        new("F11", "Lançar em mesa/comanda (em vez de cobrar)"),
        new("Ctrl + Del", "Cancelar a venda"),
        new("Alt + 1 a 5", "Dinheiro, PIX, Débito, Crédito, Fiado"),
        new("3 * código", "Lançar 3 unidades de uma vez (também 0,100X código = 0,100 kg)"),
        new("10,20 / código", "Lançar R$ 10,20 do produto (a quantidade sai do preço)"),
        new("Alt + M", "Ir para o PDV · voltar ao menu do BELBEZA"),
        new("Ctrl + Shift + F", "PDV ou Mesas em tela cheia · sair da tela cheia"),
        new("Esc", "Voltar / fechar a janela"),
    ];

    /// <summary>
    /// Within the picker F8 cancels an item and F10 also charges, unlike the global keys.
    /// </summary>
    public static IReadOnlyList<Item> PizzeriaItems { get; } =
    [
        new("F1", "Mostrar os atalhos"),
        new("1 a 4", "Tamanho (Broto, Média, Grande, Família…) · Ctrl + 1 a 4 a qualquer hora"),
        new("F2", "Sabores"),
        new("nº do sabor", "Na aba Sabores: escolhe o sabor pelo número do quadro (ex.: 12)"),
        new("F3", "Borda"),
        new("F4", "Massa"),
        new("F5", "+ Ingredientes (adicionais e retirar)"),
        new("F6", "Combos"),
        new("F7", "Bebidas e outros produtos"),
        new("+  /  −", "Quantidade de pizzas iguais"),
        new("Enter", "Adicionar ao pedido"),
        new("F9", "Desconto no item (pelo nº do cupom) · no pagamento, desconto no total"),
        new("F8", "Cancelar item (pelo nº do cupom)"),
        new("F10 ou F12", "Cobrar · finalizar a venda"),
        new("Ctrl + Del", "Cancelar a venda"),
        new("Alt + 1 a 5", "No pagamento: Dinheiro, PIX, Débito, Crédito, Fiado"),
        new("Ctrl + Shift + F", "Tela cheia · sair da tela cheia"),
        new("Esc", "Voltar um passo / fechar a janela"),
    ];

    /// <summary>
    /// Built from the pizzeria list so key order and unchanged entries stay in step; a relabel
    /// matches only when Keys equals the pizzeria text exactly, spacing included, otherwise the
    /// pizzeria label shows.
    /// </summary>
    public static IReadOnlyList<Item> AcaiItems { get; } =
        PizzeriaItems.Select(i => i.Keys switch
        {
            "1 a 4" => i with { Label = "Copo (300 ml, 500 ml, 700 ml, 1 L…) · Ctrl + 1 a 4 a qualquer hora" },
            "F3" => i with { Label = "Calda" },
            "F4" => i with { Label = "Base" },
            "+  /  −" => i with { Label = "Quantidade de copos iguais" },
            _ => i,
        }).ToList();

    public static IReadOnlyList<Item> SorveteItems { get; } =
        PizzeriaItems.Select(i => i.Keys switch
        {
            "1 a 4" => i with { Label = "Tamanho (1 bola, 2 bolas, 3 bolas, pote…) · Ctrl + 1 a 4 a qualquer hora" },
            "F3" => i with { Label = "Calda" },
            "F4" => i with { Label = "Recipiente" },
            "+  /  −" => i with { Label = "Quantidade de sorvetes iguais" },
            _ => i,
        }).ToList();

    public static IReadOnlyList<Item> BurgerItems { get; } =
        PizzeriaItems.Select(i => i.Keys switch
        {
            "1 a 4" => i with { Label = "Tamanho (Simples, Duplo, Triplo…) · Ctrl + 1 a 4 a qualquer hora" },
            "F3" => i with { Label = "Molho" },
            "F4" => i with { Label = "Pão" },
            "+  /  −" => i with { Label = "Quantidade de hambúrgueres iguais" },
            _ => i,
        }).ToList();

    /// <summary>
    /// Must test kinds in the same order as Title so the list and its heading always name the same
    /// line.
    /// </summary>
    public IReadOnlyList<Item> Items =>
        !Pizzeria ? All
        : Line?.IsAcai ?? false ? AcaiItems
        : Line?.IsSorvete ?? false ? SorveteItems
        : Line?.IsBurger ?? false ? BurgerItems
        : PizzeriaItems;

    /// <summary>
    /// Closes through the services rather than the window, so the same command serves either list.
    /// </summary>
    [RelayCommand]
    private void Close() => s.CloseDialog();
}

/// <summary>
/// A placeholder page: a title and a description of what is to come.
/// </summary>
public sealed class ComingSoonViewModel(string title, string description)
{
    public string Title { get; } = title;
    public string Description { get; } = description;
}

/// <summary>
/// A page the role may not use: names what is needed and offers the way back.
/// </summary>
public sealed partial class AccessDeniedViewModel : ObservableObject
{
    private readonly Action back;

    public AccessDeniedViewModel(Route route, Action back)
    {
        // The callback is kept rather than invoked, so going back happens only when the Back
        // command runs.
        this.back = back;
        Route = route;
        // Text is fixed at construction; a later change of section rules doesn't reach an open
        // page.
        Text = Sections.DeniedText(route);
    }

    public Route Route { get; }
    public string Text { get; }

    [RelayCommand]
    private void Back() => back();
}

/// <summary>
/// What a page does when the server refuses: the user gets "acesso negado"
/// with what the role is missing, and the refusal is reported.
/// </summary>
public static class Denied
{
    /// <summary>
    /// The message for the page, or <see langword="null"/> when the refusal
    /// wasn't a 403 (the page words those its own way).
    /// </summary>
    public static string? Of(AppServices s, Belbeza.Core.Api.ApiException e, Route route)
    {
        // Only a 403 is reported and worded here; any other refusal returns null without
        // reporting, leaving the page to handle it.
        if (!e.Forbidden) return null;
        s.ReportForbidden();
        // The prefix sits in front of the same section text the access-denied page shows alone.
        return "Acesso negado. " + Sections.DeniedText(route);
    }
}
