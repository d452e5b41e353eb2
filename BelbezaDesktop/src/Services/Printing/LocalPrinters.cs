using System.IO;
using System.ComponentModel;
using System.Printing;
using Belbeza.Core.Printing;

namespace Belbeza.Desktop.Services.Printing;

/// <summary>Printers the computer is actually connected to, found on demand.</summary>
public static class LocalPrinters
{
    public static async Task<List<FoundPrinter>> ScanAsync()
    {
        var found = new List<FoundPrinter>();

        // USB bill printers, and what they say they are.
        foreach (var d in Safe(() => PrinterNative.Interfaces(PrinterNative.UsbPrintInterface)))
        {
            var (vid, pid) = PrinterNative.VidPid(d.InterfacePath);
            var id1284 = Safe(() => PrinterNative.Read1284(d.InterfacePath!));
            var model = PrinterModels.Match(vid, pid, id1284 ?? d.FriendlyName);
            string? serial = null;

            if (model is null && PrinterModels.ShouldAskEscPos(id1284))
            {
                // The 1284 id is borrowed or stripped, so ask the firmware.
                var asked = Safe(() => PrinterNative.AskUsb(d.InterfacePath!, 0x43));
                if (asked is not null)
                {
                    serial = asked.Trim();
                    // The second query result and the serial are joined into one text for
                    // matching; a failed second query becomes null, which concatenates as empty.
                    model = PrinterModels.Match(vid, pid, Safe(() => PrinterNative.AskUsb(d.InterfacePath!, 0x42)) + " " + serial);
                }
            }

            if (model is null) continue;

            // A serial the firmware reported takes precedence as the name, then the 1284 maker and
            // model, then the catalogue name.
            var name = !string.IsNullOrWhiteSpace(serial)
                ? serial
                : Describe(id1284) ?? model.DisplayName;
            found.Add(new FoundPrinter(new PrinterTarget(PrinterLink.Usb, d.InterfacePath!, UsbKey(d.InterfacePath!)),
                model, name, true, null, true));
        }

        // Serial bill printers, by the manufacturers that actually make them.
        foreach (var c in Safe(() => PrinterNative.Interfaces(PrinterNative.ComPortInterface, present: true)))
        {
            var port = c.PortName;
            // Ports without a name cannot be opened, so they are skipped.
            if (port is null or not { Length: > 0 }) continue;
            // The first hardware id carries the vid and pid; the instance id is used when there
            // are no hardware ids.
            var (vid, pid) = PrinterNative.VidPid(c.HardwareIds.Count > 0 ? c.HardwareIds[0] : c.InstanceId);
            var model = PrinterModels.Match(vid, pid, c.FriendlyName);
            if (model is null) continue;
            found.Add(new FoundPrinter(new PrinterTarget(PrinterLink.Com, port, c.InstanceId),
                model, c.FriendlyName ?? port, true, null, true));
        }

        // Installed queues. A queue is listed even when the printer is off:
        // the spooler keeps the job until it comes back.
        var reach = PrinterReach.Shared;
        foreach (var p in Safe(PrinterNative.SpoolerPrinters))
        {
            if (PrinterPresence.IsVirtual(p)) continue;
            var model = PrinterModels.Match(null, null, p.Name + " " + p.Driver);
            if (model is null) continue;

            // Queues are awaited one at a time, so a slow queue delays the whole scan.
            var online = await reach.QueueOnlineAsync(p).ConfigureAwait(false);
            found.Add(new FoundPrinter(new PrinterTarget(PrinterLink.Spooler, p.Name),
                model, p.Name, online, online ? null : reach.OfflineReason(p), online));
        }

        // Last resort: a TM-T20 whose printer interface Windows has not bound,
        // so the spooler cannot reach it yet.
        if (!found.Any(f => f.Model == PrinterModels.EpsonT20XII))
        {
            foreach (var d in Safe(PrinterNative.UsbDevices))
            {
                var (vid, pid) = PrinterNative.VidPid(d.InstanceId);
                if (vid != 0x04B8 || pid != 0x0202) continue;
                found.Add(new FoundPrinter(new PrinterTarget(PrinterLink.Usb, d.InstanceId, UsbKey(d.InstanceId)),
                    PrinterModels.EpsonT20XII, "Epson TM-T20X II", false,
                    "Conectada, mas aguardando o driver Epson (APD 6) ou a USB em \"classe impressora\".",
                    true));
                // One placeholder entry is enough, even when several matching devices are
                // attached.
                break;
            }
        }

        return found;
    }

