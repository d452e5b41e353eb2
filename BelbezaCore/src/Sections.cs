using Belbeza.Core.Api;

namespace Belbeza.Core;

/// <summary>
/// Symmetry between route and permission: every client consults the same
/// table, so the same user sees the same screens on any device.
/// </summary>
public static class Sections
{
    /// <summary>Marker for a route reserved to managers and to whoever may
    ///    configure printers; it is not a contract module.</summary>
    public const string ManagerOnly = "@manager";

    /// <summary>
    /// Contract module that authorises <paramref name="route"/>, or null when it
    /// doesn't depend on one. Printers answers with <see cref="ManagerOnly"/>.
    /// </summary>
    public static string? ModuleOf(Route route) => route switch
    {
        Route.Home => "dashboard",
        Route.Sales => "sales",
        Route.Quotes => "quotes",
        Route.Cash => "cash",
        Route.Customers => "customers",
        Route.Suppliers => "suppliers",
        Route.Inventory => "inventory",
        Route.Finance => "finance",
        Route.Reports => "reports",
        Route.Printers => ManagerOnly,
        Route.Pdv => "pos",
        Route.Promotions => "promotions",
        Route.Tables => "tables",
        Route.Tabs => "tabs",
        Route.Scales => "scales",
        Route.Comandeira => "comandeira",
        Route.Pizzeria => "pizzeria",
        Route.Kitchen => "kitchen",
        Route.Acai => "acai",
        Route.Sorveteria => "sorveteria",
        Route.Hamburgueria => "hamburgueria",
        _ => null,
    };

    public static string Title(Route route) => route switch
    {
        Route.Home => "Início",
        Route.Sales => "Vendas",
        Route.Quotes => "Orçamentos",
        Route.Cash => "Caixa",
        Route.Customers => "Clientes",
        Route.Suppliers => "Fornecedores",
        Route.Inventory => "Estoque",
 		Route.Finance => "Financeiro",
        Route.Reports => "Relatórios",
        Route.Printers => "Impressoras",
        Route.Settings => "Ajustes",
        Route.Pdv => "PDV",
        Route.Promotions => "Promoções",
        Route.Tables => "Mesas",
        Route.Tabs => "Comandas",
        Route.Scales => "Balanças",
        Route.Comandeira => "Comandeira",
        Route.Pizzeria => "Pizzaria",
        Route.Acai => "Açaí",
        Route.Sorveteria => "Sorveteria",
        Route.Hamburgueria => "Hamburgueria",
        Route.Kitchen => "Cozinha",

        _ => route.ToString(),
    };

    /// <summary>
    /// Module-based check, applicable to any client. Settings is always
    /// available. Routes with no declared contract module are reachable by
    /// everyone. The Printers route is open to managers and to whoever may
    /// configure printers.
    /// </summary>
    public static bool CanOpen(MeInfo? me, Route route)
    {
        if (route == Route.Settings) return true;
        if (me is null) return false;
        if (route == Route.Scales) return me.CanSeeScale;
        if (route == Route.Comandeira)
            return me.HasModule("comandeira") && me.Level("comandeira") >= 1;
        if (route == Route.Pizzeria)
            return me.HasModule("pizzeria") && me.CanSell;
        if (route == Route.Acai)
            return me.HasModule("acai") && me.CanSell;
        if (route == Route.Sorveteria)
            return me.HasModule("sorveteria") && me.CanSell;
        if (route == Route.Hamburgueria)
            return me.HasModule("hamburgueria") && me.CanSell;
        if (route == Route.Kitchen)
            return me.HasModule("kitchen") && me.Level("kitchen") >= 1;

        if (ModuleOf(route) is not { } module) return true;

        // Printers is an exception, not a module.
        if (module == ManagerOnly) return me.IsManager || CanConfigurePrinter(me);

        // The level must allow it, and the module must not be turned off here.
        return me.Level(module) >= 1 && (me.EffectiveModules is null || me.HasModule(module));
    }

    /// <summary>
    /// Managing the hub is part of administration: a manager always gets in,
    /// and so does anyone with devices level 3 or more.
    /// </summary>
    public static bool CanManageHub(MeInfo? me) =>
        me is not null && (me.IsManager || me.Level("devices") >= 3);

    /// <summary>
    /// Printer configuration specifically: the administrator, or anyone with
    /// devices level 3 or more.
    /// </summary>
    public static bool CanConfigurePrinter(MeInfo? me) =>
        me is not null && (me.IsAdmin || me.Level("devices") >= 3);

    /// <summary>
    /// Whether a route may be opened from the status area: only Printers and
    /// Scales, and only for whoever may configure them.
    /// </summary>
    public static bool CanOpenFromStatus(MeInfo? me, Route route) => route switch
    {
        Route.Printers => CanConfigurePrinter(me) && CanOpen(me, Route.Printers),
        Route.Scales => me is not null && CanOpen(me, Route.Scales) && (me.IsAdmin || me.CanConfigureScale),
        _ => false,
    };

    /// <summary>
    /// Notice shown when a section the user was on is no longer allowed.
    /// </summary>
    public static string ClosedNotice(Route route) =>
        Title(route) + " foi desativado para este usuário ou para a loja. A tela foi fechada.";

    /// <summary>
    /// Specific when this machine is the reason for the closing: the module is
    /// turned off on this device.
    /// </summary>
    public static string ClosedNotice(MeInfo? me, Route route)
    {
        var module = ModuleOf(route);
        return me is not null && module is not null && module != ManagerOnly && me.ExcludedOnDevice(module)
            ? Title(route) + " foi desligado neste computador. A tela foi fechada."
            : ClosedNotice(route);
    }

    /// <summary>
    /// Text shown when the user may not open the section.
    /// </summary>
    public static string DeniedText(Route route) =>
        $"Seu usuário não tem permissão para acessar {Title(route)}. Peça ao administrador em Usuários, no painel.";
}
