using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>A test on the host program's own scene, started as the program starts it.</summary>
public abstract class GameTest : SceneTest
{
    protected Host host;

    protected void StartGame(string url = null)
    {
        host = Host.Build(url ?? "http://127.0.0.1:" + FreePort());
        host.Run("look");
    }

    protected static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public override void Dispose()
    {
        Application.Quit();
        base.Dispose();
    }
}
