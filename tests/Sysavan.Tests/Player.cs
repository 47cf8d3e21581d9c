using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Example;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Account;
using Sysavan.Presentation.ServiceRunners;
using UnityEngine;
using Zenject;

namespace Sysavan.Tests
{
    // A player of the example host on the server stand-in started in-process, as the README's start command runs them.
    sealed class Player : IDisposable
    {
        /// <summary>
        /// A fresh folder per player, so two devices never share saved data.
        /// </summary>
        public readonly string data = Path.Combine(Path.GetTempPath(), "sysavan-" + Guid.NewGuid().ToString("N"));
        public readonly int port;
        public readonly StringWriter console = new StringWriter();
        /// <summary>
        /// Kept so Dispose can restore the process-wide console writer.
        /// </summary>
        readonly TextWriter _stdout = Console.Out;
        public GameServer.Server server;

        public Player(bool withServer = true)
        {
            // Port 0 lets the OS pick a free port; stopping the probe lets the server bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            if (withServer)
                StartServer();
            // Output written from several threads goes into one shared writer, so it is wrapped as
            // synchronized.
            Console.SetOut(TextWriter.Synchronized(console));
        }

        // A second device on the first one's server (its own data folder); the first player's server serves both.
        public Player(Player first) : this(false) => port = first.port;

        public void StartServer(GameServer.State state = null) => server = GameServer.Server.Start(port, null, state);

        public void Boot() => Host.Boot(data, port);

        public bool Until(Func<bool> condition, double seconds = 30) => EngineHost.RunUntil(condition, seconds);

        public T Service<T>() => ProjectContext.Instance.Container.Resolve<T>();

        public MessageBox messageBox => DialogBoxManager.current ? DialogBoxManager.current.GetComponentInChildren<MessageBox>() : null;

        public AccountUI accountUI => UnityEngine.Object.FindObjectOfType<AccountUI>();

        // Scene 1 is up and has fetched this device's guest accounts (its progress box is gone).
        public bool AtLogin() => Until(() => accountUI && !DialogBoxManager.current.GetComponentInChildren<ProgressBox>());

        public bool AtHome() => Until(() => EngineHost.activeSceneIndex == 2);

        public string Type(string line)
        {
            var output = new StringWriter();
            CommandConsole.Execute(line, output);
            return output.ToString();
        }

        // Boots a new device and makes a guest with "new game": logged in, back at home.
        public void NewGame()
        {
            Boot();
            if (!AtLogin()) throw new TimeoutException("scene 1 not reached");
            Type("click AccountUI/registerAsGuestButton");
            if (!AtHome()) throw new TimeoutException("scene 2 not reached");
        }

        // Runs a service job through the game's ServiceRunner, silently, to its end.
        public void Run(IEnumerator job)
        {
            var done = false;
            // done is set only from onFinish; Until pumps frames for up to 30 seconds waiting for
            // it.
            Service<ServiceRunner>().Run(job, progress: true).onFinish = () => done = true;
            if (!Until(() => done)) throw new TimeoutException("service job did not finish");
        }

        public void Dispose()
        {
            EngineHost.Reset();
            server?.Dispose();
            Console.SetOut(_stdout);
            PlayerPrefs.Reload();
            // A folder that cannot be removed is left behind rather than failing the test.
            try { Directory.Delete(data, true); } catch (IOException) { }
        }
    }
}
