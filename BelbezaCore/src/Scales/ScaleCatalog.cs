using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Belbeza.Core.Scales;

/// <summary>
/// O catálogo de balanças que o Belbeza conhece — deserializado de
/// <c>packages/scales/scales.json</c>, embutido no assembly em tempo de compilação.
/// </summary>
public static class ScaleCatalog
{
    /// <summary>
    /// Loaded once on first access and cached; a missing resource or malformed JSON throws from
    /// that first access, and Lazy's default mode rethrows the same exception on every later
    /// access.
    /// </summary>
    private static readonly Lazy<ScaleCatalogData> Data = new(Load);

    /// <summary>Os protocolos de leitura (como ler), na ordem do JSON.</summary>
    public static IReadOnlyList<ScaleProtocol> Protocols => Data.Value.Protocols;

    /// <summary>As balanças que se escolhem na tela.</summary>
    public static IReadOnlyList<ScaleModel> Models => Data.Value.Models;

    /// <summary>Os chips USB-serial dos cabos conhecidos, pelo par (VID,PID).</summary>
    public static IReadOnlyList<UsbSerialChip> UsbChips => Data.Value.Chips;

    /// <summary>Balanças que se conectam pela USB como <b>serial USB nativa</b>, pelo par
    /// (VID,PID) do próprio aparelho.</summary>
    public static IReadOnlyList<UsbScaleDevice> UsbDevices => Data.Value.Devices;

    /// <summary>As configurações seriais a tentar no modo Detectar, na ordem do catálogo.</summary>
    public static IReadOnlyList<SerialSettings> Detection => Data.Value.Detection;

    /// <summary>
    /// Throws instead of returning null because a protocol id coming from a model must exist in the
    /// catalogue; comparison is ordinal and case-sensitive.
    /// </summary>
    public static ScaleProtocol Protocol(string id) =>
        Protocols.FirstOrDefault(p => p.Id == id)
            ?? throw new KeyNotFoundException("Protocolo de balança desconhecido: " + id);

    /// <summary>
    /// Null or unknown id gives null, so callers can pass an unset choice straight through.
    /// </summary>
    public static ScaleModel? ById(string? id) =>
        id is null ? null : Models.FirstOrDefault(m => m.Id == id);

    /// <summary>O nome do chip de um cabo USB-serial, pelo par (VID,PID).
    /// <c>null</c> se o cabo não está no catálogo.</summary>
    public static string? ChipName(ushort vendor, ushort product) =>
        UsbChips.FirstOrDefault(c => c.Vendor == vendor && c.Product == product)?.Name;

    /// <summary>A balança de serial USB nativa com este par (VID,PID), ou <c>null</c>.</summary>
    public static UsbScaleDevice? UsbDevice(ushort vendor, ushort product) =>
        UsbDevices.FirstOrDefault(d => d.Vendor == vendor && d.Product == product);

    /// <summary>O título de uma porta na tela: com o (VID,PID) conhecido, o nome da balança ou
    /// do chip do cabo; senão, o nome que o SO deu.</summary>
    public static string PortTitle(string port, string? friendlyName, ushort? vendor, ushort? product)
    {
        // Only a full (VID,PID) pair is looked up; a port with just one of them falls back to the
        // OS name.
        if (vendor is { } v && product is { } p)
        {
            // A native USB scale is checked before the cable chip, so a pair listed in both places
            // titles the port with the scale's name.
            if (UsbDevice(v, p) is { } device)
                return port + " · " + device.Name;
            if (ChipName(v, p) is { } chip)
                return port + " · cabo USB-serial " + chip;
        }
        return port + " · " + (friendlyName ?? "Porta serial");
    }

    /// <summary>A ordem do modo Detectar, começando pela configuração do modelo escolhido.
    /// Sem modelo, é a ordem do catálogo.</summary>
    public static IReadOnlyList<SerialSettings> DetectionFor(string? modelId)
    {
        // No model or an unknown id keeps the plain catalogue order.
        if (ById(modelId) is not { } model)
            return Detection;
        // A configuração do modelo vem primeiro, sem controle de fluxo.
        SerialSettings first = model.Serial with { Handshake = SerialHandshake.None };
        // Catalogue entries with the same baud, data bits, parity and stop bits as the model are
        // dropped so that line is not tried twice; handshake is ignored in that comparison.
        return [first, .. Detection.Where(d => !SameLine(d, first))];
    }

