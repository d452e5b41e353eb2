using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Mensagem preEmit (contrato acordado): response = COMPORTAMENTO da orientação — "cancel" = CANCELA (true desfazer aviso) | "mostrar" = usa o texto do WhatsApp DESTE SQUAD (o ?text= da URL é canal de origem, NÃO o comportamento deste squad) | OMITIDO = preview num clique só. documento/nota = método da fonte (id=WA|DF) — discriminador do ramo fixo (ambos os squads). Upload sincronizado em-saída.</summary>
public record PreEmitConfig(
    [property: JsonPropertyName("mode")] bool Mode,
    [property: JsonPropertyName("response")] string? Response,
    [property: JsonPropertyName("documento")] JsonElement? Documento,
    [property: JsonPropertyName("nota")] JsonElement? Nota);
