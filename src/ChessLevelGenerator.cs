/*
 * Builds a chess scene from two text resources and keeps handles to everything it spawns so the
 * scene can be torn down and built again. Start stores a static instance and creates the lists.
 * LoadChessBoard then places the main camera and instantiates a tile prefab for each tile token of
 * the board file into a 9 by 9 grid. It then instantiates piece prefabs or empty BoardCell entries
 * from the pieces file on those tiles, flipping rows by the local player's color. SpawnQueen adds
 * promoted queens, the skin methods manage a separate set of markers, and DestroyLevel destroys
 * pieces and tiles and empties the level lists.
 */
using System.Collections;
using UnityEngine;

public class ChessLevelGenerator : MonoBehaviour
{

    // LEVEL EDITOR
    public static ChessLevelGenerator instance;
    public int boardSize;
    /// <summary>
    /// Tiles indexed [column, row]. The column is the token index within a board-file line and the
    /// row is the line index, and higher rows get larger y offsets. The fixed size means a file
    /// with more than nine lines or nine tokens per line throws IndexOutOfRangeException.
    /// </summary>
    private GameObject[,] Chessboard = new GameObject[9, 9];
    /// <summary>
    /// Piece prefabs by slot, even for black and odd for white: pawn 0/1, bishop 2/3, king 4/5,
    /// knight 6/7, rook 8/9, queen 10/11. Each prefab needs a MoveObject and the matching piece
    /// component, because GetComponent returns null otherwise and the setup calls below would
    /// throw.
    /// </summary>
    public GameObject[] piesesSpritesPref;
    /// <summary>
    /// Slot 0 is used for board tokens containing "b" and slot 1 for tokens containing "w". Each
    /// prefab's x scale also sets the spacing of its tiles.
    /// </summary>
    public GameObject[] spriteChessBoardPref;
    /// <summary>
    /// Every piece GameObject spawned by LoadChessBoard or SpawnQueen, kept so DestroyLevel can
    /// destroy them.
    /// </summary>
    public ArrayList cellObjects;
    /// <summary>
    /// BoardCell entries in pieces-file order, one per empty-square or piece token. DestroyLevel
    /// only clears this list and destroys nothing through it.
    /// </summary>
    public ArrayList cells;
    /// <summary>
    /// Tile GameObjects, the same objects LoadChessBoard writes into Chessboard, kept for teardown.
    /// </summary>
    public ArrayList boardList;
    public GameObject chessSkinPref;
    /// <summary>
    /// Markers made by SpawnChessSkin. Only DestroyChessSkins removes them; DestroyLevel does not
    /// touch this list.
    /// </summary>
    public ArrayList chessSkinList;
    /// <summary>
    /// Base pose for the main camera. LoadChessBoard copies only its position, not its rotation,
    /// before applying an offset.
    /// </summary>
    public Transform defaultCamTrans;

    void Start()
    {
        // Start creates the lists, so LoadChessBoard and the other methods must run after this
        // Start, or they reach null lists.
        if (instance == null)
        {
            instance = this;
            cellObjects = new ArrayList();
            cells = new ArrayList();
            chessSkinList = new ArrayList();
            boardList = new ArrayList();
        }
    }

    //---------- LEVEL EDITOR ----

