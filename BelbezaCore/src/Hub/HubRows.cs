using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

// Records plenos dos artefatos do Hub: o Hub é dono dos
// campos; o campo desconhecido vai para `Extra` e volta IDÉNTICO no
// PUT/GET (senão apagaria o que o waveport escreveu). Os samples em
// tests/fixtures/hub/ criam este round-trip.

/// <summary>
/// Pedido da praça — `hub/<station>/order/inbox/<ticketId>.json`. Datas
/// ISO-8601 UTC com offset.
/// </summary>
public sealed class TicketRow
{
    public string Id { get; set; } = "";                       // ULID
    public string StationId { get; set; } = "";                // "waveport"
    public string AccountId { get; set; } = "";                // "acc-praca"
    public int Number { get; set; }                            // 1..n do dia
    /// <summary>
    /// Zero is allowed, so it cannot serve as a "no table" test on its own.
    /// </summary>
    public int TableNumber { get; set; }                       // mesa liberada (pode ser 0)
    public string WaiterName { get; set; } = "";
    public string Kind { get; set; } = "order";                // "order"
    public List<TicketLineRow> Lines { get; set; } = new();
    public DateTimeOffset CreatedAt { get; set; }
    /// <summary>
    /// Null until the ticket is claimed; DoneAt follows the same rule for completion.
    /// </summary>
    public DateTimeOffset? ClaimedAt { get; set; }
    public string? ClaimedBy { get; set; }                     // membro da cozinha
    public DateTimeOffset? DoneAt { get; set; }

    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>Uma linha do pedido da praça: descrição, quantidade, observação e a pizza composta.</summary>
public sealed class TicketLineRow
{
    public string Description { get; set; } = "";
    public decimal Quantity { get; set; }
    public string? Note { get; set; }
    public JsonObject? Pizza { get; set; }
}

/// <summary>
/// Configuração de COUVERT — `hub/<station>/settings/current.json`.
/// A praça escreve sem `updatedAt`/`updatedBy`; o Hub
/// carimba em todo PUT. `Extra` preserva campos futuros (idempotência).
/// </summary>
public sealed class SettingsRow
{
    public bool CoverEnabled { get; set; }
    /// <summary>
    /// Whole cents in a long; 1500 means 15.00 per cover.
    /// </summary>
    public long CoverCents { get; set; }
    public DateTimeOffset? UpdatedAt { get; set; }
    public string? UpdatedBy { get; set; }
    /// <summary>
    /// Nullable so an absent key can be told apart from an explicit false.
    /// </summary>
    public bool? DailyReset { get; set; }                      // numeração diária
    public bool? PracaEnabled { get; set; }                    // Gestor: modo cozinha desligado
    public string? Numbering { get; set; }                     // "daily" | "continuous"

    /// <summary>
    /// Serviço no ticket (Gestor; waveport `service.cjs`). Ausentes no
    /// PUT inicial do waveport; `null` = valor PADRÃO (serviço ligado
    /// 10% e fecho de mesa por inatividade) — NÃO caros
    /// como antes (`service:false`/`idle:0`).
    /// </summary>
    public bool ServiceEnabled { get; set; } = true;
    /// <summary>
    /// Basis points: 1000 is 10.00%, so a 2550-cent bill gives 255 cents of service at the default.
    /// </summary>
    public int ServiceBp { get; set; } = 1000;                 // 1000 = 10,00%
    /// <summary>
    /// The initializer applies when the key is absent from the JSON, so a missing key means 30
    /// minutes, while an explicit 0 disables idle closing.
    /// </summary>
    public int IdleMinutes { get; set; } = 30;                 // 0 = nunca fechar por inatividade

    /// <summary>
    /// Same round-trip rule as the other rows: settings keys added later survive a
    /// read-modify-write here.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>
/// Comandeira do Garçom — DUAS peças do mesmo artefato:
///  - snapshot do Gestor → waveport: `io.emit('comandeira:data', `
///    `{ settings, items, company })`;
///  - fila do waveport → Gestor: `tickets`, numeração da comandeira, que
///    NÃO é a dos pedidos. Os tickets NUNCA descem para a comandeira
///    (isolamento de musculatura, motivação exata).
/// C# lê / PHP escreve. `Extra` preserva o que o parceiro acrescentar.
/// </summary>
public sealed class ComandeiraRow
{
    /// <summary>
    /// Held as raw JSON nodes, so keys inside are passed through without a fixed C# shape.
    /// </summary>
    public JsonObject? Settings { get; set; }   // { printerId, autoConfirmSec }
    public JsonArray? Items { get; set; }       // cardápio (a partir do PHP: StationMenuItem)
    public JsonObject? Company { get; set; }    // { name, city, fantasyName, document, taxRegime }
    /// <summary>
    /// Defaults to an empty list, so a file without the key reads as no numbers used.
    /// </summary>
    [JsonPropertyName("usedToday")] public List<int> UsedToday { get; set; } = new();   // números já consumidos HOJE (tolerância a atraso)

    // Logo do recibo-convite (espelho em `logo.bin` como a coleta de
    // espelhos). PUT vindo do Gestor/Central: bytes escritos
    // atomicamente + flag `imagePrint` da impressora mirror. Os dois
    // campos seguintes são a PEÇA DE RETORNO para a Central: printLogo
    // (flag da impressora mirror), logoUpdatedAt (carimbo do MAIS
    // RECENTE: logoUpdatedAt > imageUpdatedAt ⇒ snapshot da Comandeira,
    // senão devolve bits) e logoReset:true ⇒ a Central
    // APAGA bits+cache (remoção comunicada). Extra preserva o resto.
    [JsonPropertyName("printLogo")] public bool? PrintLogo { get; set; }
    /// <summary>
    /// Kept as the raw string, not a parsed date; any comparison against imageUpdatedAt works on
    /// whatever text the writer produced.
    /// </summary>
    [JsonPropertyName("logoUpdatedAt")] public string? LogoUpdatedAt { get; set; }

    /// <summary>
    /// Unknown JSON members land here on read and are written back on serialize, so a PUT then GET
    /// returns fields this class does not model unchanged; removing the attribute would drop them.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>
/// Atendimento — senha do recibo-convite, comificada (waveport
/// ticket-comandeira.js fonte única). UMA peça POR MESA EM
/// ATENDIMENTO — `hub/<station>/comandeira/tickets/<id>.json` — para que
/// o Apagar-on-read do archive remova só o entregue (artefato único
/// com 2+ escritores concorrentes = muda do apagamento). `requestId` = dedup intra-unidade: REENVIO da mesma mesa
/// atualiza a MESMA peça (dono: o waveport, que enxerga os reenviados).
/// Só od/dl (o print mirror 'comandeira' carimba o resto). `Ticket` é o
/// objeto inteiro — passthrough, sem campos tocados nem perdidos.
/// </summary>
public sealed class ComandeiraTicketRow
{
    public string Id { get; set; } = "";          // "tk-<erp>-c<mesa>"
    /// <summary>
    /// A resend for the same table carries the same value and updates this same file instead of
    /// creating a second one.
    /// </summary>
    public string RequestId { get; set; } = "";
    // LIVRE por natureza: o waveport decide as chaves (od/dl hoje).
    public JsonObject Ticket { get; set; } = new();
}
