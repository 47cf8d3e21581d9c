/*
 * Common contract for a SignalR hub: exposes its HubConnection and name, connect, disconnect and
 * initialize methods, and close, connect and reconnect events.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;

namespace Sysavan.Presentation.WebSocket
{
    public interface IHub
    {
        HubConnection connection { get; }
        string name { get; }

        event Action<Hub, Exception> onClose;
        event Action<Hub, bool> onConnect;
        event Action<Hub, string> onReconnect;

        Task<bool> Connect();
        Task Disconnect();
        void Initialize();
    }
}
