/*
 * Drives the game through the host's text commands (type, click, select) while second clients join
 * the same lobby, and checks both the game's screen text and the messages those clients send and
 * receive. The tests cover joining with a name, lobby rows appearing and leaving, and invites that
 * are sent, answered, refused or accepted. Opponent messages arrive asynchronously, so each check
 * of their effect first waits with Until. Lobby rows are read as lines of screen text, in which
 * the markers after a name show whether the row and its play button are greyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Jobs 4 to 8: join, the lobby roster, invite, refuse, accept.</summary>
public class LobbyJobTests : NetworkTest
{
    [Fact]
    public void ANameJoinsTheLobbyAndAnEmptyNameIsAskedFor()
    {
        // Passing url, rather than letting StartGame pick a free port with nothing behind it, lets
        // the socket connect, which the Until below waits for.
        StartGame(url);
        Until(() => NetworkManager2.instance.socket.IsConnected, "the connection");
        // host.Run returns the screen text after the command, so the empty-name alert can be
        // checked straight from the click's result.
        Assert.Contains("alertDialogText: Please enter your name", host.Run("click NetworkManager2.EmitJoinRoom"));
        Opponent bob = NewOpponent("Bob");
        // The refused join must leave the game logged out, even after another player has joined.
        Assert.False(NetworkManager2.instance.onLogged);

        host.Run("type Alice");
        host.Run("click NetworkManager2.EmitJoinRoom");
        Until(() => NetworkManager2.instance.onLogged, "joining");
        string screen = Screen();
        Assert.Contains("lobbyRoom", screen);
        // Alice's own row is greyed and has no play button, while Bob's row offers one.
        Assert.Contains("player Alice id " + NetworkManager2.instance.myPlayer.id + " (greyed)\n", screen);
        Assert.Contains("player Bob id " + bob.id + " [play]\n", screen);
        // Bob, already in the lobby, is told of the newcomer by a SPAWN_PLAYER that carries her
        // name.
        Assert.Equal("Alice", bob.Next("SPAWN_PLAYER", this)["name"]);
    }

    [Fact]
    public void PlayersAppearAreGreyedDuringTheirMatchAndLeaveOnDisconnect()
    {
        Join("Alice");
        Opponent bob = NewOpponent("Bob");
        Opponent carol = NewOpponent("Carol");
        Assert.Contains("player Carol id " + carol.id + " [play]\n", Screen());

        // Bob invites Carol directly, so Alice only watches the rows of two other players change.
        bob.Emit("INVITE", new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", carol.id }, { "color", "white" }, { "battleTime", "3" } });
        carol.Next("RECEIVE_INVITE", this);
        carol.Emit("ACEPT_INVITE", new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", carol.id } });
        // Each lobby row is an object named with the player's id, and its Button stops being
        // interactable while that player is in a match.
        Until(() => !GameObject.Find(bob.id).GetComponent<UnityEngine.UI.Button>().interactable, "the match");
        string screen = Screen();
        Assert.Contains("player Bob id " + bob.id + " (greyed) [play greyed]\n", screen);
        Assert.Contains("player Carol id " + carol.id + " (greyed) [play greyed]\n", screen);

        bob.Emit("GIVE_UP", new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", carol.id } });
        Until(() => GameObject.Find(bob.id).GetComponent<UnityEngine.UI.Button>().interactable, "the match to end");
        Assert.Contains("player Carol id " + carol.id + " [play]\n", Screen());

        carol.Dispose();
        Until(() => !Screen().Contains("Carol"), "Carol to leave");
        Assert.Contains("player Bob id " + bob.id + " [play]\n", Screen());
    }

    [Fact]
    public void AnInviteCarriesColourAndTimeAndAnInvitedPlayerGetsTheOppositeColour()
    {
        Join("Alice");
        Opponent bob = NewOpponent("Bob");
        // Choosing Bob as the invitee opens the invite panel, where colour and time are set before
        // sending.
        host.Run("click NetworkManager2.SetCurrentInvetedUser " + bob.id);
        Assert.Contains("hudInvite", Screen());
        host.Run("click NetworkManager2.SetMycolor black");
        // Dropdown option 1 goes out as battleTime "5", as the RECEIVE_INVITE below shows.
        host.Run("select 1");
        Assert.DoesNotContain("hudInvite", host.Run("click NetworkManager2.EmitInvite"));
        Dictionary<string, string> invite = bob.Next("RECEIVE_INVITE", this);
        Assert.Equal("Alice", invite["name"]);
        Assert.Equal("black", invite["player1_color"]);
        Assert.Equal("5", invite["battleTime"]);
        Assert.False(NetworkManager2.instance.myPlayer.myTurn);

        // Bob sends the colour he plays, black, so Alice takes white and the first move, and his
        // battleTime string "10" is read as the integer 10.
        bob.Emit("INVITE", new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", NetworkManager2.instance.myPlayer.id }, { "color", "black" }, { "battleTime", "10" } });
        Until(() => HUDCanvasManager.instance.hudReceivedInvite.enabled, "the invitation");
        Assert.Contains("txtInvite: Bob calling  to you!", Screen());
        Assert.Equal("white", NetworkManager2.instance.myPlayer.myColor);
        Assert.True(NetworkManager2.instance.myPlayer.myTurn);
        Assert.Equal(10, NetworkManager2.instance.battleTime);
    }

    [Fact]
    public void InvitingAPlayerInAMatchOrGoneIsAnswered()
    {
        Join("Alice");
        Opponent bob = NewOpponent("Bob");
        Opponent carol = NewOpponent("Carol");
        bob.Emit("INVITE", new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", carol.id }, { "color", "white" }, { "battleTime", "3" } });
        carol.Next("RECEIVE_INVITE", this);
        carol.Emit("ACEPT_INVITE", new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", carol.id } });
        bob.Next("START_GAME", this);

        host.Run("click NetworkManager2.SetCurrentInvetedUser " + carol.id);
        host.Run("click NetworkManager2.EmitInvite");
        Until(() => Screen().Contains("alertDialogText: USER IS ALREADY PLAYING!"), "the answer");
        // After the answer the invite can be sent again, and no enemy is kept for a match.
        Assert.True(NetworkManager2.instance.canSendInvite);
        Assert.Equal(string.Empty, NetworkManager2.instance.matchUsers["enemy"]);

        Opponent dave = NewOpponent("Dave");
        dave.Dispose();
        // The Unity-style bool test treats a destroyed or missing row as false, so this waits
        // until Dave's row is gone from the scene.
        Until(() => !GameObject.Find(dave.id), "Dave to leave");
        host.Run("click NetworkManager2.SetCurrentInvetedUser " + dave.id);
        host.Run("click NetworkManager2.EmitInvite");
        Until(() => Screen().Contains("alertDialogText: USER LEFT THE SERVER!"), "the answer");
        Assert.True(NetworkManager2.instance.canSendInvite);
    }

    [Fact]
    public void ARefusedInviteIsShownToTheInviter()
    {
        Join("Alice");
        Opponent bob = NewOpponent("Bob");
        host.Run("click NetworkManager2.SetCurrentInvetedUser " + bob.id);
        host.Run("click NetworkManager2.EmitInvite");
        Dictionary<string, string> invite = bob.Next("RECEIVE_INVITE", this);
        // The refusal echoes the inviter id taken from the invitation, which is how it reaches
        // Alice.
        bob.Emit("RECUSE_INVITE", new Dictionary<string, string> { { "player1_id", invite["player1_id"] }, { "player2_id", bob.id } });
        Until(() => Screen().Contains("alertDialogText: REFUSED INVITATION :("), "the refusal");
        Assert.True(NetworkManager2.instance.canSendInvite);
        Assert.Equal(string.Empty, NetworkManager2.instance.matchUsers["enemy"]);
    }

    [Fact]
    public void AcceptingLoadsTheBoardAtTheOwnEndWithNamesTurnAndClocks()
    {
        Join("Alice");
        Opponent bob = NewOpponent("Bob");
        // Bob takes white, so Alice plays black and waits for his first move.
        bob.Emit("INVITE", new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", NetworkManager2.instance.myPlayer.id }, { "color", "white" }, { "battleTime", "5" } });
        Until(() => HUDCanvasManager.instance.hudReceivedInvite.enabled, "the invitation");
        host.Run("click NetworkManager2.EmitAceptInvite");
        Dictionary<string, string> accept = bob.Next("START_GAME", this);
        Assert.Equal(bob.id, accept["player1_id"]);
        Until(() => ChessLevelGenerator.instance.boardList.Count == 64, "the board");

        string screen = Screen();
        Assert.StartsWith("canvases: gameCanvas\n", screen);
        Assert.Contains("txtTurn: Bob move", screen);
        Assert.Contains("txtPlayerName1: Alice", screen);
        Assert.Contains("txtPlayerName2: Bob", screen);
        Assert.Contains("txtChronometer1: 05:00", screen);
        // The black player sees its own pieces at the bottom.
        Assert.Equal("bk", At(screen, "e1"));
        Assert.Equal("bp", At(screen, "a2"));
        Assert.Equal("wq", At(screen, "d8"));
        Assert.Equal(".", At(screen, "e4"));
        // White moves first, so only the opponent's clock runs.
        host.Run("wait 2");
        Assert.Contains("txtChronometer1: 05:00", Screen());
        // After 2 seconds Bob's clock shows about 04:58, so only the 04:5 prefix is checked.
        Assert.Contains("txtChronometer2: 04:5", Screen());
    }
}