    public void LoadChessBoard()
    {
        // Resetting to the stored position first makes the offset below absolute, so repeated
        // loads do not drift the camera.
        Camera.main.transform.position = defaultCamTrans.position;
        // Translate with one argument moves along the camera's own axes by orthographic size times
        // aspect, with x scaled by 0.97. For example, size 5 and aspect 16/9 give about 8.62 right
        // and 8.89 up. The two-argument Vector3 leaves z at 0.
        Camera.main.transform.Translate(new Vector3(Camera.main.orthographicSize * 0.97f * Camera.main.aspect, Camera.main.orthographicSize * Camera.main.aspect));

        // After the as-cast, a missing asset or one that is not a TextAsset comes back null. The
        // checks below turn that into a log message instead of an exception.
        TextAsset txtAsset = Resources.Load("chessBoard") as TextAsset;
        TextAsset txtAssetPieses = Resources.Load("chessPieses") as TextAsset;

        if (txtAsset)
        {
            string levelText = txtAsset.text;
            // This text is not trimmed, so a trailing newline gives an empty last line. Its single
            // empty token matches neither tile letter and creates nothing.
            string[] tmpLine = levelText.Split('\n');// split in lines

            for (int i = 0; i < tmpLine.Length; i++)
            {
                // Tokens are split on single spaces. Two spaces in a row give an empty token that
                // still advances j, shifting the later tiles of that line one column right.
                string[] numbersInLine = tmpLine[i].Split(' ');
                for (int j = 0; j < numbersInLine.Length; j++)
                {
                    // Any token holding a lowercase b, not only a lone "b", makes a tile from slot
                    // 0.
                    if (numbersInLine[j].Contains("b"))
                    {
                        // Instantiate with no position copies the prefab's own pose, and the
                        // Translate below offsets from it.
                        GameObject tile = Instantiate(spriteChessBoardPref[0]);
                        float tileS = spriteChessBoardPref[0].transform.localScale.x;
                        // Tiles start one full scale out and step half the prefab's x scale on
                        // both axes. For example, tileS 2 puts column 3, row 1 at (2 + 3, 2 + 1) =
                        // (5, 3) from the spawn pose. Translate works in the tile's own space, so
                        // a rotated prefab turns the grid with it.
                        tile.transform.Translate(new Vector2(tileS + (j) * (tileS / 2), tileS + (i) * (tileS / 2)));
                        // The tile is stored column-first, and the piece code below reads it back
                        // with the token index as the column.
                        Chessboard[j, i] = tile;
                        boardList.Add(tile);
                    }
                    if (numbersInLine[j].Contains("w"))
                    {
                        GameObject tile = Instantiate(spriteChessBoardPref[1]);
                        // This reads the white prefab's own scale, so both tile prefabs need the
                        // same x scale for the grid to stay regular.
                        float tileS = spriteChessBoardPref[1].transform.localScale.x;
                        tile.transform.Translate(new Vector2(tileS + (j) * (tileS / 2), tileS + (i) * (tileS / 2)));
                        Chessboard[j, i] = tile;
                        boardList.Add(tile);
                    }
                }
            }
        }
        else
        {
            // A missing board file leaves Chessboard as it was. The pieces pass still runs and
            // throws at the first token whose square has no tile.
            Debug.Log("level col'd not be loaded");
        }

        if (txtAssetPieses)
        {
            string levelText = txtAssetPieses.text;
            // Trailing line ends are dropped first, so a file ending in one gives no extra line.
            string[] tmpLine = levelText.TrimEnd().Split('\n');// split in lines

            // The local player's color picks the row mapping. "white" reverses the file's lines so
            // its first line lands on the highest tile row; any other value uses the lines as they
            // are. NetworkManager2's instance and its player must exist at this point, or this
            // line throws.
            if (NetworkManager2.instance.myPlayer.myColor.Equals("white"))
            {
                // Each line of the pieces file is one board row and each space-separated token is
                // one column, indexed the same way as the board file.
                for (int i = 0; i < tmpLine.Length; i++)
                {
                    string[] numbersInLine = tmpLine[i].Split(' ');

                    for (int j = 0; j < numbersInLine.Length; j++)
                    {
                        // ":" marks an empty square. It gets a BoardCell with its tile position
                        // and file coordinates but no piece object, and nothing is added to
                        // cellObjects.
                        if (numbersInLine[j].Contains(":"))
                        {
                            // For example, with eight lines, i = 0 reads tile row 7 and i = 7
                            // reads row 0. The flip uses the pieces file's own line count, so it
                            // lines up with the board rows only when both files have the same
                            // number of rows.
                            int reverseIndex = tmpLine.Length - i - 1;
                            // The cell keeps i and j in file coordinates while only its screen
                            // position is flipped, so both colors name the same square with the
                            // same i and j.
                            BoardCell tmpCell = new BoardCell(Chessboard[j, reverseIndex].transform.position, i, j);
                            // The id is plain concatenation of row then column; for example, i 6
                            // and j 3 give "63". Indices stay below nine because of the grid size,
                            // so every id is two digits and unique.
                            tmpCell.id = i + "" + j;
                            cells.Add(tmpCell);
                        }
                        // Pawns are matched with Contains, so any token holding "bp" spawns a
                        // black pawn from slot 0.
                        if (numbersInLine[j].Contains("bp"))
                        {
                            // The piece takes its tile's full world position, z included.
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[0]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            // The cell stores the piece and its position, and the piece's
                            // MoveObject is pointed back at the cell next, so each side can reach
                            // the other.
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            // The piece-specific component gets the same color string that
                            // MoveObject.color received above.
                            pieceOnBoard.GetComponent<Pawn>().SetPieceColor("black");
                            // A piece token adds one entry to each list, while an empty square
                            // adds only to cells. For that reason cells can be longer than
                            // cellObjects.
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Contains("wp"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[1]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Pawn>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        // Bishop tokens use three letters. "wbi" does not contain "bbi", so a
                        // white bishop never also passes the black test.
                        if (numbersInLine[j].Contains("bbi"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[2]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Bishop>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Contains("wbi"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[3]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Bishop>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        // Kings are matched with Equals because the knight token "bkn" contains
                        // "bk"; with Contains here, every knight square would also get a king.
                        if (numbersInLine[j].Equals("bk"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[4]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<King>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("wk"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[5]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<King>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        // Knights come from slots 6 and 7 and are matched exactly.
                        if (numbersInLine[j].Equals("bkn"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[6]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Knight>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("wkn"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[7]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Knight>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        // The black rook uses Contains and the white rook uses Equals. None of the
                        // other tokens listed here contains "br", so each rook test matches only
                        // its own token.
                        if (numbersInLine[j].Contains("br"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[8]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Rook>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("wr"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[9]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Rook>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        // Queens come from slots 10 and 11, the same slots SpawnQueen uses for
                        // promotion.
                        if (numbersInLine[j].Equals("bq"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[10]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Queen>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("wq"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[11]);
                            int reverseIndex = tmpLine.Length - i - 1;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Queen>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                    }
                }
            }
            else
            {
                // For any color other than "white", file line i maps straight to tile row i, so
                // the first line sits on the lowest row. The token handling below repeats the
                // white branch apart from this mapping.
                for (int i = 0; i < tmpLine.Length; i++)
                {
                    string[] numbersInLine = tmpLine[i].Split(' ');

                    for (int j = 0; j < numbersInLine.Length; j++)
                    {
                        if (numbersInLine[j].Contains(":"))
                        {
                            // Named reverseIndex to match the white branch, but no reversal
                            // happens here: i = 0 reads tile row 0.
                            int reverseIndex = i;
                            BoardCell tmpCell = new BoardCell(Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            cells.Add(tmpCell);
                        }
                        // Prefab slots, match rules and list updates are the same as in the white
                        // branch, and only the tile row differs. A change to piece setup has to be
                        // made in both branches to keep both colors consistent.
                        if (numbersInLine[j].Contains("bp"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[0]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Pawn>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Contains("wp"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[1]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Pawn>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Contains("bbi"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[2]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Bishop>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Contains("wbi"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[3]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Bishop>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        // Exact matching applies here for the same reason as in the white branch:
                        // "bkn" contains "bk".
                        if (numbersInLine[j].Equals("bk"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[4]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<King>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("wk"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[5]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<King>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("bkn"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[6]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Knight>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("wkn"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[7]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Knight>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Contains("br"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[8]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Rook>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("wr"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[9]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Rook>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("bq"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[10]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "black";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Queen>().SetPieceColor("black");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                        if (numbersInLine[j].Equals("wq"))
                        {
                            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[11]);
                            int reverseIndex = i;
                            pieceOnBoard.transform.position = Chessboard[j, reverseIndex].transform.position;
                            pieceOnBoard.GetComponent<MoveObject>().color = "white";
                            BoardCell tmpCell = new BoardCell("BOARD_CELL_BLUE", pieceOnBoard, Chessboard[j, reverseIndex].transform.position, i, j);
                            tmpCell.id = i + "" + j;
                            pieceOnBoard.GetComponent<MoveObject>().myCell = tmpCell;
                            pieceOnBoard.GetComponent<Queen>().SetPieceColor("white");
                            cells.Add(tmpCell);
                            cellObjects.Add(pieceOnBoard);
                        }
                    }
                }
            }
        }
        else
        {
            // Without the pieces file the tiles stay in place, but cells and cellObjects receive
            // nothing.
            Debug.Log("level col'd not be loaded");
        }
    }

    /// <summary>
    /// Promotion: places a queen of the given color on the given cell's column at the far row.
    /// The promoting player's own board shows its side at the bottom, so both colours go to tile
    /// row 7, and the board must have at least 8 rows.
    /// Colors other than "black" or "white" spawn nothing.
    /// </summary>
    public void SpawnQueen(string _color, BoardCell boardCell)
    {
        // The comparison is case-sensitive, so "Black" or "White" fall through both tests.
        if (_color.Equals("black"))
        {
            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[10]);
            // Only the column is taken from the cell. The row is the far row, not boardCell.i, so
            // this assumes the cell sits on that color's last rank in tile space.
            pieceOnBoard.transform.position = Chessboard[boardCell.j, 7].transform.position;
            pieceOnBoard.GetComponent<MoveObject>().color = "black";
            pieceOnBoard.GetComponent<MoveObject>().myCell = boardCell;
            // Setting cellObject replaces the cell's previous piece reference. This method does
            // not destroy the object that was there.
            boardCell.cellObject = pieceOnBoard;
            pieceOnBoard.GetComponent<Queen>().SetPieceColor("black");
            // Tracking the queen in cellObjects lets DestroyLevel remove it. The cell itself is
            // not added to cells here.
            cellObjects.Add(pieceOnBoard);
        }
        if (_color.Equals("white"))
        {
            GameObject pieceOnBoard = Instantiate(piesesSpritesPref[11]);
            pieceOnBoard.transform.position = Chessboard[boardCell.j, 7].transform.position;
            pieceOnBoard.GetComponent<MoveObject>().color = "white";
            pieceOnBoard.GetComponent<MoveObject>().myCell = boardCell;
            boardCell.cellObject = pieceOnBoard;
            pieceOnBoard.GetComponent<Queen>().SetPieceColor("white");
            cellObjects.Add(pieceOnBoard);
        }
    }

    /// <summary>
    /// Places one skin prefab at the given x and y with z 0 and records it for DestroyChessSkins.
    /// Repeated calls add new markers and never reuse old ones.
    /// </summary>
    public void SpawnChessSkin(Vector2 _pos)
    {
        GameObject chessSkinGameObject = Instantiate(chessSkinPref);
        chessSkinGameObject.transform.position = new Vector3(_pos.x, _pos.y, 0);
        chessSkinList.Add(chessSkinGameObject);
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, but the list is cleared at once, so the next
    /// SpawnChessSkin starts a fresh set. The foreach casts each element to GameObject, so this
    /// list may only hold GameObjects.
    /// </summary>
    public void DestroyChessSkins()
    {
        foreach (GameObject cellOb in chessSkinList)
        {
            Destroy(cellOb);
        }
        chessSkinList.Clear();
    }

    /// <summary>
    /// Tears down what LoadChessBoard and SpawnQueen built: piece and tile objects are destroyed
    /// and the three level lists are emptied. The camera, chessSkinList and the Chessboard array
    /// are left as they are, and a later load overwrites only the Chessboard entries its board file
    /// names.
    /// </summary>
    public void DestroyLevel()
    {
        // Cells are only dropped from the list; nothing here destroys them.
        cells.Clear();
        foreach (GameObject cellOb in cellObjects)
        {
            Destroy(cellOb);
        }
        foreach (GameObject board in boardList)
        {
            Destroy(board);
        }
        boardList.Clear();
        // Both lists are cleared after their loops because enumerating an ArrayList throws if it
        // changes during the foreach.
        cellObjects.Clear();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
