using Belbeza.Core.Kitchen.Network;

namespace Belbeza.Core.Hub;

/// <summary>The daemon's net-printer registry on its own database.
/// The desktop keeps it in ITS db's meta — two files, same row, which was the
/// sharing to avoid. This store is the daemon's
/// half of the split: the hub row on the tablet is the other, and for now
/// neither reads the other (printing.php recomputes the jobs the
/// tablet already owns).</summary>
public sealed class HubDbNetPrinterStore(HubDb db) : INetPrinterStore
{
    /// <summary>
    /// Meta key on the daemon's own database; it is only read and written as a whole JSON document.
    /// </summary>
    public const string Key = "kitchen_net_printers";
    public string? Load() => db.Meta(Key);
    public void Save(string json) => db.SetMeta(Key, json);
}