    /// <summary>The part of a USB instance id that survives a change of hub
    /// port.</summary>
    public static string UsbKey(string pathOrInstance)
    {
        var id = pathOrInstance.ToLowerInvariant().Replace('\\', '#');
        var vid = id.IndexOf("vid_", StringComparison.Ordinal);
        // With no "vid_" there is nothing location-independent to cut out, so the whole lowered id
        // serves as the key.
        if (vid < 0) return id;

        // The interface path ends in "#{class guid}..."; cutting there keeps
        // "vid_...&pid_...#serial". Example: "USB\VID_04B8&PID_0202\ABC" becomes
        // "vid_04b8&pid_0202#abc", with no guid part to cut.
        var serialEnd = id.IndexOf("#{", vid, StringComparison.Ordinal);
        return serialEnd > vid ? id[vid..serialEnd] : id[vid..];
    }

    /// <summary>The device-interface path of a previously found USB printer,
    /// re-resolved now: it is looked up by the location-independent part of
    /// the instance id, then by the literal path.</summary>
    public static string? ResolveUsb(PrinterTarget t)
    {
        var ids = Safe(() => PrinterNative.Interfaces(PrinterNative.UsbPrintInterface))
                  .Where(d => d.InterfacePath is not null)
                  .ToList();
        // The key match goes first, so a printer moved to another hub port is still found; the
        // literal path is only a fallback for targets saved without a key.
        var hit = ids.FirstOrDefault(d => t.Key is not null && UsbKey(d.InterfacePath!) == t.Key)
               ?? ids.FirstOrDefault(d => string.Equals(d.InterfacePath, t.Address, StringComparison.OrdinalIgnoreCase));
        if (hit is not null) return hit.InterfacePath;

        // The serial is gone though the model is known: any port of that
        // model will do, because both printers behind it match.
        var vp = t.Key?.Split('#')[0]; // vid_XXXX&pid_XXXX
        return vp is null ? null : ids.FirstOrDefault(d => UsbKey(d.InterfacePath!).StartsWith(vp, StringComparison.Ordinal))?.InterfacePath;
    }

    /// <summary>The COM port a serial printer is plugged into right now.</summary>
    public static string? ResolveCom(PrinterTarget t)
    {
        var ports = Safe(() => PrinterNative.Interfaces(PrinterNative.ComPortInterface, present: true));
        // The instance id match goes first so the port survives a COM renumbering; the port name
        // is used only when the id no longer matches.
        return ports.FirstOrDefault(d => t.Key is not null && string.Equals(d.InstanceId, t.Key, StringComparison.OrdinalIgnoreCase))?.PortName
               ?? ports.FirstOrDefault(d => string.Equals(d.PortName, t.Address, StringComparison.OrdinalIgnoreCase))?.PortName;
    }

    static string? Describe(string? id1284)
    {
        if (id1284 is null) return null;
        // MFG and MDL are joined, and either may be missing; when both are, the trimmed result is
        // empty and null is returned.
        var mdl = (Field(id1284, "MFG", "MANUFACTURER") + " " + Field(id1284, "MDL", "MODEL")).Trim();
        return mdl.Length > 0 ? mdl : null;
    }

    /// <summary>A sweep must never fail, but neither may it swallow real bugs:
    /// only the OS faults a half-disconnected port can legitimately throw.</summary>
    static T Safe<T>(Func<T> f) where T : new()
    {
        // Any other exception type propagates. A caught one turns into an empty result, so a
        // vanished device drops out of the sweep instead of aborting it.
        try { return f(); }
        catch (Exception e) when (e is Win32Exception or PrintSystemException or InvalidOperationException
                                       or UnauthorizedAccessException or IOException) { return new T(); }
    }

    /// <summary>
    /// This overload is picked for string results, because string has no parameterless constructor
    /// for Safe&lt;T&gt;; a failed read yields null instead of an empty value.
    /// </summary>
    static string? Safe(Func<string?> f)
    {
        try { return f(); }
        catch (Exception e) when (e is Win32Exception or IOException or UnauthorizedAccessException) { return null; }
    }

    static string? Field(string id1284, params string[] names)
        => id1284.Split(';').Select(p => p.Split(':', 2))
           .Where(p => p.Length == 2 && names.Any(n => p[0].Trim().Equals(n, StringComparison.OrdinalIgnoreCase)))
           .Select(p => p[1].Trim()).FirstOrDefault();
}
