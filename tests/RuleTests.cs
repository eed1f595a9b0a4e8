using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the moves rest on, asked of the pieces on a board the game loads from its layouts.
/// Cells are named as the scripts name them: i the layout line (0 Black's back row), j the column.
/// </summary>
public class RuleTests : GameTest
{
    public RuleTests()
    {
        StartGame();
        // The local player is white for every test here.
        NetworkManager2.instance.myPlayer = new NetworkManager2.Client { myColor = "white" };
        ChessLevelGenerator.instance.LoadChessBoard();
    }

    static BoardCell Cell(int i, int j)
    {
        // Single throws unless exactly one loaded cell has these coordinates.
        return ChessLevelGenerator.instance.cells.Cast<BoardCell>().Single(c => c.i == i && c.j == j);
    }

    static T Piece<T>(int i, int j) where T : Component
    {
        return Cell(i, j).cellObject.GetComponent<T>();
    }

    /// <summary>Moves a piece on the board's cells, as a finished move leaves them.</summary>
    static void Move(int fromI, int fromJ, int toI, int toJ)
    {
        BoardCell from = Cell(fromI, fromJ), to = Cell(toI, toJ);
        // The target is marked BOARD_CELL_BLUE and takes the object, and the object's myCell
        // points to its new cell so that its rules read from there.
        to.SetCellType("BOARD_CELL_BLUE");
        to.cellObject = from.cellObject;
        to.cellObject.GetComponent<MoveObject>().myCell = to;
        // The source becomes empty: BOARD_CELL_NONE with no object.
        from.SetCellType("BOARD_CELL_NONE");
        from.cellObject = null;
    }

