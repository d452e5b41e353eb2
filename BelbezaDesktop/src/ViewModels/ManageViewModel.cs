using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Scales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>An (option, label) pair for a dialog-local chip group.</summary>
public sealed record Choice<T>(T Value, string Label)
{
    /// <inheritdoc />
    public override string ToString() => Label;
}

/// <summary>The one button of the scale connection assistant's detected row: lists the
/// protocol and the port that reached it, and applies them as the settings.</summary>
public sealed record DetectedRow(DetectedScale Found)
{
    /// <summary>The first line: the protocol and the port it answered on.</summary>
    public string Title => (Found.Settings.Model?.DisplayName ?? Found.Settings.ProtocolId)
                           + " · " + Found.Port.Port;

    /// <summary>The second line: the chip when the cable carries one, and the live reading.</summary>
    public string Subtitle =>
        (Found.Port.Device is null
            ? (Found.Port.Chip is { } chip ? "Cabo USB-serial " + chip + " · " : "")
            : "USB da balança · ")
        + Found.Settings.Serial + " · " + (Found.Sample.HasWeight
            ? "leu " + ScaleFormat.Kg(Found.Sample.Grams!.Value)
            : ScaleStabilizer.Describe(Found.Sample.State));
}

/// <summary>One row of the scale conversation log.</summary>
public sealed record ScaleLogRow(string Time, string Sent, string Received, string Result,
                                 bool Ok, string Hex);
