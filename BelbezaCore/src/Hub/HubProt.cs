using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>Beacon wire protocol + JSON DTOs shared by the BridgeHub server and clients. Lean: POS needs 4 fields from POST /me, parsed with JsonElement (no nested-type graph - hard platform rule).</summary>
public static class HubProt
{
    /// <summary>
    /// Clients probe this port for the beacon, and the beacon reply itself carries the API base
    /// with its own port. So changing this value breaks discovery between builds that disagree on
    /// it, even when the HTTP API address stays valid.
    /// </summary>
    public const int Port = 8967;
    /// <summary>GET beacon reply, announcement half. Full form: "TUPIHUB <apiBase> <hubName>": apiBase is "http://ip:port" - version, roster and company info all on that one HTTP API. The legacy bare "TUPIHUB <hubName>" is still accepted.</summary>
    public const string BeaconMagic = "TUPIHUB";
}
