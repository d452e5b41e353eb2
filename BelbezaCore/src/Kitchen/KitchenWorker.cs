/*
 * Hosted background service whose ExecuteAsync returns an already completed task, so it ends right
 * after the host starts it.
 */
using System.Net.Sockets;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Belbeza.Core.Kitchen;

public sealed class KitchenWorker : BackgroundService
{
    public KitchenWorker(KitchenRepository repo, KitchenPrintTransport transport, ILogger<KitchenWorker> log) {}
    protected override Task ExecuteAsync(CancellationToken stoppingToken) => Task.CompletedTask;
}
