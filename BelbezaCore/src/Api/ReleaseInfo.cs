using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Informacje o wydaniu aplikacji: wersja, minimalna wersja, data publikacji,
/// link do informacji o zmianach i link do instalatora Windows.
/// </summary>
public sealed record ReleaseInfo(
    string Version,
    string MinVersion,
    string PublishedAt,
    string NotesUrl,
    string WindowsUrl);
