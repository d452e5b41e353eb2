using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Belbeza.Core;

namespace Belbeza.Desktop.Services;

/// <summary>A arte da pizza para quem ainda não usa o <see cref="ArtKit"/> diretamente, e as fotos reais
/// dos produtos, baixadas e guardadas em cache de disco.</summary>
public static class PizzaArt
{
	public const double Size = 512;
	public const double Center = 256;
	public const double BoardRadius = 250;
	/// <summary>
	/// These measurements repeat the pizza kit's values. Change both places together.
	/// </summary>
	public const double CrustOuter = 218, CrustInner = 184;

	private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };

	/// <summary>Tamanho máximo aceito para uma foto baixada.</summary>
	private const int PhotoMaxBytes = 3 * 1024 * 1024;
	/// <summary>
	/// The cache stores the task, not the image, so parallel requests for one URL share a single
	/// download.
	/// </summary>
	private static readonly ConcurrentDictionary<string, Task<System.Windows.Media.ImageSource>> Photos = new(StringComparer.Ordinal);

	/// <summary>As chaves de sabor com arte própria, as do kit da pizza.</summary>
	public static IReadOnlySet<string> FlavorKeys => ArtKit.Pizza.FlavorKeys;

	/// <summary>O tabuleiro de fundo da pizza.</summary>
	public static System.Windows.Media.ImageSource Board => ArtKit.Pizza.Board;

	/// <summary>O nome em forma de chave de arquivo: minúsculo, sem acento, só letras e dígitos ASCII
	/// separados por hífen.</summary>
	public static string Slug(string text)
	{
		// Sem acento. FormD parte o grafema em letra + combinante e o filtro abaixo descarta o combinante.
		var decomposed = (text ?? "").Trim().ToLowerInvariant().Normalize(NormalizationForm.FormD);
		var sb = new StringBuilder();
		foreach (var c in decomposed)
		{
			// NonSpacingMark drops the accents that FormD split off: "Açaí" becomes "acai". Any
			// other non-ASCII letter or symbol becomes a hyphen.
			if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark) continue;
			sb.Append(char.IsAsciiLetterOrDigit(c) ? c : '-');
		}
		// Runs of hyphens collapse and none are left at the edges: " Frango / Catupiry " becomes
		// "frango-catupiry". An empty or null input gives "".
		return string.Join('-', sb.ToString().Split('-', StringSplitOptions.RemoveEmptyEntries));
	}

	/// <summary>O desenho do sabor: primeiro pela chave de imagem, depois pelo nome. A versão pequena usa o
	/// arquivo de 256.</summary>
	public static System.Windows.Media.ImageSource Flavor(string imageKey, string name = null, bool small = false)
		=> ArtKit.Pizza.Flavor(imageKey, name, small);

	/// <summary>A arte da borda: a do nome exato, senão a da palavra conhecida.</summary>
	public static System.Windows.Media.ImageSource Crust(string name)
		=> ArtKit.Pizza.Crust(name);

	/// <summary>O desenho do ingrediente de cobertura.</summary>
	public static System.Windows.Media.ImageSource Ingredient(string name)
		=> ArtKit.Pizza.Ingredient(name);

	/// <summary>Foto real, baixada uma vez e guardada em cache de disco.</summary>
	public static Task<System.Windows.Media.ImageSource> PhotoAsync(string url)
	{
		// Só https: nunca file:// nem http.
		if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.Scheme != Uri.UriSchemeHttps)
			return Task.FromResult<System.Windows.Media.ImageSource>(null);

		// Task.Run keeps the synchronous file and decode work off the calling UI thread.
		return Photos.GetOrAdd(url, _ => Task.Run(() => LoadPhotoAsync(uri)));
	}

	/// <summary>A foto que já está pronta, sem esperar: nulo enquanto não tiver chegado.</summary>
	public static System.Windows.Media.ImageSource CachedPhoto(string url)
	{
		// A faulted or unfinished task gives null, so a caller never blocks or throws here.
		if (url == null || !Photos.TryGetValue(url, out var task) || !task.IsCompletedSuccessfully) return null;
		return task.Result;
	}

	/// <summary>Disco antes, rede só quando falta; resposta grande demais ou que não é imagem dá nulo. O
	/// arquivo guarda os bytes brutos e a memória, a imagem decodificada em 512 de largura.</summary>
	private static async Task<System.Windows.Media.ImageSource> LoadPhotoAsync(Uri uri)
	{
		var dir = Path.Combine(AppInfo.DataDir, "pizza-photos");
		// The 32 hex characters are the first 16 bytes of the SHA-256 of the URL. This gives a
		// fixed-length name that is valid on disk for any URL.
		var key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(uri.AbsoluteUri)))[..32];
		var file = Path.Combine(dir, key + ".img");
		try
		{
			if (File.Exists(file))
				return Decode(await File.ReadAllBytesAsync(file).ConfigureAwait(false));
			using var res = await Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
			// Content-Length is checked before any body bytes are read. When the header is absent,
			// the check after reading still enforces the 3 MiB cap (3,145,728 bytes).
			if (!res.IsSuccessStatusCode || res.Content.Headers.ContentLength is > PhotoMaxBytes) return null;
			var raw = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			if (raw.Length > PhotoMaxBytes) return null;
			// The bytes are written to disk only after they decode, so a non-image response is
			// never cached. It is not evicted from memory either, so that URL stays null until
			// restart.
			var image = Decode(raw);
			if (image is null) return null;
			Directory.CreateDirectory(dir);
			await File.WriteAllBytesAsync(file, raw).ConfigureAwait(false);
			return image;
		}
		catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException or UnauthorizedAccessException)
		{
			// The dictionary key is the original url string, while this removes uri.AbsoluteUri;
			// the two match only when the URL was already in canonical form.
			Photos.TryRemove(uri.AbsoluteUri, out _);   // falha de rede não fica presa na memória: a próxima tentativa busca de novo
			return null;
		}
	}

	private static BitmapImage Decode(byte[] bytes)
	{
		try
		{
			using var stream = new MemoryStream(bytes);
			var image = new BitmapImage();
			image.BeginInit();
			image.StreamSource = stream;
			image.CacheOption = BitmapCacheOption.OnLoad;
			// Decoding at 512 width bounds memory per photo whatever the source size; the aspect
			// ratio is kept.
			image.DecodePixelWidth = 512;
			image.EndInit();
			image.Freeze();
			return image;
		}
		catch (Exception ex) when (ex is NotSupportedException or FileFormatException or InvalidOperationException or ArgumentException)
		{
			return null;   // bytes que não formam uma imagem legível
		}
	}
}

