using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.Services;

/// <summary>O conjunto de arte de uma categoria: forma, camadas e divisão.</summary>
public sealed class ArtKit
{
    public const double Size = 512;
    public const double Center = 256;
    public const double BoardRadius = 250;

    /// <summary>O kit de uma linha composta: açaí, sorvete e burger têm o próprio; o resto, e a linha nula,
    /// segue a pizza.</summary>
    public static ArtKit Of(ComposedLine line) =>
        line == null ? Pizza
        : line.IsAcai ? Acai
        : line.IsSorvete ? Sorvete
        : line.IsBurger ? Burger
        : Pizza;

    public static ArtKit Pizza { get; } = new()
    {
        Folder = "Pizza",
        BoardPath = "board-512.png",
        FlavorDir = "pizzas",
        CrustDir = "crusts",
        CrustOuter = 218, CrustInner = 184,
        PlainCrust = "tradicional",
        FallbackCrust = "cheddar",
        FlavorKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "mussarela", "calabresa", "margherita", "portuguesa", "frango-catupiry",
            "quatro-queijos", "pepperoni", "napolitana", "atum", "chocolate", "sabor"
        },
        CrustKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "tradicional", "catupiry", "cheddar", "chocolate", "cream-cheese"
        },
        IngredientKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "mussarela", "calabresa", "tomate", "manjericao", "presunto", "ovo",
            "cebola", "azeitona", "ervilha", "frango", "catupiry", "provolone",
            "parmesao", "gorgonzola", "pepperoni", "atum", "milho", "bacon",
            "palmito", "champignon", "pimentao", "oregano", "chocolate", "morango"
        },
        SplitColor = Color.FromArgb(0xB0, 0x7A, 0x3E, 0x18),
        SplitThickness = 4.5,
        SplitRadius = 210
    };

    public static ArtKit Acai { get; } = new()
    {
        Folder = "Acai",
        BoardPath = "cup/cup-back-512.png", FrontPath = "cup/cup-front-512.png",
        Profile = CupProfile.Load("Acai/manifest.json"),
        FlavorDir = "flavors", CrustDir = "caldas",
        CrustOuter = 216, CrustInner = 198,
        PlainCrust = "sem-calda", FallbackCrust = "chocolate",
        FlavorKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "acai-tradicional", "acai-zero", "acai-guarana", "cupuacu", "morango", "pitaya", "acai-banana", "ninho", "sabor"
        },
        CrustKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "sem-calda", "chocolate", "morango", "leite-condensado", "caramelo"
        },
        IngredientKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "granola", "banana", "morango", "leite-em-po", "pacoca", "leite-condensado", "nutella", "kiwi", "confete", "castanha",
            "coco-ralado", "amendoim", "chocolate-granulado", "mel", "uva", "manga", "ovomaltine", "bis", "aveia", "chia"
        },
        SplitColor = Color.FromArgb(0x4D, 0x1E, 0x0A, 0x20),
        SplitThickness = 3, SplitRadius = 0
    };

    public static ArtKit Sorvete { get; } = new()
    {
        Folder = "Sorvete",
        BoardPath = "cup/cup-back-512.png", FrontPath = "cup/cup-front-512.png",
        Profile = CupProfile.Load("Sorvete/manifest.json"),
        HasScoopVariants = true,
        FlavorDir = "flavors", CrustDir = "caldas",
        CrustOuter = 216, CrustInner = 198,
        PlainCrust = "sem-calda", FallbackCrust = "chocolate",
        FlavorKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "chocolate", "morango", "creme", "flocos", "napolitano", "pistache", "limao",
            "coco", "menta-chocolate", "doce-de-leite", "sabor"
        },
        CrustKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "sem-calda", "chocolate", "morango", "caramelo", "leite-condensado"
        },
        IngredientKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "granulado", "confete", "castanha", "chantilly", "cereja", "pacoca", "biscoito",
            "marshmallow", "cobertura-crocante", "morango", "banana", "wafer", "amendoim", "coco-ralado",
            "calda-chocolate", "farofa-doce", "gotas-chocolate", "kiwi", "uva", "menta"
        },
        SplitColor = Color.FromArgb(0x4D, 0x3A, 0x20, 0x16),
        SplitThickness = 3, SplitRadius = 0
    };

    public static ArtKit Burger { get; } = new()
    {
        Folder = "Burger",
        BoardPath = "board/board-512.png", FrontPath = "front/front-512.png",
        Stack = StackProfile.Load("Burger/manifest.json"),
        FlavorDir = "flavors", CrustDir = "molhos",
        PlainCrust = "sem-molho",
        FlavorKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "classico", "cheddar", "bacon", "picanha", "costela", "frango", "smash", "vegano", "sabor"
        },
        CrustKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "da-casa", "barbecue", "cheddar-cremoso", "mostarda-mel", "sem-molho"
        },
        BreadKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "brioche", "australiano", "tradicional", "sem-gluten"
        },
        IngredientKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            "bacon", "cheddar", "queijo-prato", "ovo", "cebola-caramelizada", "onion-rings", "picles",
            "alface", "tomate", "jalapeno", "catupiry", "cebola-roxa", "cogumelo", "abacaxi", "barbecue",
            "maionese", "ketchup", "mostarda", "batata-palha", "rucula"
        },
        SplitColor = Color.FromArgb(0x59, 0x2A, 0x14, 0x0A),
        SplitThickness = 2.5, SplitRadius = 0
    };

    /// <summary>A arte do molho para a quantidade de carnes, senão a genérica dele. Sem molho conhecido, nada.</summary>
    public System.Windows.Media.ImageSource Sauce(string name, int patties)
    {
        // The plain "sem-molho" key is a known sauce but has no layer art, so it returns null, the
        // same as an unknown name.
        var slug = Belbeza.Core.Sales.BurgerLayers.ArtSlug(name, CrustKeys.Contains);
        if (slug == null || slug == PlainCrust) return null;
        // Art for the exact patty count comes first, then the generic sauce art: "barbecue" with 2
        // patties tries barbecue-n2-512.png, then barbecue-512.png.
        return Pack($"{CrustDir}/{slug}-n{patties}-512.png") ?? Pack($"{CrustDir}/{slug}-512.png");
    }

    /// <summary>O pão (topo ou base) da pilha. Sem arte conhecida, cai no brioche.</summary>
    public System.Windows.Media.ImageSource Bread(string name, bool top)
    {
        // An unknown or null bread name uses brioche, and a missing file for a known bread also
        // falls back to the brioche file for the same side.
        var slug = Belbeza.Core.Sales.BurgerLayers.ArtSlug(name, BreadKeys.Contains) ?? "brioche";
        var call = top ? "top" : "bottom";
        return Pack($"breads/{slug}-{call}-512.png") ?? Pack($"breads/brioche-{call}-512.png");
    }

    public System.Windows.Media.ImageSource BreadThumb(string name)
    {
        // Only the burger kit has bread art; the other kits get null, not brioche.
        if (Stack is null) return null;
        var slug = Belbeza.Core.Sales.BurgerLayers.ArtSlug(name, BreadKeys.Contains);
        return slug is null ? null : Pack($"breads/{slug}-256.png");
    }

    public System.Windows.Media.ImageSource Garnish
        => Stack is null ? null : Pack("garnish/garnish-512.png");

    /// <summary>As medidas do copo; nulo nos kits que não são copo.</summary>
    public CupProfile Profile { get; private init; }

    /// <summary>Se o kit tem arte própria por número de bolas.</summary>
    public bool HasScoopVariants { get; private init; }

    public double CrustOuter { get; private init; }
    public double CrustInner { get; private init; }
    public Color SplitColor { get; private init; }
    public double SplitThickness { get; private init; }
    public double SplitRadius { get; private init; }

    /// <summary>Arte embutida no assembly, carregada uma vez e guardada em cache, também quando falta.</summary>
    private System.Windows.Media.ImageSource Pack(string path)
    {
        // The key includes Folder because kits share file names (cup/cup-back-512.png exists for
        // both Acai and Sorvete). A null result is cached as well, so a missing file is looked up
        // once.
        return Cache.GetOrAdd(Folder + "/" + path, _ =>
        {
            try
            {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new System.Uri("pack://application:,,,/BELBEZA;component/Assets/" + Folder + "/" + path, System.UriKind.Absolute);
                // OnLoad reads the whole image now, and Freeze makes it shareable across threads;
                // without both, the cached bitmap could only be used on the thread that made it.
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception ex) when (ex is IOException or NotSupportedException or InvalidOperationException)
            {
                return null;
            }
        });
    }

    public System.Windows.Media.ImageSource Board => Pack(BoardPath);
    public System.Windows.Media.ImageSource Front => FrontPath is null ? null : Pack(FrontPath);

    /// <summary>O desenho do sabor: pela chave de imagem quando conhecida, senão pelo nome, senão o genérico.
    /// Com arte por número de bolas, tenta essa primeiro; a versão pequena usa o arquivo de 256.</summary>
    public System.Windows.Media.ImageSource Flavor(string imageKey, string name = null, bool small = false, int scoops = 0)
    {
        // Key order: a known imageKey, then the slug of the name, then the generic "sabor", which
        // every kit lists. An unknown imageKey does not stop the name lookup.
        if (imageKey is { Length: > 0 } key && FlavorKeys.Contains(key)) { } else key = PizzaArt.Slug(name) is var s && FlavorKeys.Contains(s) ? s : "sabor";
        if (small == false)
        {
            // Scoop art exists only at full size; the 256 thumbnail never varies by count.
            var variant = Variant(scoops);
            if (variant > 0)
            {
                var photo = Pack($"{FlavorDir}/{key}-s{variant}-512.png");
                if (photo is not null) return photo;
            }
        }
        return Pack($"{FlavorDir}/{key}-{(small ? 256 : 512)}.png");
    }

    /// <summary>A arte da borda ou calda: a do nome exato, senão a da primeira palavra conhecida, senão a
    /// padrão do kit. Com arte por número de bolas, tenta essa primeiro.</summary>
    public System.Windows.Media.ImageSource Crust(string name, int scoops = 0)
    {
        if (name == null) return null;
        var slug = PizzaArt.Slug(name);
        // Matching is exact first, then by the first known word: "Borda de Catupiry" becomes
        // "borda-de-catupiry", and "catupiry" matches. With no match it uses FallbackCrust, so a
        // crust name never yields null here.
        var key = CrustKeys.Contains(slug) ? slug : (slug.Split('-').FirstOrDefault(CrustKeys.Contains) ?? FallbackCrust);
        var variant = Variant(scoops);
        if (variant > 0)
        {
            var photo = Pack($"{CrustDir}/{key}-s{variant}-512.png");
            if (photo is not null) return photo;
        }
        return Pack($"{CrustDir}/{key}-512.png");
    }

    /// <summary>O número de bolas com arte própria (1 a 4), ou 0 quando o kit não tem essa arte.</summary>
    private int Variant(int scoops)
    {
        // Counts outside 1 to 4 mean no variant, not a clamp: 5 scoops uses the plain art.
        if (!HasScoopVariants || scoops < 1 || scoops > 4) return 0;
        return scoops;
    }

    /// <summary>A miniatura da borda, calda ou molho. Nos kits sem copo nem pilha, e sem nome, usa a arte
    /// grande.</summary>
    public System.Windows.Media.ImageSource CrustThumb(string name)
    {
        // Burger thumbnails return null for an unknown sauce instead of a fallback, matching
        // Sauce.
        if (Stack is not null)
        {
            var slug = Belbeza.Core.Sales.BurgerLayers.ArtSlug(name, CrustKeys.Contains);
            return slug is null ? null : Pack($"{CrustDir}/{slug}-256.png");
        }
        // The pizza kit has no 256 crust files, so it returns the 512 art through Crust. A null
        // name also goes there and gives null.
        if (Profile is null || name == null) return Crust(name);
        var nameSlug = PizzaArt.Slug(name);
        // The same key rule as in Crust, but aimed at the 256 file.
        var key = CrustKeys.Contains(nameSlug) ? nameSlug : (nameSlug.Split('-').FirstOrDefault(CrustKeys.Contains) ?? FallbackCrust);
        return Pack($"{CrustDir}/{key}-256.png");
    }

    /// <summary>O desenho do ingrediente de cobertura: primeiro pelo nome exato, senão pela palavra de
    /// nome conhecida. Assim o
    /// nome completo cadastrado aproveita a arte desenhada ("Mussarela Fresca" usa mussarela-64.png).</summary>
    public System.Windows.Media.ImageSource Ingredient(string name)
    {
        if (Stack is not null)
        {
            var slug = Belbeza.Core.Sales.BurgerLayers.ArtSlug(name, IngredientKeys.Contains);
            return slug is null ? null : Pack($"ingredients/{slug}-64.png");
        }
        var full = PizzaArt.Slug(name);
        // The exact slug wins over the first-word rule, so "frango-catupiry" style names are not
        // cut short when their full slug is itself a key.
        if (IngredientKeys.Contains(full)) return Pack($"ingredients/{full}-64.png");
        var word = full.Split('-').FirstOrDefault(IngredientKeys.Contains);
        return word != null ? Pack($"ingredients/{word}-64.png") : null;
    }

    public string Folder { get; private init; } = "";
    public string PlainCrust { get; private init; } = "";
    private string BoardPath { get; init; } = "";
    private string FrontPath { get; init; }
    private string FlavorDir { get; init; } = "";
    private string CrustDir { get; init; } = "";
    private string FallbackCrust { get; init; } = "";
    public IReadOnlySet<string> FlavorKeys { get; private init; } = new HashSet<string>();
    private HashSet<string> CrustKeys { get; init; } = new();
    private HashSet<string> BreadKeys { get; init; } = new();
    private HashSet<string> IngredientKeys { get; init; } = new();

    /// <summary>As medidas da pilha do burger; nulo nos demais kits.</summary>
    public StackProfile Stack { get; private init; }

    /// <summary>
    /// The cache is static and shared by all kits, with ordinal keys because paths are
    /// case-sensitive in the pack URI.
    /// </summary>
    private static readonly ConcurrentDictionary<string, System.Windows.Media.ImageSource> Cache = new(StringComparer.Ordinal);
}
