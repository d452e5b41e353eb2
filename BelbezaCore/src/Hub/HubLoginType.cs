/*
 * Lists the two kinds of hub login: Member and Device.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public enum HubLoginType
{
    Member,
    Device,
}