/// <summary>As medidas do copo desenhado: quadro, linhas de cima e de baixo, âncora e forma do creme.</summary>
public sealed class CupProfile
{
    public double Width { get; private init; } = 512;
    public double Height { get; private init; } = 640;

    /// <summary>O ponto de âncora, na escala do quadro.</summary>
    public Point Anchor { get; private init; } = new(256, 604);

    /// <summary>As linhas de cima e de baixo do copo: altura e extremos esquerdo e direito de cada uma.</summary>
    public double TopY { get; private init; } = 64;
    public double TopX0 { get; private init; } = 64;
    public double TopX1 { get; private init; } = 448;
    public double BottomY { get; private init; } = 640;
    public double BottomX0 { get; private init; } = 146;
    public double BottomX1 { get; private init; } = 366;

    /// <summary>A forma do creme, na escala do quadro do copo.</summary>
    public Geometry Cream { get; private init; } = Geometry.Empty;

    /// <summary>A forma do creme por número de bolas, quando o manifest a traz.</summary>
    public IReadOnlyDictionary<int, Geometry> VariantCreams { get; private init; } = new Dictionary<int, Geometry>();

    public Geometry CreamOf(int scoops)
        => VariantCreams.TryGetValue(scoops, out var geometry) ? geometry : Cream;

