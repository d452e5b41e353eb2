namespace Belbeza.Desktop.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using System.Windows.Threading;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Core.Services;

// The waiter login with live resolution: the keypad types it, a pause looks it
// up and the name is drawn back — the same feedback the Belbeza sale keypad (on the
// terminal / iPad) gives for a code. The rules — pause length, stale results,
// what ready means — live in Belbeza.Core's WaiterLogin so they are unit-tested;
// this is the timer and marshalling.
//
// Used both when a table is launched and when the pin login changes; the owner
// says which, and Required says whether a login must end resolved.
public sealed partial class WaiterLoginViewModel : ObservableObject
{
    private readonly TableService _service;
    private readonly TableWords _words;
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// Only a call that did not complete at once is kept, so ResolveNowAsync can wait for a lookup
    /// the timer started.
    /// </summary>
    private Task _pending = Task.CompletedTask;   // the last lookup that did not finish at once

    public WaiterLogin Login { get; } = new();

    public WaiterLoginViewModel(TableService service, TableWords words, bool required = true,
        TableWaiterResolved? carried = null)
    {
        _service = service;
        _words = words;
        // A carried waiter makes the login optional even when required is asked for.
        Required = required && carried is null;
        Carried = carried;
        _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(450) };
        _timer.Tick += (_, _) =>
        {
            // The timer fires once per pause; it is restarted only by a further change of text.
            _timer.Stop();
            _ = ResolveAsync();
        };
        Login.Changed += (_, _) =>
        {
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(Ready));
            OnPropertyChanged(nameof(Found));
            OnPropertyChanged(nameof(Failed));
            OnPropertyChanged(nameof(WaiterId));
            Changed?.Invoke(this, EventArgs.Empty);
        };
    }

    // The pin already carries a waiter when the login is changed: it stands,
    // and there is nothing to resolve (Carried), on opening and on confirm.
    public bool Required { get; }

    public event EventHandler? Changed;

    [ObservableProperty] private string text = "";

    public string Status => Login.Status;
    public bool Ready => !Required || Login.Ready;
    public bool Found => Login.Resolved is not null;
    public bool Failed => Login.Error is not null;
    public string? WaiterId => Required ? Login.WaiterId : Carried?.UserId;
    public TableWaiterResolved? Carried { get; }

    // What the launch carries: typed when a login is required, else the carried one.
    public TableWaiterResolved? Resolved => Required ? Login.Resolved : Carried;

    partial void OnTextChanged(string value)
    {
        _timer.Stop();
        // The lookup is scheduled only when the text really changed and is not empty; clearing the
        // text never starts a lookup.
        if (Login.SetText(value) && Login.Text.Length > 0)
            _timer.Start();
    }

    [RelayCommand]
    private Task ResolveAsync()
    {
        _timer.Stop();
        // Errors from the service are reported through the words' Error text rather than thrown
        // here.
        var call = Login.ResolveAsync((login, ct) => _service.ResolveWaiterAsync(login, ct), _words.Error);
        if (!call.IsCompleted) _pending = call;
        return call;
    }

    // "Check it now": resolve, wait for any lookup still in flight, and say
    // whether the login is ready.
    public async Task<bool> ResolveNowAsync()
    {
        await ResolveAsync();
        // The pending lookup may be an earlier one still in flight; awaiting it ensures Ready
        // reflects the finished result.
        await _pending;
        return Ready;
    }

    public void Reset()
    {
        _timer.Stop();   // its tick may still be queued behind the lookup it is chasing
        Text = "";
    }

    public void Stop() => _timer.Stop();
}
