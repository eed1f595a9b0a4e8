/*
 * Applies the knight's release flow with pawn rules: white moves toward lower row i and black
 * toward higher. A pawn may step one row forward onto an empty cell, two rows only before its
 * first move with the square ahead empty, and one diagonal step only onto an enemy piece. A trial
 * placement checks the own king, then the move is committed or the pawn snaps back, and a commit
 * sets hasMoved. When a black pawn reaches row 7 or a white pawn row 0, the update names a Queen,
 * and after the check scan the pawn replaces itself with a spawned queen.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pawn : MonoBehaviour
{
    public int x;
    public int y;
    private GameObject piece;

    public PieceColour pieceColour;
    /// <summary>
    /// Set on the first committed move and never cleared here; once true, two-row steps are refused
    /// by both isValid and GenerateValidMoves.
    /// </summary>
    public bool hasMoved;
    public bool passant;
    /// <summary>
    /// Reset at the start of every isValid call and set only when a diagonal capture is accepted.
    /// </summary>
    public bool attackMove;

    public bool changeBoard;
    public bool onAttack;


    /// <summary>
    /// Best squared distance in the release search; it is reset before each search.
    /// </summary>
    public float mindistance = float.MaxValue;

    public enum PieceColour
    {
        WHITE,
        BLACK
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Highlights are respawned on every frame of the drag and cleared on release.
        if (this.GetComponent<MoveObject>().onDragging)
        {
            GenerateValidMoves();
        }

        if (Input.GetButtonUp("Fire1"))
        {
            if (this.GetComponent<MoveObject>().onDragging)
            {
                Dictionary<string, string> myInfo = new Dictionary<string, string>();

                // Origin id, read before the board changes.
                string boardCellID = this.GetComponent<MoveObject>().myCell.id;

                ChessLevelGenerator.instance.DestroyChessSkins();
                GameManager.instance.draggingObj = false;
                this.GetComponent<MoveObject>().onDragging = false;

                BoardCell dragDest = null;
                BoardCell dragOri = null;


                mindistance = float.MaxValue;

                // The same nearest-cell search as the knight, but isValid also receives the
                // candidate cell so it can check what it holds. Example: a white pawn on i=6, j=4
                // dropped between i=5 and i=4 in that column takes whichever valid cell is nearer.
                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                {
                    Vector2 dist = transform.position - new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                    Vector2 dist2 = transform.position - new Vector3(this.GetComponent<MoveObject>().myCell.cellPostion.x, this.GetComponent<MoveObject>().myCell.cellPostion.y, 0);




                    if (dist.sqrMagnitude < mindistance)
                    {
                        if (dist.sqrMagnitude < dist2.sqrMagnitude)
                        {

                            if (cell.cellObject != null)
                            {
                                if (cell.cellObject.tag.Equals(this.gameObject.tag))
                                {
                                    continue;
                                }
                            }

                            // Columns j go in as X and rows i as Y, which is what the
                            // forward-direction tests in isValid rely on.
                            if (this.isValid(this.GetComponent<MoveObject>().myCell.j, this.GetComponent<MoveObject>().myCell.i, cell.j,
                              cell.i, cell))
                            {
                                mindistance = dist.sqrMagnitude;
                                dragDest = cell;
                            }
                        }

                    }

                }

                if (dragDest != null)
                {
                    // Trial placement as in the knight: save the destination, put the pawn there,
                    // empty the origin and repoint myCell so King.isCheck sees the result.
                    string dragType = dragDest.GetCellType();
                    GameObject dragObj = dragDest.cellObject;

                    dragDest.SetCellType("BOARD_CELL_BLUE");
                    dragDest.cellObject = this.gameObject;

                    

                    dragOri = this.GetComponent<MoveObject>().myCell;
                    this.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                    this.GetComponent<MoveObject>().myCell.cellObject = null;


                    this.GetComponent<MoveObject>().myCell = dragDest;

                    bool checkAfterMove = false;

                    // checkAfterMove becomes true if any king with this pawn's tag reports
                    // isCheck.
                    foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                    {

                        if (!cell.GetCellType().Equals("BOARD_CELL_NONE")) //present on board
                        {
                            if (cell.cellObject.GetComponent<King>() != null) //is king
                            {
                                if (cell.cellObject.tag.Equals(this.gameObject.tag))
                                {
                                    if (cell.cellObject.GetComponent<King>().isCheck())
                                    {
                                        checkAfterMove = true;
                                        Debug.Log("my king in check");
                                    }
                                }
                            }
                        }
                    }

                    // The trial is undone: the origin regains the pawn, and the destination its
                    // saved type and object.
                    this.GetComponent<MoveObject>().myCell = dragOri;

                    this.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_BLUE");
                    this.GetComponent<MoveObject>().myCell.cellObject = this.gameObject;

                    dragDest.SetCellType(dragType);
                    dragDest.cellObject = dragObj;

                    if (!checkAfterMove)
                    {
                        // isValid only accepts an empty destination or one holding an enemy, so
                        // after removing a captured piece a single commit path serves both cases.
                        if (!dragDest.GetCellType().Contains("BOARD_CELL_NONE") && dragDest.cellObject.tag != this.gameObject.tag)
                        {
                            ChessLevelGenerator.instance.cellObjects.Remove(dragDest.cellObject);
                            GameManager.instance.SpawnExplosion(this.transform.position);
                            Destroy(dragDest.cellObject);

                        }


                        this.transform.position = dragDest.cellPostion;

                        dragDest.SetCellType("BOARD_CELL_BLUE");
                        dragDest.cellObject = this.gameObject;


                        this.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                        this.GetComponent<MoveObject>().myCell.cellObject = null;
                        this.GetComponent<MoveObject>().myCell = dragDest;

                        // Blocks later two-row steps.
                        this.hasMoved = true;

                        changeBoard = true;

                    }
                    else
                    {
                        //go back to origin
                        this.transform.position = this.GetComponent<MoveObject>().myCell.cellPostion;
                    }
                }
                else
                {
                    this.transform.position = this.GetComponent<MoveObject>().myCell.cellPostion;
                }

                if (changeBoard)
                {
                    changeBoard = false;
                    Debug.Log("try to send info to server");

                    // Promotion is announced here: a black pawn landing on row 7 or a white one on
                    // row 0 is reported with objType Queen. The tags are compared as "Black" and
                    // "White", unlike the lowercase colour names.
                    if (this.GetComponent<MoveObject>().myCell.i == 7 && this.gameObject.tag.Equals("Black"))
                    {
                        myInfo["objType"] = "Queen";
                    }
                    else if (this.GetComponent<MoveObject>().myCell.i == 0 && this.gameObject.tag.Equals("White"))
                    {
                        myInfo["objType"] = "Queen";
                    }
                    else
                    {
                        myInfo["objType"] = "Pawn";
                    }

                    if (this.GetColor().Equals("white"))
                        myInfo["color"] = "white";
                    else myInfo["color"] = "black";

                    // Sends the origin id saved at the start of the release and the new cell id.
                    NetworkManager2.instance.EmitUpdateBoard(myInfo, boardCellID, this.GetComponent<MoveObject>().myCell.id);
                }



                // The same check-or-mate scan as the knight; it runs before promotion, so the
                // opposing king is tested with the pawn still on the board.
                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                {

                    if (!cell.GetCellType().Equals("BOARD_CELL_NONE")) //present on board
                    {
                        if (cell.cellObject.GetComponent<King>() != null) //is king
                        {
                            if (!cell.cellObject.tag.Equals(this.gameObject.tag))
                            {
                                if (cell.cellObject.GetComponent<King>().isCheck())
                                {
                                    if (cell.cellObject.GetComponent<King>().isCheckMate())
                                    {
                                        Debug.Log("Check Mate!");
                                        HUDCanvasManager.instance.ShowGameOver("victory", "Check Mate");
                                    }
                                    else
                                    {
                                        NetworkManager2.instance.EmitCheck();
                                        HUDCanvasManager.instance.ShowAlertDialog("Check !");
                                        Debug.Log("Check !");
                                    }
                                    break;

                                }
                            }
                        }
                    }
                }


                // On the promotion rows the pawn swaps itself for a queen. At this point
                // dragDest.cellObject is this pawn, set during the commit, so the pawn's own entry
                // leaves cellObjects before SpawnQueen is given myCell and the pawn is destroyed.
                if (this.GetComponent<MoveObject>().myCell.i == 7 && this.gameObject.tag.Equals("Black"))
                {
                    ChessLevelGenerator.instance.cellObjects.Remove(dragDest.cellObject);

                    ChessLevelGenerator.instance.SpawnQueen(this.GetColor(), this.GetComponent<MoveObject>().myCell);
                    Destroy(this.gameObject);
                }
                if (this.GetComponent<MoveObject>().myCell.i == 0 && this.gameObject.tag.Equals("White"))
                {
                    ChessLevelGenerator.instance.cellObjects.Remove(dragDest.cellObject);

                    ChessLevelGenerator.instance.SpawnQueen(this.GetColor(), this.GetComponent<MoveObject>().myCell);
                    Destroy(this.gameObject);
                }
            }

        }

    }



    /// <summary>
    /// Highlights the cells isValid would accept by running the same tests on each board cell. The
    /// local isValid flag suppresses highlighting when a two-row step is blocked.
    /// </summary>
    public void GenerateValidMoves()
    {
        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {
            // Reset for every cell, so a blocked double step hides no other square.
            bool isValid = true;

            // Direction filter: white skips cells with a larger row i and black skips cells with a
            // smaller one; cells on the pawn's own row pass on to the later tests.
            if (pieceColour == PieceColour.WHITE)
            {
                if (cell.i > this.GetComponent<MoveObject>().myCell.i)
                {
                    continue;
                }
            }
            else
            {
                if (this.GetComponent<MoveObject>().myCell.i > cell.i)
                {

                    continue;
                }
            }

            // A cell more than two rows away is never reachable.
            if (Mathf.Abs(cell.i - this.GetComponent<MoveObject>().myCell.i) > 2) continue;

            // A two-row target needs hasMoved false and an empty cell directly in front: row i-1
            // for the White tag, i+1 for Black. Example: a white pawn on i=6, j=4 checks i=5, j=4;
            // if that cell holds anything, the flag goes false and i=4 is not highlighted.
            if (Mathf.Abs(cell.i - this.GetComponent<MoveObject>().myCell.i) == 2)
            {
                if (this.hasMoved) continue;

                foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells)
                {
                    if (cell2.i == this.GetComponent<MoveObject>().myCell.i - 1 && cell2.j == this.GetComponent<MoveObject>().myCell.j)
                    {
                        if (!cell2.GetCellType().Contains("BOARD_CELL_NONE") && this.gameObject.tag.Equals("White"))
                        {
                            isValid = false;
                        }
                    }
                    
                    if (cell2.i == this.GetComponent<MoveObject>().myCell.i + 1 && cell2.j == this.GetComponent<MoveObject>().myCell.j)
                    {
                        if (!cell2.GetCellType().Contains("BOARD_CELL_NONE") && this.gameObject.tag.Equals("Black"))
                        {
                            isValid = false;
                        }
                    }
                }
            }


            // A different column is allowed only one column and one row away, and only onto a cell
            // whose occupant has a different tag; otherwise the cell is skipped.
            if (this.GetComponent<MoveObject>().myCell.j != cell.j)
            {
                if (Mathf.Abs(cell.j - this.GetComponent<MoveObject>().myCell.j) != 1 || Mathf.Abs(cell.i - this.GetComponent<MoveObject>().myCell.i) != 1)
                {
                    continue;
                }

                if (!cell.GetCellType().Contains("BOARD_CELL_NONE") && cell.cellObject.tag !=this.gameObject.tag)
                {

                    // After the test above, this passes whenever the flag is still true.
                    if ((cell.cellObject != null && !cell.cellObject.tag.Equals(this.gameObject.tag) && isValid != false) || (cell.cellObject == null) && isValid != false)
                    {

                        ChessLevelGenerator.instance.SpawnChessSkin(cell.cellPostion);

                    }

                }
                else continue;
            }

            // Same-column targets are highlighted only when empty, which also leaves out the
            // pawn's own cell and any occupied square ahead.
            if (cell.GetCellType().Contains("BOARD_CELL_NONE"))
            {

                if ((cell.cellObject != null && !cell.cellObject.tag.Equals(this.gameObject.tag) && isValid != false) || (cell.cellObject == null) && isValid != false)
                {

                    ChessLevelGenerator.instance.SpawnChessSkin(cell.cellPostion);

                }
            }
            else continue;

            if ((cell.cellObject != null && !cell.cellObject.tag.Equals(this.gameObject.tag) && isValid != false) || (cell.cellObject == null) && isValid != false)
            {

                ChessLevelGenerator.instance.SpawnChessSkin(cell.cellPostion);

            }


        }
    }

    /// <summary>
    /// Decides whether the move onto boardCell obeys pawn rules, checked in this order: direction,
    /// a distance of at most two rows, a first-move two-row step with the square ahead of myCell
    /// empty, a diagonal capture, and then a straight move onto an empty cell.
    /// </summary>
    public bool isValid(int fromX, int fromY, int toX, int toY, BoardCell boardCell)
    {
        attackMove = false;
        // White needs toY no greater than fromY; black needs toY no smaller.
        if (pieceColour == PieceColour.WHITE)
        {
            if (toY > fromY) return false;
        }
        else
        {
            if (fromY > toY) return false;
        }

        if (Mathf.Abs(toY - fromY) > 2) return false;


        if (Mathf.Abs(toY - fromY) == 2)
        {
            if (hasMoved) return false;

            // The square ahead is read from myCell rather than from fromX and fromY; Update passes
            // myCell's coordinates, so the two agree.
            foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
            {
                if (cell.i == this.GetComponent<MoveObject>().myCell.i - 1 && cell.j == this.GetComponent<MoveObject>().myCell.j)
                {
                    if (!cell.GetCellType().Contains("BOARD_CELL_NONE") && this.gameObject.tag.Equals("White"))
                    {
                        return false;
                    }
                }

                if (cell.i == this.GetComponent<MoveObject>().myCell.i + 1 && cell.j == this.GetComponent<MoveObject>().myCell.j)
                {
                    if (!cell.GetCellType().Contains("BOARD_CELL_NONE") && this.gameObject.tag.Equals("Black"))
                    {
                        return false;
                    }
                }
            }

        }


        // A column change must be exactly one column and one row. Example: (4, 6) to (5, 5) with
        // an enemy on boardCell sets attackMove and returns true; the same move onto an empty cell
        // returns false.
        if (fromX != toX)
        {
            if (Mathf.Abs(toX - fromX) != 1 || Mathf.Abs(toY - fromY) != 1)
            {
                return false;
            }

            if (!boardCell.GetCellType().Contains("BOARD_CELL_NONE") && boardCell.cellObject.tag != this.gameObject.tag)
            {
                attackMove = true;
                return true;
            }
            else return false;

        }

        // Same column: only an empty cell is accepted, so a piece directly ahead blocks both
        // one-row and two-row steps.
        if (boardCell.GetCellType().Contains("BOARD_CELL_NONE"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any string containing "white" selects WHITE; every other string selects BLACK.
    /// </summary>
    public void SetPieceColor(string _color)
    {

        if (_color.Contains("white"))
        {
            pieceColour = PieceColour.WHITE;

        }
        else
        {
            pieceColour = PieceColour.BLACK;
        }
    }

    /// <summary>
    /// Lowercase name used for the payload color and passed to SpawnQueen.
    /// </summary>
    public string GetColor()
    {
        if (pieceColour == PieceColour.BLACK) return "black";
        return "white";
    }
}
