using System.Text;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub;

/// <summary>
/// Staff entry; Access and Policies may be null, which Level treats as no access.
/// </summary>
public sealed record HubRosterMember(
    string UserId, string Name, string Email, string Login, string Role, string Status,
    HubPasswordHash PdvPassword, HubPasswordHash LoginPassword,
    IReadOnlyDictionary<string, ModuleAccess>? Access,
    IReadOnlyDictionary<string, int>? Policies)
{
    // the caller's level for [module]; none for an unknown module or a missing ACL
    public int Level(string module) => Access?.TryGetValue(module, out var a) == true ? a.Level : 0;

    // keeps personal data and password hashes out of ToString
    private bool PrintMembers(StringBuilder builder)
    {
        // UserId and Role only, so log lines can still be matched to a member.
        builder.Append("UserId = ").Append(UserId).Append(", Role = ").Append(Role);
        return true;
    }
}
