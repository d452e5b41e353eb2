using System;
using System.IO;
using System.Reflection;

namespace Belbeza.Core;

/// <summary>
/// Where BELBEZA finds its API and puts its data. This is the single place to look
/// when moving the cash register from one stack to another, instead of hunting
/// the same strings through HTTP and UI code.
/// </summary>
public static class AppInfo
{
    /// Application version, read from the assembly metadata.
    public static string Version { get; } = ReadVersion();

    private static string ReadVersion()
    {
        System.Version? v = Assembly.GetExecutingAssembly().GetName().Version;
        if (v is null) return "0.0";

        /* The build number is shown only when the assembly carries one. */
        return v.Build <= 0
            ? $"{v.Major}.{v.Minor}"
            : $"{v.Major}.{v.Minor}.{v.Build}";
    }

    /// Base URL of the API this client talks to.
    public static Uri ApiBase { get; } = ResolveApi();

    /// Where to look for a new version: a single JSON document.
    public static Uri ReleasesUrl { get; } = new("https://releases.pos-vendor.example/versao.json");

    /// Data directory. It lives in the Windows user account,
    /// %LOCALAPPDATA%\BELBEZA, and does not change with the API.
    public static string DataDir { get; } = ResolveDataDir();

    private static Uri ResolveApi() =>
        new("https://api.pos-vendor.example");

    // Local, not %APPDATA% (Roaming): the data stays on this machine.
    private static string ResolveDataDir() => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BELBEZA");
}
