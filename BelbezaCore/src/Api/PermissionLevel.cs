namespace Belbeza.Core.Api;

/// <summary>
/// The module access levels that <see cref="MeInfo.Level"/> returns: 0 no access, 1 read,
/// 2 operate, 3 manage.
/// </summary>
public static class PermissionLevel
{
    /// <summary>Can see the module's screen and data.</summary>
    public const int View = 1;
}
