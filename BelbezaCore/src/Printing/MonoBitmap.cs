namespace Belbeza.Core.Printing;

/// A monochrome bitmap packed one bit per pixel, the layout ESC/POS wants on the
/// wire: rows of (width + 7) / 8 bytes, the leftmost pixel in the top bit.
public sealed class MonoBitmap
{
    public MonoBitmap(int width, int height, byte[] packed)
    {
        ArgumentNullException.ThrowIfNull(packed);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(width);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(height);
        // Rows are padded to whole bytes: 10 pixels wide by 3 high needs 2 × 3 = 6 bytes.
        if (packed.Length != (width + 7) / 8 * height)
            throw new ArgumentException("Tamanho da imagem não confere.", nameof(packed));
        Width = width;
        Height = height;
        Packed = packed;
    }

    public int Width { get; }
    public int Height { get; }
    public int RowBytes => (Width + 7) / 8;
    public byte[] Packed { get; }

    /// True where the pixel prints.
    public bool this[int x, int y] =>
        (Packed[y * RowBytes + x / 8] & (0x80 >> x % 8)) != 0;

    /// Gray to 1-bit. Anything darker than the threshold prints.
    public static MonoBitmap FromGray(ReadOnlySpan<byte> gray, int width, int height, int threshold = 160)
    {
        // Extra bytes past width × height are ignored.
        if (gray.Length < width * height)
            throw new ArgumentException("Imagem menor que o tamanho informado.", nameof(gray));
        int rowBytes = (width + 7) / 8;
        var packed = new byte[rowBytes * height];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                if (gray[y * width + x] < threshold)
                    packed[y * rowBytes + x / 8] |= (byte)(0x80 >> x % 8);
        return new MonoBitmap(width, height, packed);
    }
}
