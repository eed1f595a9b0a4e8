/*
 * Runs tests that need the socket.io server, which is started with node on a free loopback port
 * for each test. The constructor waits for the server's first output line, and Dispose closes
 * every opponent's client before it kills the server. Until is the one waiting loop: it runs host
 * frames in real time until a condition holds, and both Join and Opponent.Next rely on it.
 * StartMatch chains Join, NewOpponent and the invite and accept exchange, and it returns once the
 * game has built a 64-cell board.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// A test with the server stand-in on a free loopback port, the host's scene as one player and,
/// as the other, a plain socket.io client that sends what the other game would.
/// </summary>
public abstract class NetworkTest : GameTest
{
    /// <summary>
    /// The server process belongs to this test alone and is killed in Dispose.
    /// </summary>
    readonly Process server;
    protected readonly string url;
    /// <summary>
    /// Every opponent made by NewOpponent is kept here so that Dispose can close its client.
    /// </summary>
    readonly List<Opponent> opponents = new List<Opponent>();

    protected NetworkTest()
    {
        int port = FreePort();
        // The same port goes into the server's arguments and into url, so the game and each
        // opponent reach this server.
        url = "http://127.0.0.1:" + port;
        // Four levels above the test output folder is used as the working directory, and the
        // relative script path is resolved from it.
        string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        server = Process.Start(new ProcessStartInfo("node", "stubs/server/server.js " + port)
        {
            WorkingDirectory = root,
            RedirectStandardOutput = true,
        });
        // ReadLine blocks until the server prints its first line, so no test starts until that
        // line has arrived and contains "listening".
        Assert.Contains("listening", server.StandardOutput.ReadLine());
    }

    public override void Dispose()
    {
        base.Dispose();
        foreach (Opponent opponent in opponents)
        {
            opponent.Dispose();
        }
        server.Kill();
        // The exit is awaited so the process has ended before Dispose returns.
        server.WaitForExit();
    }

    /// <summary>Runs frames in real time until the condition holds, for at most ten seconds.</summary>
    protected void Until(Func<bool> condition, string what)
    {
        // met keeps the last result, so the assert reports what the loop saw and does not call the
        // condition again.
        bool met = false;
        // Real time is on only while waiting, and it is turned off before the assert so that a
        // timeout does not leave it on.
        host.realTime = true;
        var clock = Stopwatch.StartNew();
        // The condition is checked before each frame, so one that already holds runs no frame, and
        // it gets a last check once the ten seconds are up.
        while (!(met = condition()) && clock.Elapsed.TotalSeconds < 10)
        {
            host.Frame();
        }
        host.realTime = false;
        Assert.True(met, "timed out waiting for " + what);
    }

    protected string Screen()
    {
        return host.Run("look");
    }

    /// <summary>The game joins the lobby as the player with this name.</summary>
    protected void Join(string name)
    {
        StartGame(url);
        // The name is typed only once the socket reports connected, and onLogged confirms the
        // join.
        Until(() => NetworkManager2.instance.socket.IsConnected, "the connection");
        host.Run("type " + name);
        host.Run("click NetworkManager2.EmitJoinRoom");
        Until(() => NetworkManager2.instance.onLogged, "joining");
    }

    protected Opponent NewOpponent(string name)
    {
        var opponent = new Opponent(url, name);
        opponents.Add(opponent);
        // Only a game that has already joined waits for the opponent's object, which is named by
        // the opponent's id, to appear in its scene.
        if (NetworkManager2.instance.onLogged)
        {
            Until(() => GameObject.Find(opponent.id), name + " in the lobby");
        }
        return opponent;
    }

    /// <summary>Alice joins, Bob joins, Alice invites Bob with her colour and battle option, Bob accepts.</summary>
    protected Opponent StartMatch(string color, int battleOption = 0)
    {
        Join("Alice");
        Opponent bob = NewOpponent("Bob");
        host.Run("click NetworkManager2.SetCurrentInvetedUser " + bob.id);
        host.Run("click NetworkManager2.SetMycolor " + color);
        host.Run("select " + battleOption);
        host.Run("click NetworkManager2.EmitInvite");
        // The invite's player1_id is sent back with Bob's id as his acceptance.
        Dictionary<string, string> invite = bob.Next("RECEIVE_INVITE", this);
        bob.Emit("ACEPT_INVITE", new Dictionary<string, string> { { "player1_id", invite["player1_id"] }, { "player2_id", bob.id } });
        // The loaded board is recognised by its 64 cells.
        Until(() => ChessLevelGenerator.instance.boardList.Count == 64, "the board");
        return bob;
    }

    /// <summary>What stands on a square of the screen's board.</summary>
    protected static string At(string screen, string square)
    {
        // The row is the line that starts with a space, the rank digit and a space. Square "e4"
        // picks the line starting " 4 ", and First throws if there is none.
        string row = screen.Split('\n').First(line => line.StartsWith(" " + square[1] + " "));
        // After that three-character prefix, the column letter indexes the pieces: 'e' - 'a' = 4,
        // which is the fifth entry.
        return row.Substring(3).Split(' ', StringSplitOptions.RemoveEmptyEntries)[square[0] - 'a'];
    }

    public sealed class Opponent : IDisposable
    {
        /// <summary>
        /// Only these events are recorded. Handlers are added before connecting, so none of them
        /// can arrive unrecorded.
        /// </summary>
        static readonly string[] Events =
        {
            "JOIN_SUCCESS", "SPAWN_PLAYER", "RECEIVE_INVITE", "PLAYER_ALREAD_PLAY", "RECUSE_INVITE", "PLAYER_GET_OUT",
            "HABILITE_INVITE", "DESABILITE_INVITE", "START_GAME", "UPDATE_DESTROY_CELL_OBJECT", "UPDATE_CELL",
            "UPDATE_CASTLE", "UPDATE_CHECK_MATE", "UPDATE_CHECK", "UPDATE_TIME_OUT", "UPDATE_GIVE_UP", "USER_DISCONNECTED",
        };
        readonly SocketIOClient.SocketIO client;
        /// <summary>
        /// Handlers append from the socket client's threads while the test thread takes entries, so
        /// every access locks this list.
        /// </summary>
        readonly List<(string name, Dictionary<string, string> data)> received = new List<(string, Dictionary<string, string>)>();
        public readonly string id;

        public Opponent(string url, string name)
        {
            client = new SocketIOClient.SocketIO(new Uri(url), new SocketIOClient.SocketIOOptions { Reconnection = false });
            foreach (string e in Events)
            {
                client.On(e, ctx =>
                {
                    lock (received)
                    {
                        received.Add((e, ctx.GetValue<Dictionary<string, string>>(0)));
                    }
                    return Task.CompletedTask;
                });
            }
            client.ConnectAsync().Wait();
            Emit("JOIN_ROOM", new Dictionary<string, string> { { "name", name } });
            Dictionary<string, string> joined = null;
            // This polls up to 500 times with 10 ms sleeps, about five seconds. If JOIN_SUCCESS
            // never arrives, joined stays null and the next line throws.
            for (int i = 0; i < 500 && (joined = Take("JOIN_SUCCESS")) == null; i++)
            {
                Thread.Sleep(10);
            }
            id = joined["id"];
        }

        public void Emit(string name, Dictionary<string, string> data)
        {
            // Wait blocks until the emit finishes, so events go out in the order of the calls.
            client.EmitAsync(name, new object[] { data }).Wait();
        }

        /// <summary>The first event of that name not yet taken, waited for while the game runs frames.</summary>
        public Dictionary<string, string> Next(string name, NetworkTest test)
        {
            Dictionary<string, string> found = null;
            // The lambda stores what it took, and the game keeps running frames meanwhile, so it
            // can send the awaited event.
            test.Until(() => (found = Take(name)) != null, name);
            return found;
        }

        Dictionary<string, string> Take(string name)
        {
            lock (received)
            {
                // FindIndex picks the earliest match. Removing it means repeated events of one
                // name come back one per call, in arrival order.
                int index = received.FindIndex(e => e.name == name);
                if (index < 0)
                {
                    return null;
                }
                Dictionary<string, string> data = received[index].data;
                received.RemoveAt(index);
                return data;
            }
        }

        /// <summary>Names of the events received so far and not yet taken.</summary>
        public List<string> Pending()
        {
            lock (received)
            {
                // The names are copied under the lock, so the caller's list does not change as
                // events arrive.
                return received.Select(e => e.name).ToList();
            }
        }

        /// <summary>Moves a piece of the other game's by layout cell ids, as its EmitUpdateBoard sends it.</summary>
        public void Move(string enemyId, string from, string to, string objType, string color)
        {
            // The old cell is destroyed first and the new one is updated second, both addressed to
            // enemyId.
            Emit("DESTROY_CELL_OBJECT", new Dictionary<string, string> { { "player2_id", enemyId }, { "cellId", from }, { "objType", objType } });
            Emit("UPDATE_CELL", new Dictionary<string, string>
            {
                { "player2_id", enemyId }, { "cellId", to }, { "cellType", "BOARD_CELL_BLUE" }, { "objType", objType }, { "color", color },
            });
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