    /// <summary>A balança cujo protocolo é este; a sugerida vale se usa o mesmo protocolo.</summary>
    public static ScaleModel? ModelFor(string protocolId, string? hintModelId = null)
    {
        // The hint wins only when it speaks the same protocol, so a detection that found another
        // protocol never keeps a mismatched model.
        if (ById(hintModelId) is { } hinted && hinted.ProtocolId == protocolId)
            return hinted;
        // Each known protocol maps to one default model, and any other id falls back to the Prix 3
        // entry; that fallback may still return null if the id is absent from the catalogue.
        string? id = protocolId switch
        {
            "urano-cb2" => "urano-pop-cb2",
            "toledo-p03" => "toledo-p03",
            "toledo-c" => "toledo-9098",
            _ => "toledo-prix3-prt3",
        };
        return ById(id);
    }

    /// <summary>Se o aparelho respondeu numa configuração diferente da do modelo (baud, bits
    /// de dados ou paridade), vale a que foi tentada; senão, a do modelo.</summary>
    public static SerialSettings DetectedSerial(ScaleModel model, SerialSettings tried) =>
        model.Serial.Baud != tried.Baud
        || model.Serial.DataBits != tried.DataBits
        || model.Serial.Parity != tried.Parity
            ? tried
            : model.Serial;

    /// <summary>
    /// Handshake is left out on purpose, matching DetectionFor, which clears it before comparing.
    /// </summary>
    private static bool SameLine(SerialSettings a, SerialSettings b) =>
        a.Baud == b.Baud && a.DataBits == b.DataBits
        && a.Parity == b.Parity && a.StopBits == b.StopBits;

    /// <summary>
    /// Required properties throw KeyNotFoundException when missing, and wrong kinds throw
    /// InvalidOperationException; only "note", "usbDevices", "driver", "model" and "handshake" are
    /// optional.
    /// </summary>
    internal static ScaleCatalogData Parse(string json)
    {
        using var doc = JsonDocument.Parse(json);
        JsonElement root = doc.RootElement;
        var protocols = root.GetProperty("protocols").EnumerateArray().Select(p => new ScaleProtocol(
            Id: p.GetProperty("id").GetString()!,
            Name: p.GetProperty("name").GetString()!,
            Request: p.GetProperty("request").GetString() == "none" ? ScaleRequest.None : ScaleRequest.Enq,
            Frame: ParseFrame(p.GetProperty("frame").GetString()!),
            Stability: ParseStability(p.GetProperty("stability").GetString()!),
            Decimals: p.GetProperty("decimals").GetInt32(),
            WaitMs: p.GetProperty("waitMs").GetInt32(),
            TimeoutMs: p.GetProperty("timeoutMs").GetInt32(),
            Source: p.GetProperty("source").GetString()!,
            Note: p.TryGetProperty("note", out JsonElement n) && n.ValueKind == JsonValueKind.String ? n.GetString() : null)).ToList();
        var models = root.GetProperty("models").EnumerateArray().Select(m => new ScaleModel(
            Id: m.GetProperty("id").GetString()!,
            Brand: m.GetProperty("brand").GetString()!,
            Name: m.GetProperty("name").GetString()!,
            ProtocolId: m.GetProperty("protocol").GetString()!,
            Serial: ParseSerial(m.GetProperty("serial")),
            Homologated: m.GetProperty("homologated").GetBoolean(),
            Source: m.GetProperty("source").GetString()!,
            Hint: m.GetProperty("hint").ValueKind == JsonValueKind.String ? m.GetProperty("hint").GetString() : null,
            Guide: m.GetProperty("guide").EnumerateArray().Select(g => g.GetString()!).ToList())).ToList();
        // Vendor and product are hexadecimal strings, for example "1A86" gives 6742; a value above
        // FFFF throws OverflowException.
        var chips = root.GetProperty("usbChips").EnumerateArray().Select(c => new UsbSerialChip(
            Vendor: Convert.ToUInt16(c.GetProperty("vendor").GetString(), 16),
            Product: Convert.ToUInt16(c.GetProperty("product").GetString(), 16),
            Name: c.GetProperty("name").GetString()!)).ToList();
        var detection = root.GetProperty("detection").EnumerateArray().Select(ParseSerial).ToList();
        // A catalogue without "usbDevices" yields an empty list; "driver" defaults to "cdc-acm".
        var devices = root.TryGetProperty("usbDevices", out JsonElement usb)
            ? usb.EnumerateArray().Select(d => new UsbScaleDevice(
                Vendor: Convert.ToUInt16(d.GetProperty("vendor").GetString(), 16),
                Product: Convert.ToUInt16(d.GetProperty("product").GetString(), 16),
                Name: d.GetProperty("name").GetString()!,
                Driver: d.TryGetProperty("driver", out JsonElement drv) && drv.ValueKind == JsonValueKind.String ? drv.GetString()! : "cdc-acm",
                ModelId: d.TryGetProperty("model", out JsonElement mdl) && mdl.ValueKind == JsonValueKind.String ? mdl.GetString() : null)).ToList()
            : [];
        return new ScaleCatalogData(protocols, models, chips, detection, devices);
    }

