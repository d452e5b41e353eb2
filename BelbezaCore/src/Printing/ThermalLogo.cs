using System;

namespace Belbeza.Core.Printing;

/// <summary>
/// Converte uma imagem, já reduzida a tons de cinza, num bitmap monocromático para impressora térmica
/// </summary>
public static class ThermalLogo
{
    /// <summary>
    /// Tom a partir do qual o pixel é papel: não imprime e não espalha erro
    /// </summary>
    public const int Paper = 200;

    /// <summary>
    /// Tom até o qual o pixel é tinta cheia: imprime sempre e não espalha erro
    /// </summary>
    public const int Ink = 60;

    /// <summary>
    /// Converte <paramref name="gray"/> (0–255, um byte por pixel, de <paramref name="width"/>×<paramref name="height"/>)
    /// num bitmap de 1 bit por ponto. O conteúdo é recortado e escalado para caber em
    /// <paramref name="maxWidth"/>×<paramref name="maxHeight"/> mantendo a proporção, com ampliação de no máximo 2x.
    /// Devolve <c>null</c> para tamanhos inválidos ou imagem sem conteúdo
    /// </summary>
    public static MonoBitmap? Convert(ReadOnlySpan<byte> gray, int width, int height, int maxWidth, int maxHeight)
    {
        // Zero or negative sizes yield null before the size check, so an empty span with a zero
        // width returns null instead of throwing.
        if (width <= 0 || height <= 0 || maxWidth <= 0 || maxHeight <= 0) return null;
        if (gray.Length < width * height) throw new ArgumentException("Imagem menor que o tamanho informado.", nameof(gray));

        // Caixa do que é CONTEÚDO: tudo que é mais escuro que o papel
        int minX = width, maxX = -1, minY = height, maxY = -1;
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                if (gray[y * width + x] < Paper)
                {
                    if (x < minX) minX = x;
                    if (x > maxX) maxX = x;
                    if (y < minY) minY = y;
                    if (y > maxY) maxY = y;
                }

        // No pixel darker than Paper means a blank image: maxX stays -1 and there is no content
        // box to scale.
        if (maxX < minX) return null;

        int contentWidth = maxX - minX + 1, contentHeight = maxY - minY + 1;

        // A escala respeita a caixa e nunca passa de 2x
        double scale = Math.Min(Math.Min((double)maxWidth / contentWidth, (double)maxHeight / contentHeight), 2.0);
        // Truncation can reach zero on a thin strip, so the clamp keeps at least one dot and never
        // exceeds the box.
        int w = Math.Clamp((int)(contentWidth * scale), 1, maxWidth);
        int h = Math.Clamp((int)(contentHeight * scale), 1, maxHeight);

        // Redimensionamento pela MÉDIA dos pixels de origem que caem em cada ponto de destino
        var lum = new double[w * h];
        for (int y = 0; y < h; y++)
        {
            int cy0 = minY + (int)Math.Floor((double)(y * contentHeight) / h);
            // When the content is enlarged, consecutive rows share a source row; the floor of one
            // keeps every target pixel averaging at least one source pixel.
            int cy1 = Math.Max(cy0 + 1, minY + (int)Math.Floor((double)((y + 1) * contentHeight) / h));
            for (int x = 0; x < w; x++)
            {
                int cx0 = minX + (int)Math.Floor((double)(x * contentWidth) / w);
                int cx1 = Math.Max(cx0 + 1, minX + (int)Math.Floor((double)((x + 1) * contentWidth) / w));
                long sum = 0;
                for (int yy = cy0; yy < cy1; yy++)
                    for (int xx = cx0; xx < cx1; xx++) sum += gray[yy * width + xx];
                // Example: a 3×2 source block summing 1200 gives 1200 / 6 = 200, which counts as
                // paper.
                lum[y * w + x] = (double)sum / ((cy1 - cy0) * (cx1 - cx0));
            }
        }

        // 1-bpp por difusão de erro (Floyd-Steinberg) só nos tons intermediários: papel e tinta cheia
        // ficam como estão, de modo que o fundo não vira pontilhado
        int rowBytes = (w + 7) / 8;
        var data = new byte[rowBytes * h];

        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                int idx = y * w + x;
                double oldPixel = lum[idx];

                bool dark;
                // Paper and full ink are fixed with no error spread, so the diffused error never
                // turns a white background into dots.
                if (oldPixel >= Paper || oldPixel <= Ink)
                {
                    dark = oldPixel <= Ink;
                }
                else
                {
                    // Error spills right and down only, onto pixels not yet visited in this
                    // row-major scan; a neighbour may then leave the 0–255 range, and only the
                    // band tests above decide its fate.
                    dark = oldPixel < 128;
                    double error = oldPixel - (dark ? 0 : 255);
                    bool onRight = x + 1 < w, onBelow = y + 1 < h;
                    if (onRight) lum[idx + 1] += error * 7 / 16;
                    if (onBelow)
                    {
                        // The lower-left neighbour exists only when x > 0; without the check idx +
                        // w - 1 would wrap to the end of the previous row.
                        if (x > 0) lum[idx + w - 1] += error * 3 / 16;
                        lum[idx + w] += error * 5 / 16;
                        if (onRight) lum[idx + w + 1] += error / 16;
                    }
                }

                // Bits are packed MSB-first, so x = 9 sets 0x40 in byte 1 of the row.
                if (dark)
                    data[y * rowBytes + x / 8] |= (byte)(0x80 >> (x % 8));
            }

        return new MonoBitmap(w, h, data);
    }

    /// <summary>
    /// Caixa padrão da logo no papel: 60% da largura em pontos e altura proporcional a 140 pontos num papel
    /// de 576 pontos
    /// </summary>
    public static (int width, int height) BoxFor(int paperDots)
    {
        // Example: 576 dots gives width 345 and height 140; 384 dots gives 230 and 93.
        var width = (int)(paperDots * 0.6);

        return (width, (int)Math.Round(140 * paperDots / 576d));
    }
}