    [Fact]
    public void APieceLayoutEndingInALineEndLoadsTheSameBoard()
    {
        string board = host.Run("look");
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "chessPieses.txt");
        string layout = File.ReadAllText(file);
        ChessLevelGenerator.instance.DestroyLevel();
        // The layout is rewritten with a trailing newline, and the finally block puts back the
        // original even if loading throws, so later tests read the same file.
        File.WriteAllText(file, layout + "\n");
        try
        {
            ChessLevelGenerator.instance.LoadChessBoard();
        }
        finally
        {
            File.WriteAllText(file, layout);
        }
        Assert.Equal(board, host.Run("look"));
    }

    [Fact]
    public void PawnsStepForwardOnceOrTwiceFirstAndCaptureOnlyDiagonally()
    {
        Pawn white = Piece<Pawn>(6, 4);
        // One step to (4,5) and two to (4,4) are allowed, three to (4,3) is not, and a diagonal to
        // an empty cell is not.
        Assert.True(white.isValid(4, 6, 4, 5, Cell(5, 4)));
        Assert.True(white.isValid(4, 6, 4, 4, Cell(4, 4)));
        Assert.False(white.isValid(4, 6, 4, 3, Cell(3, 4)));
        Assert.False(white.isValid(4, 6, 3, 5, Cell(5, 3)));
        Pawn black = Piece<Pawn>(1, 3);
        Assert.True(black.isValid(3, 1, 3, 3, Cell(3, 3)));
        Assert.False(black.isValid(3, 1, 3, 0, Cell(0, 3)));

        Move(1, 3, 5, 3);
        Assert.True(white.isValid(4, 6, 3, 5, Cell(5, 3)));
        Assert.True(white.attackMove);
        // A piece directly in front blocks both the one-step and the two-step move.
        Move(5, 3, 5, 4);
        Assert.False(white.isValid(4, 6, 4, 5, Cell(5, 4)));
        Assert.False(white.isValid(4, 6, 4, 4, Cell(4, 4)));
        Assert.False(white.attackMove);

        // Once the pawn has moved, two steps are refused even over empty cells.
        white.hasMoved = true;
        Move(5, 4, 3, 4);
        Assert.False(white.isValid(4, 6, 4, 4, Cell(4, 4)));
        Assert.True(white.isValid(4, 6, 4, 5, Cell(5, 4)));
    }

    [Fact]
    public void KnightsJumpAndLinePiecesStopAtTheFirstPieceInTheWay()
    {
        Knight knight = Piece<Knight>(7, 6);
        // From (6,7) to (5,5) is one column and two lines, a jump. Straight to (6,5) is not.
        Assert.True(knight.isValid(6, 7, 5, 5));
        Assert.False(knight.isValid(6, 7, 6, 5));

        Bishop bishop = Piece<Bishop>(7, 5);
        Rook rook = Piece<Rook>(7, 7);
        Queen queen = Piece<Queen>(7, 3);
        // Every line starts blocked by the pieces' own pawns. Clearing the pawns at columns 4, 7
        // and 3 opens the bishop's diagonal, the rook's file and the queen's two lines.
        Assert.False(bishop.isValid(5, 7, 3, 5));
        Assert.False(rook.isValid(7, 7, 7, 5));
        Assert.False(queen.isValid(3, 7, 3, 5));
        Assert.False(queen.isValid(3, 7, 5, 5));

        Move(6, 4, 4, 4);
        Move(6, 7, 4, 7);
        Move(6, 3, 4, 3);
        Assert.True(bishop.isValid(5, 7, 3, 5));
        Assert.True(rook.isValid(7, 7, 7, 5));
        Assert.True(queen.isValid(3, 7, 3, 5));
        Assert.True(queen.isValid(3, 7, 5, 5));
        // A destination off the piece's own kind of line stays invalid: straight for the bishop,
        // diagonal for the rook, and a knight-like step for the queen.
        Assert.False(bishop.isValid(5, 7, 5, 5));
        Assert.False(rook.isValid(7, 7, 6, 6));
        Assert.False(queen.isValid(3, 7, 4, 5));
        // Past the pawn on h4 the rook's file is blocked again.
        Assert.False(rook.isValid(7, 7, 7, 3));
    }

    [Fact]
    public void KingsStepOnceAndCastleOnlyOverEmptySquaresBeforeMoving()
    {
        King king = Piece<King>(7, 4);
        // The king may go one line up, from (4,7) to (4,6), but not two.
        Assert.True(king.isValid(4, 7, 4, 6));
        Assert.False(king.isValid(4, 7, 4, 5));
        // myMove is set before each castling query, and castling to column 6 fails while the
        // bishop and knight stand between king and rook.
        king.myMove = true;
        Assert.False(king.isValid(4, 7, 6, 7));
        Assert.False(king.castledLeft);

        Move(7, 5, 5, 5);
        Move(7, 6, 5, 6);
        king.myMove = true;
        Assert.True(king.isValid(4, 7, 6, 7));
        Assert.True(king.castledLeft);
        // isValid takes castling once per myMove, and never after the king has moved.
        Assert.False(king.isValid(4, 7, 6, 7));
        // Not with the corner rook gone, nor over the knight beside the other rook.
        Move(7, 7, 5, 7);
        king.myMove = true;
        Assert.False(king.isValid(4, 7, 6, 7));
        Move(7, 3, 5, 3);
        Move(7, 2, 5, 2);
        king.myMove = true;
        // The queenside fails while the knight at column 1 still stands in the way. Once it has
        // moved, castling succeeds and sets castledRight.
        Assert.False(king.isValid(4, 7, 2, 7));
        Move(7, 1, 5, 0);
        Assert.True(king.isValid(4, 7, 2, 7));
        Assert.True(king.castledRight);
        king.myMove = true;
        king.hasMoved = true;
        Assert.False(king.isValid(4, 7, 6, 7));
    }

    [Fact]
    public void AKingIsInCheckOnlyWhileALineToItIsOpen()
    {
        King king = Piece<King>(7, 4);
        Move(0, 3, 4, 7);
        Assert.False(king.isCheck());
        Move(6, 5, 5, 5);
        Assert.True(king.isCheck());
        // A knight at (5,6) blocks the diagonal again. The black knight then placed at (5,3) is
        // two lines and one column from the king and checks without any line.
        Move(7, 6, 5, 6);
        Assert.False(king.isCheck());
        Move(0, 6, 5, 3);
        Assert.True(king.isCheck());
    }

    [Fact]
    public void ClocksShowMinutesAndSecondsAndWrapToFiftyNine()
    {
        GameManager clock = GameManager.instance;
        clock.minute = 4;
        clock.second = 7.6f;
        clock.RunCronometer1();
        // 7.6 seconds is shown as 07, not rounded up, and minutes are padded to two digits.
        Assert.Equal("04:07", HUDCanvasManager.instance.txtChronometer1.text);
        clock.minute2 = 12;
        clock.second2 = 5;
        clock.RunCronometer2();
        // The second clock puts spaces around its colon.
        Assert.Equal("12 : 05", HUDCanvasManager.instance.txtChronometer2.text);

        clock.onCronometer = true;
        clock.minute = 1;
        clock.second = 0.01f;
        host.Frame();
        // A call shows the time, then ticks it.
        clock.RunCronometer1();
        // With only 0.01 s left, the tick borrows a minute: 1 becomes 0, and the seconds wrap so
        // the next call shows 00:59.
        Assert.Equal(0, clock.minute);
        clock.RunCronometer1();
        Assert.Equal("00:59", HUDCanvasManager.instance.txtChronometer1.text);
    }
}
