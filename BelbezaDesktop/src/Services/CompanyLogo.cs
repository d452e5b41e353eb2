using System.IO;

using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Printing;
using Belbeza.Core.Security;

namespace Belbeza.Desktop.Services;

/// <summary>
/// O sistema não busca a imagem da empresa na internet a cada nota. Ela é
/// baixada uma vez e guardada no disco; de lá sai para o cabeçalho da nota.
///
/// Cache por VERSÃO, não pela imagem: versão igual ⇒ a imagem é a mesma ⇒
/// nenhum byte baixado.
/// </summary>
public sealed class CompanyLogo
{
    private Belbeza.Core.Api.BelbezaApi _api;

    private readonly SemaphoreSlim _lock = new(1, 1);

    // A nota é impressa uma vez por venda e lê a imagem a cada uma: fica
    // guardada já convertida em memória.
    private (string Key, MonoBitmap Art)? _cached;

    public CompanyLogo(Belbeza.Core.Api.BelbezaApi api)
    {
        _api = api;
    }

    private static string Dir => Path.Combine(AppInfo.DataDir, "logo");

    /// <summary>A imagem já convertida para tinta térmica, ou null se a empresa não tem.</summary>
    public async Task<MonoBitmap?> GetAsync(string version, int maxWidth, int maxHeight)
    {
        // The key carries the size too, so the same version asked at another width or height
        // converts again instead of returning art sized for the other printer.
        var key = version + "@" + maxWidth + "x" + maxHeight;
        if (_cached is { Key: var k, Art: var art } && k == key)
            return art;

        await _lock.WaitAsync().ConfigureAwait(false);
        try
        {
            // Checked again under the lock: a caller that waited while another loaded the same key
            // takes that result instead of downloading twice.
            if (_cached is { Key: var k2, Art: var art2 } && k2 == key)
                return art2;

            var png = await LoadAsync(version).ConfigureAwait(false);
            if (png is null) return null;

            var bitmap = Thermal(png, maxWidth, maxHeight);
            _cached = (key, bitmap);
            return bitmap;
        }
        finally
        {
            _lock.Release();
        }
    }

    private async Task<byte[]?> LoadAsync(string version)
    {
        // The file name comes from a hash of the version, so any text in the version gives a valid
        // name, and a new version never reads the old file.
        var file = Path.Combine(Dir, "logo-" + DeviceIdentity.Sha256Hex(System.Text.Encoding.UTF8.GetBytes(version))[..16] + ".png");
        try
        {
            if (File.Exists(file)) return await File.ReadAllBytesAsync(file).ConfigureAwait(false);
        }
        catch (IOException ex) { App.Log(ex); }

        byte[] bytes;
        try
        {
            bytes = await _api.GetBytesAsync("/company/logo?format=png&v=" + Uri.EscapeDataString(version)).ConfigureAwait(false);
        }
        catch (ApiException)
        {
            // Sem internet ou sem servidor: a nota segue sem logo. Nada que o
            // operador possa resolver do balcão.
            return null;
        }

        try
        {
            // Every earlier logo is deleted before the new one is written, so the folder holds at
            // most one file.
            Directory.CreateDirectory(Dir);
            // Só a versão atual: a anterior ficou para trás quando a empresa
            // trocou a imagem.
            foreach (var old in Directory.GetFiles(Dir, "logo-*.png"))
                File.Delete(old);
            await File.WriteAllBytesAsync(file, bytes).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Falha ao gravar (disco cheio, sem permissão) não impede a nota:
            // a imagem baixada é usada mesmo assim.
            App.Log(ex);
        }
        return bytes;
    }

    /// <summary>
    /// PNG da empresa → tinta (1 = queima). Transparência vira branco antes de
    /// virar cinza: um PNG com fundo transparente viraria mancha escura na
    /// impressora.
    /// </summary>
    public static MonoBitmap? Thermal(byte[] png, int maxWidth, int maxHeight)
    {
        ArgumentNullException.ThrowIfNull(png);
        try
        {
            using var stream = new MemoryStream(png);
            var decoder = System.Windows.Media.Imaging.BitmapDecoder.Create(
                stream,
                System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
                System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
            System.Windows.Media.Imaging.BitmapSource src = decoder.Frames[0];

            // Logo de balcão nunca justifica 2048 px: encolhe antes de a
            // converter, para o laço abaixo ser barato.
            if (src.PixelWidth > 2048 || src.PixelHeight > 2048)
            {
                // The longer side is scaled to 2048 and the other keeps its proportion: a
                // 4096x1024 image becomes 2048x512.
                var scale = 2048d / Math.Max(src.PixelWidth, src.PixelHeight);
                src = new System.Windows.Media.Imaging.TransformedBitmap(
                    src, new System.Windows.Media.ScaleTransform(scale, scale));
            }

            var bgra = new System.Windows.Media.Imaging.FormatConvertedBitmap(
                src, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            var w = bgra.PixelWidth;
            var h = bgra.PixelHeight;
            var buf = new byte[w * h * 4];
            bgra.CopyPixels(buf, w * 4, 0);

            var luma = new byte[w * h];
            for (var i = 0; i < w * h; i++)
            {
                // A fully transparent pixel (alpha 0) gives 255, white, whatever its color. An
                // opaque one keeps its gray.
                var alpha = buf[i * 4 + 3] / 255.0;
                // The buffer is in Bgra32 order, so index 0 is blue, 1 green and 2 red, each with
                // its own weight.
                var gray = 0.114 * buf[i * 4] + 0.587 * buf[i * 4 + 1] + 0.299 * buf[i * 4 + 2];
                luma[i] = (byte)Math.Clamp(Math.Round(gray * alpha + 255 * (1 - alpha)), 0, 255);
            }
            return ThermalLogo.Convert(luma, w, h, maxWidth, maxHeight);
        }
        catch (Exception ex) when (ex is NotSupportedException or FileFormatException
            or ArgumentException or InvalidOperationException or OverflowException)
        {
            App.Log(ex);
            return null;
        }
    }
}
