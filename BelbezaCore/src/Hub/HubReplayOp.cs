using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>POST /replay — give-back da fila do hub no reconnect.
/// Cada op do cliente (já no formato replay exato do Api), emitida
/// online e drenada no reconnect (rede, reinstalação, clone novo) que
/// o HUB recebeu enquanto o cliente estava offline; ida e volta na
/// MESMA conexão/janela — o reporte do que aplicou sai em OUTRA
/// conexão abençoada pelo outbox, nunca aqui. Ops que a VPS já
/// tinha (OpId idempotente) voltam aplicadas no hub como duplicata
/// inerte. Resposta = reconciliação postergada (mesmo shape do
/// /reconcile): as ops que DIVERGIRAM da materialização VPS·HUB·LAN
/// entram no AnalysisWindow como qualquer outra após-lastSuccessAt.
///
/// Big-bang por design: um array único, transação única no hub — se
/// algo falhar o hub reverte TUDO e o cliente repete o array inteiro
/// (OpId dedupa o que já tinha passado). Sem checkpoint nem fatia na
/// v1: VPS·HUB·LAN são cópia byte-a-byte e o history-since-lastSuccessAt
/// é dias, não milhões de ops — confia na comunicação que existe e,
/// se o give-back na prática for demorado, troca-se por fatia
/// checkpointada aqui (comunicação pontual extra), nunca por
/// comunicação emburrecida no caminho normal.
/// </summary>
public sealed record HubReplayOp(long Seq, string OpId, string At,
  string? UserId, string? DeviceId, string Method, string Path, JsonElement Body);
