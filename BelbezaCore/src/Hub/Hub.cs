/*
 * Declares immutable data records for hub login, current-user, device and ping data; the login
 * result repeats the current-user record's user, role, company, access and policy fields and adds
 * a token.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json.Serialization;
using System.Text.Json;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub;

public sealed record HubUser(string Id, string Name, string Email, string Login);
public sealed record HubCompanyInfo(string Id, string Name, string TradeName, IReadOnlyList<string> Modules);

public sealed record HubLoginResult(
    string Token,
    HubUser User,
    string Role,
    HubCompanyInfo Company,
    IReadOnlyDictionary<string, ModuleAccess> Access,
    IReadOnlyDictionary<string, int> Policies,
    HubMeDevice? Device = null);

public sealed record HubMe(
    HubUser User,
    string Role,
    HubCompanyInfo Company,
    IReadOnlyDictionary<string, ModuleAccess> Access,
    IReadOnlyDictionary<string, int> Policies,
    HubMeDevice? Device = null);

public sealed record HubMeDevice(string Id, string Name, IReadOnlyList<string> Modules);
/// <summary>
/// Features defaults to null rather than an empty list, so code reading it must handle a missing
/// list.
/// </summary>
public sealed record HubPing(string DeviceId, long Epoch, long Time, IReadOnlyList<string>? Features = null);