    /// <summary>
    /// The resource name is the default namespace plus folder and file name, so moving or renaming
    /// the embedded file breaks this lookup.
    /// </summary>
    private static ScaleCatalogData Load()
    {
        Assembly assembly = typeof(ScaleCatalog).Assembly;
        using Stream stream = assembly.GetManifestResourceStream("Belbeza.Core.Scales.scales.json")
            ?? throw new InvalidOperationException("Catálogo de balanças ausente (packages/scales/scales.json não foi embutido).");
        using var reader = new StreamReader(stream, Encoding.UTF8);
        return Parse(reader.ReadToEnd());
    }

    internal static SerialSettings ParseSerial(JsonElement s) =>
        new(
            Baud: s.GetProperty("baud").GetInt32(),
            DataBits: s.GetProperty("dataBits").GetInt32(),
            Parity: ParseParity(s.GetProperty("parity").GetString()!),
            StopBits: s.GetProperty("stopBits").GetInt32(),
            // O controle de fluxo é opcional no JSON; sem ele, nenhum.
            Handshake: s.TryGetProperty("handshake", out JsonElement h) ? ParseHandshake(h.GetString()!) : SerialHandshake.None);

    /// <summary>O codinome do catálogo (<c>packages/scales/scales.json</c>) para a paridade.</summary>
    public static SerialParity ParseParity(string value) => value switch
    {
        "none" => SerialParity.None,
        "even" => SerialParity.Even,
        "odd" => SerialParity.Odd,
        "mark" => SerialParity.Mark,
        "space" => SerialParity.Space,
        _ => throw new FormatException("Paridade inválida: " + value),
    };

    /// <summary>O codinome de <see cref="SerialHandshake"/> no catálogo.</summary>
    public static SerialHandshake ParseHandshake(string value) => value switch
    {
        "none" => SerialHandshake.None,
        "rts-cts" => SerialHandshake.RtsCts,
        "xon-xoff" => SerialHandshake.XonXoff,
        _ => throw new FormatException("Controle de fluxo inválido: " + value),
    };

    private static ScaleFrame ParseFrame(string value) => value switch
    {
        "stx-etx" => ScaleFrame.StxEtx,
        "stx-cr" => ScaleFrame.StxCr,
        "p03" => ScaleFrame.P03,
        "label" => ScaleFrame.Label,
        "position" => ScaleFrame.Position,
        _ => throw new FormatException("Quadro de balança inválido: " + value),
    };

    private static ScaleStabilitySource ParseStability(string value) => value switch
    {
        "flag" => ScaleStabilitySource.Flag,
        "only-stable" => ScaleStabilitySource.OnlyStable,
        "software" => ScaleStabilitySource.Software,
        _ => throw new FormatException("Estabilidade inválida: " + value),
    };
}
