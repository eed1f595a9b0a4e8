/*
 * Plays matches between the game, whose player the tests call Alice, and a second client, Bob.
 * Alice moves by host drag commands or by setting Input directly, and each check looks at her
 * screen text and at the messages Bob receives. Play and Reply keep the two sides in step: Play
 * makes Alice's move and asserts that Bob was told of it, and Reply sends Bob's move and waits
 * until the turn is Alice's again. Squares are named as they appear on Alice's screen and turned
 * into shared cell ids by Id, so the same calls work whichever colour Alice plays.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Jobs 9 to 18: a match between the game (Alice) and a second client (Bob).</summary>
public class MatchJobTests : NetworkTest
{
    Opponent bob;

    string Alice
    {
        get { return NetworkManager2.instance.myPlayer.id; }
    }

    /// <summary>The layout cell id of a square on the game's screen, as the board messages name it.</summary>
    static string Id(string square)
    {
        int rank = square[1] - '1';
        // The row counts from the top for white and from the bottom for black, so row 0 is black's
        // home row on both boards and one id names the same square for both players; e2 for white
        // has rank 1, row 7 - 1 = 6 and column 4, giving "64", and for black "14".
        int line = NetworkManager2.instance.myPlayer.myColor == "white" ? 7 - rank : rank;
        return line + "" + (square[0] - 'a');
    }

    /// <summary>Alice drags a piece; the move must reach Bob as UPDATE_CELL.</summary>
    Dictionary<string, string> Play(string from, string to)
    {
        host.Run("drag " + from + " " + to);
        // Bob must get the destination as UPDATE_CELL and the emptied origin as
        // UPDATE_DESTROY_CELL_OBJECT; the returned UPDATE_CELL lets callers check the objType the
        // game reported.
        Dictionary<string, string> update = bob.Next("UPDATE_CELL", this);
        Assert.Equal(Id(to), update["cellId"]);
        Assert.Equal(Id(from), bob.Next("UPDATE_DESTROY_CELL_OBJECT", this)["cellId"]);
        Assert.Contains("txtTurn: Bob move", Screen());
        return update;
    }

    /// <summary>Bob moves, by the squares of Alice's screen; the turn comes back to Alice.</summary>
    void Reply(string from, string to, string objType)
    {
        // Bob plays the colour opposite to Alice's, and the Until stops Alice from moving before
        // the game has applied his move.
        bob.Move(Alice, Id(from), Id(to), objType, NetworkManager2.instance.myPlayer.myColor == "white" ? "black" : "white");
        Until(() => NetworkManager2.instance.myPlayer.myTurn, "Bob's move");
    }

    [Fact]
    public void EachPieceMovesByDragWithHighlightsAndIllegalMovesSnapBack()
    {
        bob = StartMatch("white");
        // While a pawn is held, its moves are highlighted.
        Input.mousePosition = Camera.main.WorldToScreenPoint(Host.SquarePosition("e2"));
        // Holding Fire1 down without releasing keeps the pawn picked up, so its highlights can be
        // read from the screen.
        Input.Press("Fire1");
        string held = Screen();
        Assert.Equal("wp*", At(held, "e3").Replace("wp", "") == "*" ? "wp*" : At(held, "e3"));
        // From its starting square a pawn may go two steps, so e4 is highlighted as well, but e5
        // is not.
        Assert.Equal("*", At(held, "e4"));
        Assert.Equal(".", At(held, "e5"));
        Input.Release("Fire1");
        Assert.Equal("wp", At(Screen(), "e2"));

        Assert.Equal("Pawn", Play("e2", "e4")["objType"]);
        // Not Alice's turn: the piece does not follow.
        Assert.Equal("wkn", At(host.Run("drag g1 f3"), "g1"));
        Reply("e7", "e5", "Pawn");
        string screen = Screen();
        Assert.Contains("txtTurn: Your move", screen);
        Assert.Equal("bp", At(screen, "e5"));
        Assert.Equal(".", At(screen, "e7"));

        // A blocked rook snaps back and sends nothing.
        Assert.Equal("wr", At(host.Run("drag a1 a3"), "a1"));
        // Pending shows the messages Bob has not yet read, so this proves the refused move was
        // never sent.
        Assert.DoesNotContain("UPDATE_CELL", bob.Pending());
        Assert.Equal("Knight", Play("g1", "f3")["objType"]);
        Reply("f8", "b4", "Bishop");
        // The d2 pawn is pinned to the king: moving it snaps back and sends nothing.
        screen = host.Run("drag d2 d3");
        Assert.Equal("wp", At(screen, "d2"));
        Assert.Contains("txtTurn: Your move", screen);
        Assert.DoesNotContain("UPDATE_CELL", bob.Pending());
        Assert.Equal("Bishop", Play("f1", "c4")["objType"]);
        Reply("g8", "f6", "Knight");
        Play("h2", "h4");
        Reply("b8", "c6", "Knight");
        Assert.Equal("Rook", Play("h1", "h3")["objType"]);
        Reply("a7", "a6", "Pawn");
        Assert.Equal("Queen", Play("d1", "e2")["objType"]);
        Reply("a6", "a5", "Pawn");
        // A one-square king move is not castling, so no UPDATE_CASTLE goes out.
        Assert.Equal("King", Play("e1", "f1")["objType"]);
        Assert.DoesNotContain("UPDATE_CASTLE", bob.Pending());
        screen = Screen();
        Assert.Equal("wk", At(screen, "f1"));
        Assert.Equal("wq", At(screen, "e2"));
        Assert.Equal("wr", At(screen, "h3"));
        Assert.Equal("wbi", At(screen, "c4"));
        Assert.Equal("wkn", At(screen, "f3"));

        // The f2 pawn cannot step past its knight, but its capture on g3 is still shown.
        Reply("b4", "g3", "Bishop");
        Input.mousePosition = Camera.main.WorldToScreenPoint(Host.SquarePosition("f2"));
        Input.Press("Fire1");
        Assert.Equal("bbi*", At(Screen(), "g3"));
        Input.Release("Fire1");
        Assert.Equal("wp", At(Screen(), "f2"));
    }

    [Fact]
    public void ACaptureRemovesThePieceWithAnExplosionOnBothBoards()
    {
        bob = StartMatch("white");
        Play("e2", "e4");
        Reply("d7", "d5", "Pawn");
        host.Run("drag e4 d5");
        // For a capture the game names the origin and the taken square in two messages.
        Assert.Equal(Id("e4"), bob.Next("UPDATE_DESTROY_CELL_OBJECT", this)["cellId"]);
        Assert.Equal(Id("d5"), bob.Next("UPDATE_CELL", this)["cellId"]);
        string screen = Screen();
        // The X marks the explosion on the taken square, and the explosion sound plays.
        Assert.Equal("wpX", At(screen, "d5"));
        Assert.Contains("sound: explosionAudio", screen);
        Assert.Equal(".", At(host.Run("wait 1.2"), "d5").Replace("wp", "."));

        // Bob's recapture shows the same explosion on Alice's board, and her pawn is gone from d5.
        Reply("d8", "d5", "Queen");
        screen = Screen();
        Assert.Equal("bqX", At(screen, "d5"));
        Assert.Contains("sound: explosionAudio", screen);
        Assert.DoesNotContain("wp", At(screen, "d5"));
    }

    [Fact]
    public void CastlingMovesTheRookAndIsMirroredOnTheOtherBoard()
    {
        bob = StartMatch("white");
        Play("e2", "e4");
        Reply("b8", "c6", "Knight");
        Play("g1", "f3");
        Reply("d7", "d6", "Pawn");
        Play("f1", "c4");
        Reply("c8", "e6", "Bishop");
        // Moving the king two squares toward h1 is castling: it is reported as a King move and
        // then as UPDATE_CASTLE, whose direction for the kingside is "left".
        Assert.Equal("King", Play("e1", "g1")["objType"]);
        Dictionary<string, string> castle = bob.Next("UPDATE_CASTLE", this);
        Assert.Equal("left", castle["direction"]);
        Assert.Equal("white", castle["color"]);
        string screen = Screen();
        Assert.Equal("wk", At(screen, "g1"));
        Assert.Equal("wr", At(screen, "f1"));
        Assert.Equal(".", At(screen, "h1"));

        Reply("d8", "d7", "Queen");
        Play("d2", "d3");
        // Bob castles queenside by sending his king's move and then a CASTLE message with
        // direction "right"; the rook appears on d8 only after the game handles the second.
        bob.Move(Alice, Id("e8"), Id("c8"), "King", "black");
        bob.Emit("CASTLE", new Dictionary<string, string> { { "player2_id", Alice }, { "color", "black" }, { "castle", "True" }, { "direction", "right" } });
        Until(() => At(Screen(), "d8") == "br", "the rook");
        screen = Screen();
        Assert.Equal("bk", At(screen, "c8"));
        Assert.Equal(".", At(screen, "a8"));
        Assert.Equal(".", At(screen, "e8"));
    }

    [Theory]
    [InlineData("white")]
    [InlineData("black")]
    public void APawnOnTheFarRowBecomesAQueenThatCanBeDragged(string color)
    {
        bob = StartMatch(color);
        // Each side sees its own pieces at the bottom; Bob's knight goes back and forth.
        string[] knight = { "g8", "f6" };
        int replies = 0;
        // Idle moves Bob's knight back and forth: replies 0 gives g8 to f6, replies 1 gives f6 to
        // g8, and so on.
        void Idle()
        {
            Reply(knight[replies % 2], knight[(replies + 1) % 2], "Knight");
            replies++;
        }
        // When Alice plays black, Bob moves first, so he gets one move before her first drag.
        if (color == "black")
        {
            Idle();
        }
        // The a-pawn walks to a6 and captures on b7, so it can then take the rook on a8 and
        // promote.
        foreach (string step in new[] { "a2 a4", "a4 a5", "a5 a6", "a6 b7" })
        {
            Play(step.Substring(0, 2), step.Substring(3));
            Idle();
        }
        Assert.Equal("Queen", Play("b7", "a8")["objType"]);
        string queen = color[0] + "q";
        string screen = host.Run("wait 1.2");
        Assert.Equal(queen, At(screen, "a8"));
        Idle();
        // A further move shows the new piece moves as a queen: a8 to a7 takes Bob's pawn.
        Assert.Equal("Queen", Play("a8", "a7")["objType"]);
        screen = Screen();
        Assert.Equal(queen + "X", At(screen, "a7"));
        Assert.Equal(".", At(screen, "a8"));
    }

    /// <summary>Alice clears b1, c1 and d1 while Bob's knight goes back and forth.</summary>
    void ClearTheQueenside()
    {
        bob = StartMatch("white");
        // d2 to d4 opens the bishop's path, and then knight, bishop and queen leave b1, c1 and d1
        // in turn.
        Play("d2", "d4");
        Reply("g8", "f6", "Knight");
        Play("b1", "c3");
        Reply("f6", "g8", "Knight");
        Play("c1", "f4");
        Reply("g8", "f6", "Knight");
        Play("d1", "d2");
        Reply("f6", "g8", "Knight");
    }

    [Fact]
    public void AfterCastlingRightTheKingMovesAgainNormally()
    {
        ClearTheQueenside();
        // The king's two-step toward a1 is queenside castling, sent with direction "right", and
        // the a1 rook goes to d1.
        Play("e1", "c1");
        Assert.Equal("right", bob.Next("UPDATE_CASTLE", this)["direction"]);
        Assert.Equal("wr", At(Screen(), "d1"));
        Reply("g8", "f6", "Knight");
        // The king has already castled, so a step from c1 to b1 is a plain move and leaves the
        // rook on d1.
        Assert.Equal("King", Play("c1", "b1")["objType"]);
        Assert.DoesNotContain("UPDATE_CASTLE", bob.Pending());
        string screen = Screen();
        Assert.Equal("wk", At(screen, "b1"));
        Assert.Equal("wr", At(screen, "d1"));
        Assert.Equal(".", At(screen, "c1"));
    }

    [Fact]
    public void AKingStepBesideTheCastlingSquareLeavesTheRook()
    {
        ClearTheQueenside();
        // Dropped on d1 a little toward c1, so the castling square is weighed before d1 is taken.
        Vector3 d1 = Host.SquarePosition("d1");
        // Pressing on e1 and moving in separate frames lets the game see the drag at each mouse
        // position.
        Input.mousePosition = Camera.main.WorldToScreenPoint(Host.SquarePosition("e1"));
        Input.Press("Fire1");
        host.Frame();
        // The drop point lies 0.3 of the way from d1's centre toward c1, still nearer d1, so the
        // king lands on d1 and no castling happens.
        Input.mousePosition = Camera.main.WorldToScreenPoint(d1 + (Host.SquarePosition("c1") - d1) * 0.3f);
        host.Frame();
        Input.Release("Fire1");
        Assert.Equal("King", bob.Next("UPDATE_CELL", this)["objType"]);
        string screen = Screen();
        Assert.Equal("wk", At(screen, "d1"));
        Assert.Equal("wr", At(screen, "a1"));
        Assert.DoesNotContain("UPDATE_CASTLE", bob.Pending());
    }

    [Fact]
    public void CheckIsShownOnBothSides()
    {
        bob = StartMatch("white");
        Play("e2", "e4");
        Reply("f7", "f6", "Pawn");
        // With the f-pawn moved, the queen on h5 checks along the h5 to e8 diagonal; it is not
        // mate, so no game-over dialog appears.
        Assert.Contains("alertDialogText: Check !", host.Run("drag d1 h5"));
        bob.Next("UPDATE_CHECK", this);
        Assert.False(HUDCanvasManager.instance.alertGameOverDialog.enabled);

        // Waiting lets the first check alert go away, so the Until below cannot pass on it.
        host.Run("wait 4.1");
        bob.Emit("CHECK", new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", Alice } });
        Until(() => Screen().Contains("alertDialogText: Check !"), "Bob's check");
    }

    [Fact]
    public void CheckmateIsAVictoryForTheWinnerAndReachesTheLoser()
    {
        bob = StartMatch("white");
        // Legal's mate: the knight mates a king hemmed in by its own pieces.
        Play("e2", "e4");
        Reply("e7", "e5", "Pawn");
        Play("g1", "f3");
        Reply("d7", "d6", "Pawn");
        Play("f1", "c4");
        Reply("c8", "g4", "Bishop");
        Play("b1", "c3");
        Reply("g7", "g6", "Pawn");
        Play("f3", "e5");
        Reply("g4", "d1", "Bishop");
        Play("c4", "f7");
        Assert.Contains("alertDialogText: Check !", Screen());
        Reply("e8", "e7", "King");
        // Knight to d5 mates the king on e7, and Bob is told so with Alice as player1_id.
        host.Run("drag c3 d5");
        Assert.Equal(Alice, bob.Next("UPDATE_CHECK_MATE", this)["player1_id"]);
        string screen = Screen();
        Assert.Contains("alertGameOverDialog", screen);
        Assert.Contains("alertGameOverText: Check Mate", screen);
        Assert.Contains("sound: victorySound", screen);
        Assert.Equal(Alice, bob.Next("HABILITE_INVITE", this)["player1_id"]);
    }

    [Fact]
    public void ACheckThatTheQueenCanAnswerByTakingIsNoMate()
    {
        bob = StartMatch("white");
        Play("b1", "c3");
        Reply("a7", "a6", "Pawn");
        Play("c3", "d5");
        Reply("a6", "a5", "Pawn");
        // The knight takes on c7 and checks the king hemmed in by its own pieces.
        Assert.Contains("alertDialogText: Check !", host.Run("drag d5 c7"));
        bob.Next("UPDATE_CHECK", this);
        // The queen on d8 can take the checking knight, so the game must not call mate.
        Assert.False(HUDCanvasManager.instance.alertGameOverDialog.enabled);
    }

    [Fact]
    public void ABackRankMateIsFoundThoughTheKingsSquareHidesTheSquareBehindIt()
    {
        bob = StartMatch("white");
        // Bob puts his king on g8 and takes away what could cover e8 and f8 or stand on h8.
        Play("c2", "c3");
        Reply("e8", "g8", "King");
        Play("d1", "a4");
        Reply("f8", "c8", "Bishop");
        Play("h2", "h3");
        Reply("h8", "a8", "Rook");
        Play("h3", "h4");
        Reply("d8", "b8", "Queen");
        Play("a2", "a3");
        Reply("d7", "d5", "Pawn");
        // d7 to d5 opened the a4 to e8 diagonal; the queen on e8 covers f8 and, along the rank
        // through the king, h8, so the mate is found only if h8 counts as attacked while the king
        // stands between.
        host.Run("drag a4 e8");
        Assert.Equal(Alice, bob.Next("UPDATE_CHECK_MATE", this)["player1_id"]);
        Assert.Contains("alertGameOverText: Check Mate", Screen());
    }

    [Theory]
    [InlineData("CHECK_MATE", "Check Mate", "fallSound")]
    [InlineData("TIME_OUT", "Out Of time", "victorySound")]
    [InlineData("GIVE_UP", "player give up", "victorySound")]
    public void TheOpponentsGameOverShowsTheDialog(string sent, string text, string sound)
    {
        bob = StartMatch("white");
        // Bob's CHECK_MATE means Alice is mated and hears the fall sound; his TIME_OUT or GIVE_UP
        // means she wins with the victory sound.
        bob.Emit(sent, new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", Alice } });
        Until(() => HUDCanvasManager.instance.alertGameOverDialog.enabled, "the game over");
        string screen = Screen();
        Assert.Contains("alertGameOverText: " + text, screen);
        Assert.Contains("sound: " + sound, screen);
        // Once the game is over the clocks are hidden and Alice has no turn.
        Assert.DoesNotContain("txtChronometer", screen);
        Assert.False(NetworkManager2.instance.myPlayer.myTurn);
    }

    [Fact]
    public void TheClockOfTheSideToMoveRunsOutToATimeOut()
    {
        bob = StartMatch("white");
        // With three minutes each and white to move, only Alice's clock runs: 02:5x against 03:00.
        string screen = host.Run("wait 2");
        Assert.Contains("txtChronometer1: 02:5", screen);
        Assert.Contains("txtChronometer2: 03:00", screen);
        Play("e2", "e4");
        screen = host.Run("wait 2");
        Assert.Contains("txtChronometer1: 02:5", screen);
        Assert.Contains("txtChronometer2: 02:5", screen);
        Assert.NotEqual(screen, host.Run("wait 1"));
        Reply("e7", "e5", "Pawn");

        // Alice has used about two of her 180 seconds, so 170 more leave her under ten, which the
        // Until lets run out.
        host.Run("wait 170");
        Until(() => HUDCanvasManager.instance.alertGameOverDialog.enabled, "the time out");
        screen = Screen();
        Assert.Contains("alertGameOverText: Time Out", screen);
        Assert.Contains("sound: fallSound", screen);
        // The time out reaches Bob as UPDATE_TIME_OUT with Alice's id, and Alice hears the fall
        // sound.
        Assert.Equal(Alice, bob.Next("UPDATE_TIME_OUT", this)["player1_id"]);
    }

    [Fact]
    public void BattleTimeTwentyPlaysWithNoClock()
    {
        // With the second argument 4 neither clock counts: both show OO, before and after moves.
        bob = StartMatch("white", 4);
        string screen = host.Run("wait 2");
        Assert.Contains("txtChronometer1: OO", screen);
        Assert.Contains("txtChronometer2: OO", screen);
        Play("e2", "e4");
        Reply("e7", "e5", "Pawn");
        Assert.Contains("txtChronometer1: OO", host.Run("wait 2"));
    }

    [Fact]
    public void GivingUpSendsTheVictoryAndReturnsToTheLobby()
    {
        bob = StartMatch("white");
        string screen = host.Run("click HUDCanvasManager.Giveup");
        // Giving up sends UPDATE_GIVE_UP with Alice's id and returns at once to the lobby with the
        // board's pieces cleared.
        Assert.Equal(Alice, bob.Next("UPDATE_GIVE_UP", this)["player1_id"]);
        Assert.Contains("lobbyRoom", screen);
        Assert.DoesNotContain("gameCanvas", screen);
        Assert.DoesNotContain(" a     b", screen);
        Assert.Empty(ChessLevelGenerator.instance.cellObjects);
        Until(() => Screen().Contains("player Bob id " + bob.id + " [play]"), "Bob free again");
    }

    [Fact]
    public void ClosingTheGameOverDialogReturnsToTheLobbyAndShowsTheInterstitial()
    {
        bob = StartMatch("white");
        bob.Emit("GIVE_UP", new Dictionary<string, string> { { "player1_id", bob.id }, { "player2_id", Alice } });
        Until(() => HUDCanvasManager.instance.alertGameOverDialog.enabled, "the game over");
        string screen = host.Run("click HUDCanvasManager.CloseGameOver");
        Assert.Contains("lobbyRoom", screen);
        Assert.DoesNotContain("alertGameOverDialog", screen);
        Assert.DoesNotContain(" a     b", screen);
        Assert.Equal(1, GameManager.instance.interstialDemo.shown);
        Assert.Equal(string.Empty, NetworkManager2.instance.matchUsers["enemy"]);
    }

    [Fact]
    public void AnOpponentLeavingMidMatchIsAWinByWalkover()
    {
        bob = StartMatch("white");
        bob.Dispose();
        // Bob's connection closing mid-match is a walkover win for Alice, who goes back to the
        // lobby without his row or the board.
        Until(() => Screen().Contains("alertDialogText: YOU WIN ! W.O."), "the walkover");
        string screen = Screen();
        Assert.Contains("lobbyRoom", screen);
        Assert.DoesNotContain("player Bob", screen);
        Assert.DoesNotContain(" a     b", screen);
    }
}
