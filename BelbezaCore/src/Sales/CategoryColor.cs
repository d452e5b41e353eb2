namespace Belbeza.Core.Sales;

// Tokens da PWA (--cat-* do CSS): paleta pastel de EXIBIÇÃO por categoria do produto,
// espelhada dos tokens de belbeza-core (PosTheme.cs e index.html :root) — 12 paletas, cada uma
// com o texto e um anel de foco. PosTheme não é referenciável daqui: Belbeza.Core não pode
// depender de Avalonia.
public sealed record CategoryColor(string Key, string Name, string Bg, string Ink, string Ring);

public static class CategoryColors
{
    // Ordem espelhada da PWA.
    public static readonly IReadOnlyList<CategoryColor> All =
    [
        new("rose", "Rosa", "#FADADD", "#8A2C3B", "#D9798A"),
        new("peach", "Pêssego", "#FDE2CF", "#86400F", "#E39A66"),
        new("butter", "Amarelo", "#FBEFC4", "#6E5208", "#D6B44A"),
        new("lime", "Limão", "#E6F2C6", "#465C10", "#A3BF55"),
        new("mint", "Menta", "#D3F0E0", "#1C6443", "#6CBF96"),
        new("aqua", "Água", "#CDEDEE", "#125F61", "#5FB7BA"),
        new("sky", "Céu", "#D5E8F9", "#1D5381", "#6EA6D9"),
        new("periwinkle", "Azul-lavanda", "#DCE0FA", "#36428F", "#8D98E0"),
        new("lavender", "Lavanda", "#E6DCF7", "#56378C", "#A68AD6"),
        new("lilac", "Lilás", "#F3D9F0", "#7C3573", "#CF85C4"),
        new("sand", "Areia", "#EFE5D6", "#644E2F", "#BFA27A"),
        new("slate", "Cinza-azulado", "#E1E7ED", "#3B4957", "#8E9DAD"),
    ];

    // Cor da escolha da operadora (sem escolha ou chave desconhecida → null: a categoria usa a cor automática).
    public static CategoryColor? Find(string? key) =>
        key is null ? null : All.FirstOrDefault(c => c.Key == key);

    // categoryColorFor da PWA: hash determinístico do id da categoria (31·h + c mod 1000003,
    // char a char) modulo 12 — estável entre sessões e contas; sem categoria → o 1º.
    public static CategoryColor Auto(string? id)
    {
        // The modulus keeps h below 1_000_003, so h*31 + c stays far inside long. Example: "a"
        // (97) gives 97 % 12 = 1, "peach".
        long h = 0;
        string s = id ?? "";
        foreach (var c in s)
            h = (h * 31 + c) % 1_000_003;
        // A null or empty id leaves h at 0, always picking the first palette, "rose". Reordering
        // All changes every automatic colour.
        return All[(int)(h % All.Count)];
    }

    // Tinta da categoria: a cor escolhida (Find) ou, sem ela, a automática do id.
    public static CategoryColor For(string? id, string? color) => Find(color) ?? Auto(id);
}
