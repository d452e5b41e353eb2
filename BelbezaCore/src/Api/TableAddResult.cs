using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Retorno da lançada de mesa: os ids que iriam pra cozinha (ChefeOrder.Add no desktop
/// vs CP.TableKdsSend "gorjeta/receber") — o app resolve o nome pelo menu e envia ao Koa, o
/// mesmo caminho do PDV 2.0.</summary>
public sealed record TableAddResult(
    bool Ok,
    string Error,
    List<string> Kds,
    string? KdsKind = null);
