using System.Text;

namespace Belbeza.Core.Hub;

/// <summary>
/// Device entry in a shop's roster; Modules is null when no module list was given.
/// </summary>
public sealed record HubRosterDevice(
    string Id, string Kind, string Name, string Status, bool Hub, bool Entitled,
    string PublicKey, string SecretHash, IReadOnlyList<string>? Modules = null)
{
    // keeps the name, the key material and the secret hash out of ToString
    private bool PrintMembers(StringBuilder builder)
    {
        // Only these five members reach ToString; any member added later stays hidden until
        // appended here.
        builder.Append("Id = ").Append(Id).Append(", Kind = ").Append(Kind).Append(", Status = ").Append(Status)
            .Append(", Hub = ").Append(this.Hub).Append(", Entitled = ").Append(Entitled);
        return true;
    }
}
