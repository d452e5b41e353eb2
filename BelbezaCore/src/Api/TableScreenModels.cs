using System.Collections.Generic;

namespace Belbeza.Core.Api;

/// <summary>
/// Area (sector) model: a contiguous inclusive range of table numbers,
/// optionally attached to one or more stations.
/// </summary>
public sealed record TableArea(string Id, string Name, int FromNumber, int ToNumber, int Position);

/// <summary>
/// One leaf delivery route serving a station (printer / device / KDS display).
/// TargetKind disambiguates the id namespace; Name is denormalized
/// at read time because a station's routes are few and stable.
/// </summary>
public sealed record TableStationRoute(string TargetKind, string TargetId, string Name);

/// <summary>
/// A named production point (cosina / barra), with any number of routes. Routes are
/// BOUND to stations by the Flujo de pedidos matrix (a station's treatment on
/// a state is its set of bound routes); the station roster lives in Pedidos settings.
/// </summary>
public sealed record TableStation(string Id, string Name, int Position, IReadOnlyList<TableStationRoute> Routes);
