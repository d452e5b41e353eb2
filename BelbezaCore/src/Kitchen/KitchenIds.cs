using System.Security.Cryptography;
using System.Text;

namespace Belbeza.Core.Kitchen;

///<summary>
///Deterministic ids for cloud rows that have no cloud id of their own:
///the same input text always gives the same id, so two terminals writing
///the same order agree on what row each is. Do not change the text these
///hash — the ids depend on it.
///</summary>
public static class KitchenIds
{
    ///<summary>
    ///UUID-shaped id from the MD5 of the text's UTF-8 bytes, with the
    ///version and variant nibbles set.
    ///</summary>
    public static string UuidOf(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        // Produces 32 lowercase hex characters, the 16 MD5 bytes.
        var h = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        // Maps h[16] mod 4 onto 8, 9, a or b, the RFC 4122 variant, e.g. 'e' (14) gives 'a'.
        var variant = "89ab"[Convert.ToInt32(h[16].ToString(), 16) % 4];
        // Position 12 becomes '8', the version nibble. The rest of the hash is kept.
        var hex = h[..12] + "8" + h.Substring(13, 3) + variant + h[17..];
        // Splits into the 8-4-4-4-12 groups of the UUID text form.
        return hex[..8] + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4) + "-" + hex.Substring(16, 4) + "-" + hex[20..];
    }

    ///<summary>One kitchen order per launch.</summary>
    public static string Order(string source, string launchKey) =>
        UuidOf("belbeza.kitchen/order/" + source + "/" + launchKey);

    ///<summary>One row per (order, label, sector).</summary>
    public static string Item(string orderId, string key, string sectorId) =>
        UuidOf($"belbeza.kitchen/item/{orderId}/{key}/{sectorId}");

    ///<summary>A parent job row: one row per (order, kind, tag, sector,
    ///printer) — a second printer is not a duplicate.</summary>
    public static string Job(string orderId, string kind, string tag, string sectorId, string printerId) =>
        UuidOf($"belbeza.kitchen/job/{orderId}/{kind}/{tag ?? ""}/{sectorId}/{printerId}");

    /// <summary>
    /// The device id is lowercased so case variants give the same printer id. The localKey is
    /// hashed as given.
    /// </summary>
    public static string Printer(string deviceId, string localKey) =>
        UuidOf("belbeza.kitchen/printer/" + deviceId.ToLowerInvariant() + "/" + localKey);
}
