namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// A phone or card machine that talked to this store PC: its name, and the address with how long
/// ago it was seen.
/// </summary>
public sealed record HubPeerRow(string Name, string Detail);
