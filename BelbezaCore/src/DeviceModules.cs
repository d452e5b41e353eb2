using System;
using System.Collections.Generic;
using System.Linq;

namespace Belbeza.Core;

/// <summary>
/// Per-machine module exclusion.
///
/// A company subscribes to modules; each computer uses a subset. The
/// subscription is never widened by a device list: "Effective" takes the
/// intersection for the modules a device may choose, and keeps every other
/// (administrative) module the company has as it is.
///
/// The rule lives in one place so that the backend and the client cannot decide
/// differently.
/// </summary>
public static class DeviceModules
{
    /// Error code the backend returns when a module is off on this device.
    public const string DisabledCode = "module_disabled_on_device";

    public const string DisabledMessage =
        "Este módulo está desligado neste computador. O administrador pode liberar no painel, em PDVs.";

    /// <summary>May a device opt in or out of this module?</summary>
    public static bool IsChoosable(string module) => Choosable.Contains(module);

    public static readonly IReadOnlySet<string> Choosable = new HashSet<string>(StringComparer.Ordinal)
    {
        // sales
        "cash", "pos", "pizzeria", "acai", "sorveteria", "hamburgueria", "sales", "tables", "tabs", "comandeira", "kitchen", "quotes",
        // customers
        "promotions", "customers",
        // inventory
        "suppliers", "inventory",
        // control
        "finance", "reports", "scales",
    };

    /// <summary>
    /// What the client should actually show on this machine: the company's
    /// subscription, narrowed by the device's list. Administrative modules
    /// survive the intersection only when the company has them.
    ///
    /// A null <paramref name="device"/> returns the subscription unchanged:
    /// "not informed" must never read as "none".
    /// </summary>
    public static IReadOnlyList<string>? Effective(IReadOnlyList<string>? company, IReadOnlyList<string>? device)
    {
        if (device is null) return company;
        if (company is null) return device;

        var allowed = new HashSet<string>(device, StringComparer.Ordinal);
        return company.Where(m => !IsChoosable(m) || allowed.Contains(m)).ToList();
    }

    /// <summary>
    /// Is <paramref name="module"/> allowed to run at this machine by its list alone?
    /// A missing list allows everything, and modules a device cannot choose are
    /// always allowed; a choosable module must be on the list.
    /// </summary>
    public static bool Allows(IReadOnlyList<string>? device, string module) =>
        device is null || !IsChoosable(module) || device.Contains(module, StringComparer.Ordinal);

    /// <summary>
    /// True when the company has the choosable module (or its list is unknown)
    /// but this device's list leaves it out.
    /// </summary>
    public static bool ExcludedHere(IReadOnlyList<string>? company, IReadOnlyList<string>? device, string module) =>
        device is not null && IsChoosable(module) &&
        (company is null || company.Contains(module, StringComparer.Ordinal)) &&
        !device.Contains(module, StringComparer.Ordinal);
}
