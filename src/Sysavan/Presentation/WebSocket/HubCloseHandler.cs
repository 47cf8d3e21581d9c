/*
 * Keeps a list of hubs and reconnects any hub that closes with an error; closes with a null error
 * are left alone.
 */
using Sysavan.Core.Dialogs;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sysavan.Presentation.WebSocket
{
    public class HubCloseHandler
    {
        List<IHub> _hubs = new List<IHub>();

        public void Add(IHub hub)
        {
            hub.onClose += OnClose;
            if (_hubs.Contains(hub))
                return;

            Debug.LogWarning($"{hub.name} Added!!!");
            _hubs.Add(hub);
        }

        public void Remove(IHub hub)
        {
            Debug.LogWarning($"{hub.name} Closed!!!");
            hub.onClose -= OnClose;
            _hubs.Remove(hub);
        }

        async void OnClose(IHub hub, Exception error)
        {
            if (error == null)
                return;

            // Connect loops until a start succeeds, and returns false at once if the hub is not
            // Disconnected.
            await hub.Connect();
        }
    }
}
