using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Como a balança deste PDV chega à serial: pela toledo-bridge local (hardwareHealth.bridge.link em <c>src/Belbeza.Server/Toledo/ToledoHardware.cs</c>) ou conectada à serial direto do Core (link <c>direct</c>, ver <c>src/Belbeza.Core/Scales/ScaleManager.cs</c>). Campos de identidade vêm preenchidos do link direto e ficam null no da ponte. Modelo por enquanto fixo no Toledo Prix 3 Fit (protocolo <c>Toledo_3206</c>, PDV de balança envia pelo coletor).</summary>
public sealed record ScaleLinkInfo(string? Modelo, string? Porta, string? ProtocoloSugerido, bool? PesoEstavel, bool? NoZero, bool? RespostaPingEco, bool? MonitoramentoContinuo);

/// <summary>Saúde do leitor/teclado USB de código de barras acoplado ao PDV (<c>src/Belbeza.Server/Scanner/ScannerManager.cs</c>).</summary>
public sealed record ScannerHealth(bool Acoplado, long UltimaLeituraEm);

/// <summary>Presença do Player Tupimidia (cliente.exe STANDALONE v1.1.7, namespace Belbeza.Player.* no Core .NET 10) na máquina. <c>pid</c>/<c>porta</c> vêm do watchdog + HttpControlServer no Player, <c>lan.transportes</c>/<c>lan.playlistVersao</c> do SyncCoordinator (CMS pareado).</summary>
public sealed record PlayerStatus(bool Instalado, string? Versao, int? Pid, int? Porta, bool Rodando = false);

/// <summary>Agregado de saúde das pontes de hardware na sessão.</summary>
public sealed record HardwareHealth(ScaleLinkInfo? Balanca, ScannerHealth? Scanner, PlayerStatus? Player);