    /// <summary>Lê as medidas do manifest embutido. Se ele faltar ou vier em outro formato, usa as medidas
    /// padrão.</summary>
    public static CupProfile Load(string resource)
    {
        try
        {
            var sri = Application.GetResourceStream(new Uri("pack://application:,,,/BELBEZA;component/Assets/" + resource, UriKind.Absolute));
            if (sri is not null)
            {
                using var stream = sri.Stream;
                using var doc = JsonDocument.Parse(stream);
                // A missing required property throws KeyNotFoundException, and the whole profile
                // falls back to defaults, not just that field.
                var layout = doc.RootElement.GetProperty("layout");

                var top = layout.GetProperty("bands").GetProperty("top");
                var bottom = layout.GetProperty("bands").GetProperty("bottom");
                var canvas = layout.GetProperty("canvas");
                var variations = new Dictionary<int, Geometry>();
                if (layout.TryGetProperty("scoopVariants", out var scoopVariants) && scoopVariants.ValueKind == JsonValueKind.Object)
                    foreach (var variant in scoopVariants.EnumerateObject())
                    {
                        // NumberStyles.None accepts only plain digits, so keys like "-1" or " 2"
                        // are skipped.
                        if (int.TryParse(variant.Name, NumberStyles.None, CultureInfo.InvariantCulture, out var cardinality)
                            && variant.Value.TryGetProperty("creamPath", out var path)
                            && path.GetString() is { Length: > 0 } value)
                            variations[cardinality] = Parse(value);
                    }
                var anchor = layout.GetProperty("anchor");
                // An explicit null creamPath uses the built-in default shape, but variant creams
                // still load.
                return new CupProfile
                {
                    Width = canvas[0].GetDouble(), Height = canvas[1].GetDouble(),
                    Anchor = new Point(anchor[0].GetDouble(), anchor[1].GetDouble()),
                    TopY = top.GetProperty("y").GetDouble(), TopX0 = top.GetProperty("x0").GetDouble(), TopX1 = top.GetProperty("x1").GetDouble(),
                    BottomY = bottom.GetProperty("y").GetDouble(), BottomX0 = bottom.GetProperty("x0").GetDouble(), BottomX1 = bottom.GetProperty("x1").GetDouble(),
                    Cream = Parse(layout.GetProperty("creamPath").GetString()
                        ?? "M101 240L143 562Q150 593 177 593L335 593Q362 593 369 562L411 240Q411 122 256 122Q101 122 101 240Z"),
                    VariantCreams = variations
                };
            }
        }
        catch (Exception ex) when (ex is IOException or InvalidOperationException or JsonException or KeyNotFoundException or FormatException)
        {
            // Asset ausente, corrompido ou de outro formato: cai no padrão abaixo.
        }
        // The fallback keeps every default measurement, so the shape matches a 512x640 cup frame.
        return new CupProfile { Cream = Parse(
            "M101 240L143 562Q150 593 177 593L335 593Q362 593 369 562L411 240Q411 122 256 122Q101 122 101 240Z") };
    }

    private static Geometry Parse(string path)
    {
        var geometry = Geometry.Parse(path);
        geometry.Freeze();
        return geometry;
    }

    /// <summary>O X numa altura y, à fração t entre o lado esquerdo (0) e o direito (1) do copo.</summary>
    public double LineX(double t, double y)
    {
        // u is the height fraction from the top line (0) to the bottom line (1). It is not
        // clamped, so y outside the cup extrapolates both sides. TopY equal to BottomY divides by
        // zero.
        double u = (y - TopY) / (BottomY - TopY);
        double left = TopX0 + (BottomX0 - TopX0) * u;
        double right = TopX1 + (BottomX1 - TopX1) * u;
        return left + (right - left) * t;
    }

    /// <summary>A faixa do copo entre as frações t0 e t1, da linha de cima à de baixo. Nas pontas (t ≤ 0 ou
    /// t ≥ 1) a faixa passa bem além das bordas do quadro.</summary>
    public Geometry Band(double t0, double t1)
    {
        // Pushing the outer edge past the frame (-Width or 2×Width) lets the end bands cover
        // everything outside the cup sides, with no sliver left at the edges.
        double Xt(double t) => t <= 0 ? -Width : t >= 1 ? Width * 2 : LineX(t, TopY);
        double Xb(double t) => t <= 0 ? -Width : t >= 1 ? Width * 2 : LineX(t, BottomY);

        var figure = new PathFigure { StartPoint = new Point(Xt(t0), TopY), IsClosed = true };
        figure.Segments.Add(new LineSegment(new Point(Xt(t1), TopY), true));
        figure.Segments.Add(new LineSegment(new Point(Xb(t1), BottomY), true));
        figure.Segments.Add(new LineSegment(new Point(Xb(t0), BottomY), true));
        var made = new PathGeometry(new[] { figure });
        made.Freeze();
        return made;
    }

    /// <summary>A parte do creme que cai dentro da faixa entre t0 e t1.</summary>
    public Geometry CreamBand(double t0, double t1, int scoops = 0)
    {
        // With no shape for this scoop count, the band is cut from the default Cream.
        var geometry = new CombinedGeometry(GeometryCombineMode.Intersect, Band(t0, t1), CreamOf(scoops));
        geometry.Freeze();
        return geometry;
    }
}
