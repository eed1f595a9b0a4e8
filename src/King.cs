/*
 * Runs one chess king in a Unity scene. While the piece is dragged it highlights the cells it
 * could be dropped on. When the mouse is released it picks the nearest cell that the king's move
 * rule accepts, rejects a move that would leave a king of its side in check, and then captures,
 * castles or moves and sends the move to the server. Board state lives in
 * ChessLevelGenerator.instance.cells: a cell whose type is not "BOARD_CELL_NONE" is read as
 * holding its cellObject, and the two sides are told apart by tag. isCheck and isCheckMate test
 * kings against each enemy piece's own isValid, and isCheckMate tries moves by rewriting cells and
 * undoing each trial. isValid also sets the castling flags castled, castledLeft and castledRight
 * and clears myMove, so Update sets myMove before each isValid call and reads the flags
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Board coordinates come from MoveObject.myCell, where i is the row and j the column. Every place
/// the king takes is written to both transform.position and the cell's type and cellObject, and the
/// other pieces' checks read those cell fields.
/// </summary>
public class King : MonoBehaviour {
    public int x;
    public int y;
    private GameObject piece;
    /// <summary>
    /// This class sets the colour through SetPieceColor and reads it to choose the colour string
    /// sent with a move and the value GetColor returns. On the board the two sides are compared by
    /// tag, not by this enum.
    /// </summary>
    public enum PieceColour
    {
        WHITE,
        BLACK
    }

    public PieceColour pieceColour;
    /// <summary>
    /// Set after every completed move, captures included. Once it is true, isValid and
    /// GenerateValidMoves refuse any square more than one step away, so the king can no longer
    /// castle.
    /// </summary>
    public bool hasMoved = false;
    /// <summary>
    /// isValid sets this true when a two-column move passes its castling checks and false when a
    /// move beyond one step is refused. Update clears it once the rook has been moved.
    /// </summary>
    public bool castled;
    /// <summary>
    /// Set by isValid for a two-column move toward column 7. Update reads it to move the rook from
    /// column 7 to column 5.
    /// </summary>
    public bool castledLeft = false;
    /// <summary>
    /// Set by isValid for a two-column move toward column 0. Update reads it to move the rook from
    /// column 0 to column 3.
    /// </summary>
    public bool castledRight = false;
    /// <summary>
    /// isCheck clears this when it finds no check while myMove is set. This class never sets it to
    /// true.
    /// </summary>
    public bool onCheck;
    /// <summary>
    /// Opens castling in isValid. Update sets it just before each isValid call in the drop search,
    /// and isValid clears it after accepting a castle. A two-column square therefore passes only
    /// while a drop is being resolved.
    /// </summary>
    public bool myMove;
    /// <summary>
    /// Set when a castle is carried out. While it is true, neither castling branch in Update runs
    /// again, and this class does not clear it.
    /// </summary>
    public bool alreadyCastled;
    /// <summary>
    /// Set when the king has actually moved or captured during a release. Update then sends the
    /// move to the server and clears the flag.
    /// </summary>
    public bool changeBoard;
    /// <summary>
    /// Set when a rook was moved as part of castling. It is sent as the "castle" entry of the
    /// server message and then cleared.
    /// </summary>
    public bool emitCastle;
    /// <summary>
    /// isCheck sets this whenever it finds this king attacked. Stage two of isCheckMate counts a
    /// move that removes the check as a way out only while this flag is set.
    /// </summary>
    public bool directAttack;
    public bool verifyByMate;
    /// <summary>
    /// True only while Update, after a release, scans the other side's king for check.
    /// </summary>
    public bool onAttack;






    /// <summary>
    /// Squared x/y distance from the drop point to the best valid cell found so far. Each release
    /// resets it to float.MaxValue, so the first valid candidate always wins the first comparison.
    /// </summary>
    public float mindistance = float.MaxValue;





    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // While MoveObject reports a drag, the highlight cells are built again every frame from
        // the king's current cell.
        if (gameObject.GetComponent<MoveObject>().onDragging)
        {
            GenerateValidMoves();
        }

        // Releasing Fire1 during a drag ends the drag. The code picks a target cell, tries it,
        // applies it or snaps the king back, and then looks for check on the other side.
        if(Input.GetButtonUp("Fire1") && gameObject.GetComponent<MoveObject>().onDragging)
        {
            // Collects the fields sent to the server for this move. Castling adds direction and
            // color entries before the common entries are filled in further down.
            Dictionary<string, string> dataBoard = new Dictionary<string, string>();
            // Id of the starting cell, read before any cell changes, so the server message can
            // name where the king came from.
            string filledCellId = gameObject.GetComponent<MoveObject>().myCell.id;
            // Removes the highlights spawned by GenerateValidMoves and clears both drag flags
            // before the move is resolved, so the next frame no longer regenerates them.
            ChessLevelGenerator.instance.DestroyChessSkins();
            GameManager.instance.draggingObj = false;
            gameObject.GetComponent<MoveObject>().onDragging = false;
            BoardCell mindistanceTarget = null;
            mindistance = float.MaxValue;
            // A cell is a candidate only if it is nearer the drop point than the best cell so far
            // and also nearer than the king's own cell. For example, with the home cell at (0,0),
            // a neighbour at (1,0) and a drop at (0.9,0), the neighbour scores 0.01 against 0.81
            // for home and is chosen. A drop at (0.3,0) gives 0.49 against 0.09, so no cell is
            // chosen and the king snaps back.
            foreach(BoardCell cell in ChessLevelGenerator.instance.cells)
            {
                if(cell.cellObject != null)
                {
                    // The cell that holds this king, found by object name, is never a target.
                    if (cell.cellObject.name.Equals(gameObject.name))
                    {
                        continue;
                    }
                    if (((Vector2)(transform.position - new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0))).sqrMagnitude < mindistance &&
                        ((Vector2)(transform.position - new Vector3(GetComponent<MoveObject>().myCell.cellPostion.x, GetComponent<MoveObject>().myCell.cellPostion.y, 0))).sqrMagnitude > ((Vector2)(transform.position - new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0))).sqrMagnitude)
                    {
                        // Set before each isValid call so that a two-column square can pass as
                        // castling. isValid clears it after accepting a castle, and it is set
                        // again here for the next candidate.
                        myMove = true;
                        // mindistance is lowered only for cells that isValid accepts, so a nearer
                        // cell the king cannot reach does not hide a farther one it can. isValid
                        // accepts any cell within one step whatever stands on it, so cells held by
                        // this side are sorted out after the search.
                        if (isValid(GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i, cell.j, cell.i))
                        {
                            Debug.Log("mindistance: " + mindistance);
                            mindistance = ((Vector2)(transform.position - new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0))).sqrMagnitude;
                            mindistanceTarget = cell;
                        }
                    }
                }else if(cell.cellObject == null)
                {
                    // Empty cells go through the same test: nearer than the best so far, nearer
                    // than home, and accepted by isValid.
                    if (((Vector2)(transform.position - new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0))).sqrMagnitude < mindistance && 
                        ((Vector2)(transform.position - new Vector3(GetComponent<MoveObject>().myCell.cellPostion.x, GetComponent<MoveObject>().myCell.cellPostion.y, 0))).sqrMagnitude > ((Vector2)(transform.position - new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0))).sqrMagnitude)
                    {
                        myMove = true;
                        if (cell.cellObject != null && cell.cellObject.tag.Equals(gameObject.tag))
                        {
                            continue;
                        }
                        if (isValid(GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i, cell.j, cell.i))
                        {
                            mindistance = ((Vector2)(transform.position - new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0))).sqrMagnitude;
                            mindistanceTarget = cell;
                        }
                    }
                }
            }
            // With no candidate left, the final else returns the king to its cell's position and
            // nothing is sent.
            if(mindistanceTarget != null)
            {
                // The move is first tried on the board. The target's type and object are saved,
                // the king is written into the target and removed from its start, and myCell
                // points at the target so that isCheck measures from there.
                string filledType = mindistanceTarget.GetCellType();
                GameObject filledObj = mindistanceTarget.cellObject;
                mindistanceTarget.SetCellType("BOARD_CELL_BLUE");
                mindistanceTarget.cellObject = gameObject;
                BoardCell lastFilledPosition = GetComponent<MoveObject>().myCell;
                GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                GetComponent<MoveObject>().myCell.cellObject = null;
                GetComponent<MoveObject>().myCell = mindistanceTarget;
                bool illegalMove = false;
                //--------------------------verify if movement is valid for my king not to be check
                foreach (BoardCell bd in ChessLevelGenerator.instance.cells)
                {
                    // If any king of this side, matched by tag, is in check after the trial, the
                    // move is illegal. For this king, isCheck tests the trial square because
                    // myCell now points there. A king found in check also has its directAttack set
                    // by isCheck.
                    if (!bd.GetCellType().Equals("BOARD_CELL_NONE") && bd.cellObject.GetComponent<King>() != null && bd.cellObject.tag.Equals(gameObject.tag) && bd.cellObject.GetComponent<King>().isCheck())
                    {
                        illegalMove = true;
                        Debug.Log("my king in check");
                    }

                }


                // The trial is fully undone before anything is applied. The branches below
                // therefore see the board as it was before the drop, with myCell back on the
                // starting cell.
                GetComponent<MoveObject>().myCell = lastFilledPosition;
                lastFilledPosition.SetCellType("BOARD_CELL_BLUE");
                lastFilledPosition.cellObject = gameObject;


                mindistanceTarget.SetCellType(filledType);
                mindistanceTarget.cellObject = filledObj;

               
                if(!illegalMove)
                {
                    // An occupied target whose tag differs is a capture. The piece is removed from
                    // ChessLevelGenerator.instance.cellObjects and destroyed, an explosion is
                    // spawned, and the king then takes over the cell just as for an empty one.
                    if (!mindistanceTarget.GetCellType().Equals("BOARD_CELL_NONE") && !mindistanceTarget.cellObject.tag.Equals(gameObject.tag))
                    {
                        Debug.Log("oi 2");
                        ChessLevelGenerator.instance.cellObjects.Remove(mindistanceTarget.cellObject);//remove it from the material
                        GameManager.instance.SpawnExplosion(transform.position);
                        Destroy(mindistanceTarget.cellObject);//kill it
                        transform.position = mindistanceTarget.cellPostion;//move postion
                        mindistanceTarget.SetCellType("BOARD_CELL_BLUE");//set target cell to filled
                        mindistanceTarget.cellObject = gameObject;//sets the object value to the gameObject
                        GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");//set the past cell to empty
                        GetComponent<MoveObject>().myCell.cellObject = null;//set object to null state
                        GetComponent<MoveObject>().myCell = mindistanceTarget;

                        changeBoard = true;
                        hasMoved = true;
                    } else if (mindistanceTarget.GetCellType().Contains("BOARD_CELL_NONE"))
                    {
                        // castledLeft and castledRight were set by isValid while the search above
                        // evaluated a two-column cell, not by which target was finally chosen, so
                        // the chosen target's column is checked too.
                        if(castledLeft && !alreadyCastled && mindistanceTarget.j - GetComponent<MoveObject>().myCell.j == 2)
                        {
                            // This is set before the rook moves, so this king carries out at most
                            // one castle. The row of the rook's cells is fixed by tag: row 7 for
                            // "White" and row 0 for any other tag.
                            alreadyCastled = true;
                            Debug.Log("castled Left");
                            // Example: a white king on row 7, column 4 dropped on column 6 moves
                            // the rook from (7,7) to (7,5) here, before the king's own move
                            // further down.
                            if (gameObject.tag.Equals("White"))
                            {
                                // The nested loops search the whole cell list by i and j, first
                                // for the corner cell and then for the rook's new cell.
                                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                                {
                                    if (cell.i == 7 && cell.j == 7)
                                    {
                                        foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                                        {
                                            if (target.i == 7 && target.j == 5)
                                            {
                                                // isValid accepted the move only with a rook of
                                                // this side on the corner cell.
                                                cell.cellObject.transform.position = target.cellPostion;
                                                cell.SetCellType("BOARD_CELL_NONE");
                                                target.SetCellType("BOARD_CELL_BLUE");
                                                target.cellObject = cell.cellObject;
                                                cell.cellObject = null;
                                                target.cellObject.GetComponent<MoveObject>().myCell = target;
                                                // Direction and colour are recorded for the server.
                                                // The color entry is written again later from
                                                // pieceColour.
                                                dataBoard["direction"] = "left";
                                                dataBoard["color"] = "white";
                                                emitCastle = true;
                                            }
                                        }
                                    }
                                }
                            } else
                            {
                                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                                {
                                    if (cell.i == 0 && cell.j == 7)
                                    {
                                        foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                                        {
                                            if (target.i == 0 && target.j == 5)
                                            {
                                                cell.cellObject.transform.position = target.cellPostion;
                                                cell.SetCellType("BOARD_CELL_NONE");
                                                target.SetCellType("BOARD_CELL_BLUE");
                                                target.cellObject = cell.cellObject;
                                                cell.cellObject = null;
                                                target.cellObject.GetComponent<MoveObject>().myCell = target;
                                                dataBoard["direction"] = "left";
                                                dataBoard["color"] = "black";
                                                emitCastle = true;
                                                
                                            }
                                        }
                                    }
                                }
                            }
                            // castled is cleared once the rook has moved. castledLeft keeps its
                            // value, and alreadyCastled stops it from being acted on again.
                            castled = false;
                        }
                        // Mirror case toward column 0. For example, a king moving from (7,4) to
                        // (7,2) moves the rook from (7,0) to (7,3).
                        if (castledRight && !alreadyCastled && GetComponent<MoveObject>().myCell.j - mindistanceTarget.j == 2)
                        {
                            alreadyCastled = true;
                            Debug.Log("castled Right");
                            if (gameObject.tag.Equals("White"))
                            {
                                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                                {
                                    if (cell.i == 7 && cell.j == 0)
                                    {
                                        foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                                        {
                                            if (target.i == 7 && target.j == 3)
                                            {
                                                cell.cellObject.transform.position = target.cellPostion;
                                                cell.SetCellType("BOARD_CELL_NONE");
                                                target.SetCellType("BOARD_CELL_BLUE");
                                                target.cellObject = cell.cellObject;
                                                cell.cellObject = null;
                                                target.cellObject.GetComponent<MoveObject>().myCell = target;
                                                dataBoard["direction"] = "right";
                                                dataBoard["color"] = "white";
                                                emitCastle = true;
                                                
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                                {
                                    if (cell.i == 0 && cell.j == 0)
                                    {
                                        foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                                        {
                                            if (target.i == 0 && target.j == 3)
                                            {
                                                cell.cellObject.transform.position = target.cellPostion;
                                                cell.SetCellType("BOARD_CELL_NONE");
                                                target.SetCellType("BOARD_CELL_BLUE");
                                                target.cellObject = cell.cellObject;
                                                cell.cellObject = null;
                                                target.cellObject.GetComponent<MoveObject>().myCell = target;
                                                dataBoard["direction"] = "right";
                                                dataBoard["color"] = "black";
                                                emitCastle = true;
                                                
                                            }
                                        }
                                    }
                                }
                            }
                            // Cleared after the rook move, as in the other castling branch.
                            castled = false;
                        }
                        // An empty target becomes a plain move whether or not a rook moved first.
                        // The king's position, the target cell and myCell are updated, the start
                        // cell is emptied, and hasMoved is set so that later castling is refused.
                        transform.position = mindistanceTarget.cellPostion;
                        mindistanceTarget.SetCellType("BOARD_CELL_BLUE");
                        mindistanceTarget.cellObject = gameObject;
                        GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                        GetComponent<MoveObject>().myCell.cellObject = null;
                        GetComponent<MoveObject>().myCell = mindistanceTarget;
                        hasMoved = true;
                        changeBoard = true;
                      
                    } else if (!mindistanceTarget.GetCellType().Contains("BOARD_CELL_NONE"))
                    {
                        // A target holding a piece of this side is not a move, so the king goes
                        // back to its start and nothing is sent.
                        transform.position = GetComponent<MoveObject>().myCell.cellPostion;
                    }
                }
                else
                {
                    // The trial left a king of this side in check, so the king returns to its
                    // start and changeBoard stays false.
                    transform.position = GetComponent<MoveObject>().myCell.cellPostion;
                }
            } else
            {
                // No cell qualified as a target, so the king returns to the position of the cell
                // it still holds.
                transform.position = GetComponent<MoveObject>().myCell.cellPostion;
            }
            
            //verifies check states
            if (changeBoard)
            {
                // Only a completed move reaches the server. Snap-backs skip this block.
                changeBoard = false;

                Debug.Log("try to send info to server");
               
                Debug.Log("emitCastle: " + emitCastle);
                // The castle entry is the bool's string form. emitCastle is then cleared so the
                // next move does not repeat it.
                dataBoard["castle"] = emitCastle.ToString();
                emitCastle = false;

                dataBoard["objType"] = "King";
                // The color entry comes from pieceColour and replaces any value written during
                // castling.
                if (pieceColour == PieceColour.WHITE)
                {
                    dataBoard["color"] = "white";
                }else
                {
                    dataBoard["color"] = "black";
                }
                // EmitUpdateBoard receives the start cell id saved when the release began and the
                // id of the cell the king now holds.
                NetworkManager2.instance.EmitUpdateBoard(dataBoard, filledCellId, GetComponent<MoveObject>().myCell.id);
            }
           


            // After every release, whether the king moved or not, each king with another tag is
            // tested. The first one found in check ends the scan: as mate, which shows the victory
            // screen, or as check, which is sent to the server and shown as an alert.
            onAttack = true;
            foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
            {
                if(!cell.GetCellType().Equals("BOARD_CELL_NONE"))
                {
                    if(cell.cellObject.GetComponent<King>() != null && !cell.cellObject.tag.Equals(gameObject.tag))
                    {
                        if(cell.cellObject.GetComponent<King>().isCheck())
                        {
                            // isCheckMate runs on the enemy king, so that king's own pieces are
                            // the ones tried as defenders. When it reports mate it has already
                            // called EmitCheckMate.
                            if(cell.cellObject.GetComponent<King>().isCheckMate())
                            {
                                Debug.Log("Check Mate!");
                                HUDCanvasManager.instance.ShowGameOver("victory", "Check Mate");
                                break;
                            }
                            NetworkManager2.instance.EmitCheck();
                            HUDCanvasManager.instance.ShowAlertDialog("Check !");
                            Debug.Log("Check !");
                            break;
                        }
                    }
                }
            }
            onAttack = false;
            // myMove is cleared so that isValid refuses two-column moves until the next drop
            // search sets it again.
            myMove = false;
        }
	}

    /// <summary>
    /// Reports whether any piece with another tag can reach this king's current cell, asking each
    /// piece's own isValid with the piece's cell as start and myCell as target. The whole board is
    /// scanned with no early exit. The answer depends on myCell and on the cells as they stand, so
    /// callers that rewrite cells get the answer for their trial board.
    /// </summary>
    public bool isCheck()
    {
        bool isCheck = false;
        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {
            // Occupied cells are found by type, not by cellObject. Only pieces whose tag differs
            // from this king's count as attackers.
            if (!cell.GetCellType().Equals("BOARD_CELL_NONE") && !cell.cellObject.tag.Equals(gameObject.tag))
            {
               
                if (cell.cellObject.GetComponent<Bishop>() != null && cell.cellObject.GetComponent<Bishop>().isValid(cell.j, cell.i, GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i))
                {
                    isCheck = true;
                }
                if (cell.cellObject.GetComponent<King>() != null && cell.cellObject.GetComponent<King>().isValid(cell.j, cell.i, GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i))
                {
                    isCheck = true;
                }
                // For pawns, attackMove is read only after isValid has returned true, because &&
                // stops at the first false. A pawn counts only when both hold.
                if (cell.cellObject.GetComponent<Pawn>() != null && cell.cellObject.GetComponent<Pawn>().isValid(cell.j, cell.i, GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i, GetComponent<MoveObject>().myCell) && cell.cellObject.GetComponent<Pawn>().attackMove)
                {
                    isCheck = true;
                }
                if (cell.cellObject.GetComponent<Queen>() != null && cell.cellObject.GetComponent<Queen>().isValid(cell.j, cell.i, GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i))
                {
                    isCheck = true;
                }
                if (cell.cellObject.GetComponent<Rook>() != null && cell.cellObject.GetComponent<Rook>().isValid(cell.j, cell.i, GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i))
                {
                    isCheck = true;
                }
                if (cell.cellObject.GetComponent<Knight>() != null && cell.cellObject.GetComponent<Knight>().isValid(cell.j, cell.i, GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i))
                {
                    isCheck = true;
                }
            }
        }
        // onCheck is cleared only when myMove is set, so a call made while myMove is false leaves
        // it unchanged.
        if(!isCheck)
        {
            if(myMove)
            {
                onCheck = false;
            }
            return false;
        }
        // Set once this king is found attacked, and kept: the trials of isCheckMate read it after
        // their own calls have found no check.
        directAttack = true;
        return true;
    }

    /// <summary>
    /// Called on the king of the side being tested, so gameObject.tag here is that side and the
    /// other tag marks the attackers. It returns false at the first way out it finds: the king
    /// steps to a square no enemy piece reaches; a piece of its side moves so that isCheck reports
    /// no check while directAttack is set; or a piece of its side can reach an empty square on the
    /// line from an enemy bishop, rook or queen flagged onAttack to the king. Every trial change to
    /// a cell is undone before the next one.
    /// </summary>
    public bool isCheckMate()
    {
        // Stage one: squares the king itself can reach. Unless myMove is set, isValid accepts only
        // squares within one step. The king's own square is emptied meanwhile, so it blocks no
        // line to a square behind it.
        GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
        GetComponent<MoveObject>().myCell.cellObject = null;
        // The king's own square also passes isValid at distance zero and, now that it is empty, is
        // tried like any other square. If the king placed back on it is not attacked, the method
        // returns false at once.
        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {
            if(isValid(GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i, cell.j, cell.i))
            {
                // Empty cell: the king is written in, every enemy piece is asked whether it
                // reaches the cell, and the cell is restored whatever the result.
                if(cell.cellObject == null)
                {
                    string tmpCellType = cell.GetCellType();
                    cell.SetCellType("BOARD_CELL_BLUE");
                    cell.cellObject = gameObject;
                    bool atacked = false;
                    //verify if the point is under attack
                    foreach (BoardCell bd in ChessLevelGenerator.instance.cells)
                    {
                        // The attack scan skips this king because of its tag. As in isCheck, a
                        // pawn counts only when attackMove holds after isValid.
                        if (!bd.GetCellType().Equals("BOARD_CELL_NONE") && !bd.cellObject.tag.Equals(gameObject.tag))
                        {

                            if (bd.cellObject.GetComponent<Bishop>() != null && bd.cellObject.GetComponent<Bishop>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<King>() != null && bd.cellObject.GetComponent<King>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Pawn>() != null && bd.cellObject.GetComponent<Pawn>().isValid(bd.j, bd.i, cell.j, cell.i, cell) && bd.cellObject.GetComponent<Pawn>().attackMove)
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Queen>() != null && bd.cellObject.GetComponent<Queen>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Rook>() != null && bd.cellObject.GetComponent<Rook>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Knight>() != null && bd.cellObject.GetComponent<Knight>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                        }
                    }

                    // A square no enemy reaches is an escape. Both the trial cell and the king's
                    // own cell are restored before returning, so the caller sees the board
                    // unchanged.
                    if (!atacked)
                    {
                        cell.SetCellType(tmpCellType);
                        cell.cellObject = null;
                        GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_BLUE");
                        GetComponent<MoveObject>().myCell.cellObject = gameObject;
                        return false;
                    }
                    Debug.Log("king: " + tag + "cant move to i:" + cell.i + " j: " + cell.j);
                     
                    cell.SetCellType(tmpCellType);
                    cell.cellObject = null;

                }
                else if (cell.cellObject != null && !cell.cellObject.tag.Equals(gameObject.tag))
                {
                    // A cell held by an enemy piece is tried as a capture: the piece is set aside,
                    // the king takes its place, and the piece is put back after the scan. Cells
                    // held by this side are never tried.
                    string tmpCellType = cell.GetCellType();
                    cell.SetCellType("BOARD_CELL_BLUE");
                    GameObject tmpCellObject = cell.cellObject;
                    cell.cellObject = gameObject;
                    bool atacked = false;
                    //verify if the point is under attack
                    foreach (BoardCell bd in ChessLevelGenerator.instance.cells)
                    {
                        if (!bd.GetCellType().Equals("BOARD_CELL_NONE") && !bd.cellObject.tag.Equals(gameObject.tag))
                        {

                            if (bd.cellObject.GetComponent<Bishop>() != null && bd.cellObject.GetComponent<Bishop>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<King>() != null && bd.cellObject.GetComponent<King>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Pawn>() != null && bd.cellObject.GetComponent<Pawn>().isValid(bd.j, bd.i, cell.j, cell.i, cell) && bd.cellObject.GetComponent<Pawn>().attackMove)
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Queen>() != null && bd.cellObject.GetComponent<Queen>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Rook>() != null && bd.cellObject.GetComponent<Rook>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Knight>() != null && bd.cellObject.GetComponent<Knight>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                        }
                    }

                    if (!atacked)
                    {
                        cell.SetCellType(tmpCellType);
                        cell.cellObject = tmpCellObject;
                        GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_BLUE");
                        GetComponent<MoveObject>().myCell.cellObject = gameObject;
                        return false;
                    }
                    cell.SetCellType(tmpCellType);
                    cell.cellObject = tmpCellObject;
                }
            }
        }
        // Stage one found no escape. The king's cell is restored before pieces of its side are
        // tried, because isCheck in stage two measures from myCell and reads the board as it
        // stands.
        GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_BLUE");
        GetComponent<MoveObject>().myCell.cellObject = gameObject;
        Debug.Log("king cant get out of position");
        // Stage two: each piece of this side is written into every cell its isValid accepts, empty
        // or held by an enemy, and isCheck is asked about this king. Each cell's type and object
        // are saved first and restored on every path, including the early returns.
        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {
            if(!cell.GetCellType().Equals("BOARD_CELL_NONE") && cell.cellObject.tag.Equals(gameObject.tag))
            {
                if(cell.cellObject.GetComponent<Bishop>() != null)
                {
                    //bishop
                    foreach(BoardCell target in ChessLevelGenerator.instance.cells)
                    {
                        if(cell.cellObject.GetComponent<Bishop>().isValid(cell.j, cell.i, target.j, target.i))
                        {
                            if(target.cellObject == null)
                            {
                                //isn't filled
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = null;
                                    Debug.Log("bishop in j: " + target.j + " i: " + target.i);
                                    // A move that removes the check counts as a way out only when
                                    // directAttack is set; the isCheck that found the check set it.
                                    if(directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = null;
                            }
                            // After an empty-cell trial the cell is empty again, so this second
                            // test does not fire for the same cell. It only handles cells an enemy
                            // piece holds.
                            if(target.cellObject != null && !target.cellObject.tag.Equals(gameObject.tag))
                            {
                                //filled by an enemy piece
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                GameObject tmpCellObject = target.cellObject;
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = tmpCellObject;
                                    Debug.Log("bishop in j: " + target.j + " i: " + target.i);
                                    if(directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = tmpCellObject;
                            }
                        }
                    }
                }
                // The king itself is left out, as in stage three: isCheck would still test its
                // own square, and its escapes were covered in stage one.
                if (cell.cellObject.GetComponent<King>() != null && !cell.cellObject.Equals(gameObject))
                {
                    //king
                    foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                    {
                        if (cell.cellObject.GetComponent<King>().isValid(cell.j, cell.i, target.j, target.i))
                        {
                            if (target.cellObject == null)
                            {
                                //isn't filled
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = null;
                                    Debug.Log("king in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = null;
                            }
                            if (target.cellObject != null && !target.cellObject.tag.Equals(gameObject.tag))
                            {
                                //filled by an enemy piece
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                GameObject tmpCellObject = target.cellObject;
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = tmpCellObject;
                                    Debug.Log("king in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = tmpCellObject;
                            }
                        }
                    }
                }

                // Unlike the attack scans, attackMove is not read here, so every move the pawn's
                // isValid accepts for the target cell is tried, forward steps and captures alike.
                if (cell.cellObject.GetComponent<Pawn>() != null)
                {
                    //pawn
                    foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                    {
                        if (cell.cellObject.GetComponent<Pawn>().isValid(cell.j, cell.i, target.j, target.i, target))
                        {
                            if (target.cellObject == null)
                            {
                                //isn't filled
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = null;
                                    Debug.Log("Pawn 1 in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = null;
                            }
                            if (target.cellObject != null && !target.cellObject.tag.Equals(gameObject.tag))
                            {
                                //filled by an enemy piece
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                GameObject tmpCellObject = target.cellObject;
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = tmpCellObject;
                                    Debug.Log("Pawn 2 in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = tmpCellObject;
                            }
                        }
                    }
                }

                // The queen, rook and knight branches below use the same trial and restore steps
                // as the bishop branch, each through its own isValid.
                if (cell.cellObject.GetComponent<Queen>() != null)
                {
                    //queen
                    foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                    {
                        if (cell.cellObject.GetComponent<Queen>().isValid(cell.j, cell.i, target.j, target.i))
                        {
                            if (target.cellObject == null)
                            {
                                //isn't filled
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = null;
                                    Debug.Log("Queen in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = null;
                            }
                            if (target.cellObject != null && !target.cellObject.tag.Equals(gameObject.tag))
                            {
                                //filled by an enemy piece
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                GameObject tmpCellObject = target.cellObject;
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = tmpCellObject;
                                    Debug.Log("Queen in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = tmpCellObject;
                            }
                        }
                    }
                }

                if (cell.cellObject.GetComponent<Rook>() != null)
                {
                    //rook
                    foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                    {
                        if (cell.cellObject.GetComponent<Rook>().isValid(cell.j, cell.i, target.j, target.i))
                        {
                            if (target.cellObject == null)
                            {
                                //isn't filled
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = null;
                                    Debug.Log("Rook in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = null;
                            }
                            if (target.cellObject != null && !target.cellObject.tag.Equals(gameObject.tag))
                            {
                                //filled by an enemy piece
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                GameObject tmpCellObject = target.cellObject;
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = tmpCellObject;
                                    Debug.Log("Rook in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = tmpCellObject;
                            }
                        }
                    }
                }

                if (cell.cellObject.GetComponent<Knight>() != null)
                {
                    //knight
                    foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                    {
                        if (cell.cellObject.GetComponent<Knight>().isValid(cell.j, cell.i, target.j, target.i))
                        {
                            if (target.cellObject == null)
                            {
                                //isn't filled
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = null;
                                    Debug.Log("Knight in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = null;
                            }
                            if (target.cellObject != null && !target.cellObject.tag.Equals(gameObject.tag))
                            {
                                //filled by an enemy piece
                                string tmpCellType = target.GetCellType();
                                target.SetCellType("BOARD_CELL_BLUE");
                                GameObject tmpCellObject = target.cellObject;
                                target.cellObject = cell.cellObject;
                                if (!isCheck())
                                {
                                    target.SetCellType(tmpCellType);
                                    target.cellObject = tmpCellObject;
                                    Debug.Log("Knight in j: " + target.j + " i: " + target.i);
                                    if (directAttack)
                                    {
                                        return false;
                                    }
                                }

                                target.SetCellType(tmpCellType);
                                target.cellObject = tmpCellObject;
                            }
                        }
                    }
                }
            }
        }
        

        // Stage three: for each enemy bishop, rook or queen flagged onAttack, an empty square on
        // its line to the king (it reaches the square, and the king from there in the same
        // direction) that a piece of this side other than the king can also reach counts as a
        // block.
        foreach (BoardCell attack in ChessLevelGenerator.instance.cells)
        {
            // Only pieces with another tag are examined. A bishop, rook or queen is treated as a
            // line attacker only if its own onAttack flag is set; that flag is read here and not
            // written.
            if (!attack.GetCellType().Equals("BOARD_CELL_NONE") && !attack.cellObject.tag.Equals(gameObject.tag))
            {
                if (attack.cellObject.GetComponent<Bishop>() != null)
                {
                    Debug.Log("on attack: " + attack.cellObject.GetComponent<Bishop>().onAttack + "in i: " + attack.i + " j: " + attack.j);
                }
                if (attack.cellObject.GetComponent<Bishop>() != null && attack.cellObject.GetComponent<Bishop>().onAttack)
                {
                    Debug.Log("Bishop on attack");
                    foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                    {
                        // The cross-product test keeps only cells in line with the attacker and
                        // the king. With the attacker at i=0, j=0 and the king at i=3, j=3, cell
                        // (1,1) gives 1*2 = 1*2 and passes, while cell (2,1) gives 2*2 = 4 against
                        // 1*1 = 1 and fails.
                        if (attack.cellObject.GetComponent<Bishop>().isValid(attack.j, attack.i, cell.j, cell.i) && cell.cellObject == null &&
                            attack.cellObject.GetComponent<Bishop>().isValid(cell.j, cell.i, GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i) &&
                            (cell.i - attack.i) * (GetComponent<MoveObject>().myCell.j - cell.j) == (cell.j - attack.j) * (GetComponent<MoveObject>().myCell.i - cell.i))
                        {
                            Debug.Log("Current boardCell i: " + cell.i + " j" + cell.j);
                            //can atack here verify my pieces;
                           
                            foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                            {
                                // Defenders are pieces of this side other than this king, and no
                                // King test is in the list. The first piece that can reach the
                                // blocking cell ends the method with false.
                                if (!target.GetCellType().Equals("BOARD_CELL_NONE") && target.cellObject.tag.Equals(gameObject.tag) && !target.cellObject.Equals(gameObject))
                                {

                                    // The pawn's isValid also receives the blocking cell itself as
                                    // its fifth argument, as in the other pawn calls.
                                    if (target.cellObject.GetComponent<Pawn>() != null)
                                    {
                                        Debug.Log("find Pawn i: " + target.i + " j: " + target.j);
                                        //this object is able to move
                                        if (target.cellObject.GetComponent<Pawn>().isValid(target.j, target.i, cell.j, cell.i, cell))
                                        {
                                            return false;
                                        }
                                        Debug.Log("my pawn cant get i:" + cell.i + " j: " + cell.j);
                                    }
                                    if (target.cellObject.GetComponent<Bishop>() != null && target.cellObject.GetComponent<Bishop>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Queen>() != null && target.cellObject.GetComponent<Queen>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Rook>() != null && target.cellObject.GetComponent<Rook>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Knight>() != null && target.cellObject.GetComponent<Knight>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }

                                }
                               
                            }
                        }
                    }
                }
                // Rook and queen attackers go through the same line and defender tests as the
                // bishop, each calling its own isValid for both legs of the line.
                if (attack.cellObject.GetComponent<Rook>() != null && attack.cellObject.GetComponent<Rook>().onAttack)
                {
                    foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                    {
                        if (attack.cellObject.GetComponent<Rook>().isValid(attack.j, attack.i, cell.j, cell.i) && cell.cellObject == null &&
                            attack.cellObject.GetComponent<Rook>().isValid(cell.j, cell.i, GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i) &&
                            (cell.i - attack.i) * (GetComponent<MoveObject>().myCell.j - cell.j) == (cell.j - attack.j) * (GetComponent<MoveObject>().myCell.i - cell.i))
                        {
                            //can atack here verify my pieces;

                            foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                            {
                                if (!target.GetCellType().Equals("BOARD_CELL_NONE") && target.cellObject.tag.Equals(gameObject.tag) && !target.cellObject.Equals(gameObject))
                                {
                                    //this object is able to move
                                    if (target.cellObject.GetComponent<Pawn>() != null && target.cellObject.GetComponent<Pawn>().isValid(target.j, target.i, cell.j, cell.i, cell))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Bishop>() != null && target.cellObject.GetComponent<Bishop>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Queen>() != null && target.cellObject.GetComponent<Queen>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Rook>() != null && target.cellObject.GetComponent<Rook>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Knight>() != null && target.cellObject.GetComponent<Knight>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }

                                }

                            }
                        }
                    }
                }
                if (attack.cellObject.GetComponent<Queen>() != null && attack.cellObject.GetComponent<Queen>().onAttack)
                {
                    foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                    {
                        if (attack.cellObject.GetComponent<Queen>().isValid(attack.j, attack.i, cell.j, cell.i) && cell.cellObject == null &&
                            attack.cellObject.GetComponent<Queen>().isValid(cell.j, cell.i, GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i) &&
                            (cell.i - attack.i) * (GetComponent<MoveObject>().myCell.j - cell.j) == (cell.j - attack.j) * (GetComponent<MoveObject>().myCell.i - cell.i))
                        {
                            //can atack here verify my pieces;

                            foreach (BoardCell target in ChessLevelGenerator.instance.cells)
                            {
                                if (!target.GetCellType().Equals("BOARD_CELL_NONE") && target.cellObject.tag.Equals(gameObject.tag) && !target.cellObject.Equals(gameObject))
                                {
                                    //this object is able to move
                                    if (target.cellObject.GetComponent<Pawn>() != null && target.cellObject.GetComponent<Pawn>().isValid(target.j, target.i, cell.j, cell.i, cell))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Bishop>() != null && target.cellObject.GetComponent<Bishop>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Queen>() != null && target.cellObject.GetComponent<Queen>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Rook>() != null && target.cellObject.GetComponent<Rook>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }
                                    if (target.cellObject.GetComponent<Knight>() != null && target.cellObject.GetComponent<Knight>().isValid(target.j, target.i, cell.j, cell.i))
                                    {
                                        return false;
                                    }

                                }

                            }
                        }
                    }
                 }
            }
        }
        
        // Mate is sent to the server here, before returning, so every true result is reported by
        // this method itself.
        NetworkManager2.instance.EmitCheckMate();
        return true;
    }

    /// <summary>
    /// Spawns a highlight on each cell the king could be dropped on: any cell within one step, plus
    /// cells two columns away on its row while hasMoved is false and the cells toward the corner
    /// are empty. Empty cells are highlighted only when no enemy piece reaches them. Cells held by
    /// an enemy are always highlighted, and cells of this side never are.
    /// </summary>
    public void GenerateValidMoves()
    {
        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {
            // Reset for each cell; set when a piece stands between the king and the corner on the
            // castling side being looked at.
            bool blocked = false;
            // While the king has not moved, a square two columns away on its own row is still
            // considered, unless a piece stands between it and the corner; every other square
            // beyond one step is skipped.
            if(Mathf.Abs(cell.i - GetComponent<MoveObject>().myCell.i) > 1 || Mathf.Abs(cell.j - GetComponent<MoveObject>().myCell.j) > 1)
            {
                // Once the king has moved, every cell beyond one step is skipped.
                if (hasMoved)
                {
                    continue;
                } else if (cell.j - GetComponent<MoveObject>().myCell.j == 2 && GetComponent<MoveObject>().myCell.i == cell.i)
                {
                    //castled right
                    foreach (BoardCell nCell in ChessLevelGenerator.instance.cells)
                    {
                        // Two columns toward higher j: the two cells that way on the row must be
                        // empty. For example, from j=4 these are the cells at j=5 and j=6.
                        if ((nCell.i == cell.i && nCell.j == GetComponent<MoveObject>().myCell.j + 1 && !nCell.GetCellType().Contains("BOARD_CELL_NONE")) ||
                            (nCell.i == cell.i && nCell.j == GetComponent<MoveObject>().myCell.j + 2 && !nCell.GetCellType().Contains("BOARD_CELL_NONE")))
                        {
                            blocked = true;
                        }
                    }
                } else if (GetComponent<MoveObject>().myCell.j - cell.j == 2 && GetComponent<MoveObject>().myCell.i == cell.i)
                {
                    //castled left
                    foreach (BoardCell nCell in ChessLevelGenerator.instance.cells)
                    {
                        // Two columns toward lower j: three cells must be empty. For example, from
                        // j=4 these are the cells at j=3, 2 and 1.
                        if ((nCell.i == cell.i && nCell.j == GetComponent<MoveObject>().myCell.j - 1 && !nCell.GetCellType().Contains("BOARD_CELL_NONE")) ||
                            (nCell.i == cell.i && nCell.j == GetComponent<MoveObject>().myCell.j - 2 && !nCell.GetCellType().Contains("BOARD_CELL_NONE")) ||
                            (nCell.i == cell.i && nCell.j == GetComponent<MoveObject>().myCell.j - 3 && !nCell.GetCellType().Contains("BOARD_CELL_NONE")))
                        {
                            blocked = true;
                        }
                    }
                } else
                {
                    continue;
                }
                if (blocked)
                {
                    continue;
                }
            }
            // The king's own cell holds a piece with its tag, so it is skipped here like any cell
            // of its side.
            if ((cell.cellObject != null && !cell.cellObject.tag.Equals(gameObject.tag)) || cell.cellObject == null)
            {
                if(cell.cellObject == null)
                {
                    //verify if the point is under attack
                    bool atacked = false;
                    // The attack test runs on the board as it stands, with the king still on its
                    // start cell. The pawn case again counts only when attackMove holds after
                    // isValid.
                    foreach (BoardCell bd in ChessLevelGenerator.instance.cells)
                    {
                        if (!bd.GetCellType().Equals("BOARD_CELL_NONE") && !bd.cellObject.tag.Equals(gameObject.tag))
                        {

                            if (bd.cellObject.GetComponent<Bishop>() != null && bd.cellObject.GetComponent<Bishop>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<King>() != null && bd.cellObject.GetComponent<King>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Pawn>() != null && bd.cellObject.GetComponent<Pawn>().isValid(bd.j, bd.i, cell.j, cell.i, cell) && bd.cellObject.GetComponent<Pawn>().attackMove)
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Queen>() != null && bd.cellObject.GetComponent<Queen>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Rook>() != null && bd.cellObject.GetComponent<Rook>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                            if (bd.cellObject.GetComponent<Knight>() != null && bd.cellObject.GetComponent<Knight>().isValid(bd.j, bd.i, cell.j, cell.i))
                            {
                                atacked = true;
                            }
                        }
                    }

                    if (!atacked)
                    {
                        ChessLevelGenerator.instance.SpawnChessSkin(cell.cellPostion);
                    }
                } else
                {
                    // A cell held by an enemy piece is highlighted without an attack test.
                    ChessLevelGenerator.instance.SpawnChessSkin(cell.cellPostion);
                }
            }
        }
    }

    /// <summary>
    /// X is the column (j) and Y the row (i), as the callers pass them. Only distance is checked:
    /// any square within one step in both directions, including the starting square, is accepted
    /// whatever stands on it. A two-column move along the row is accepted only while hasMoved is
    /// false and myMove is set, the squares between the king and the corner are empty and a rook
    /// of this side stands on the corner. In that case it sets castled and castledLeft or
    /// castledRight as side effects.
    /// </summary>
    public bool isValid(int fromX, int fromY, int toX, int toY)
    {
        
        // A move within one step in both directions skips this block and returns true with every
        // flag unchanged. Anything farther is either a castling candidate or refused.
        if (Mathf.Abs(toY - fromY) > 1 || Mathf.Abs(toX - fromX) > 1)
        {
            // Once the king has moved, every move beyond one step is refused, and the castling
            // flags are left as they are.
            if(hasMoved)
            {
                return false;
            }
            // myMove must be set, so with myMove false every two-column move is refused. For
            // example, from j=4, toX=6 needs the cells at j=5 and j=6 on row toY to be empty and a
            // rook with this king's tag on j=7.
            if (toX - fromX == 2 && fromY == toY && myMove)
            {
                //castle left
                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                {
                    // For toX = fromX + 2 these are the square the king crosses and its
                    // destination on that row; if either is not empty, or no rook of this side
                    // stands on the corner, the move is rejected.
                    if((cell.i == toY && cell.j == fromX + 1 && !cell.GetCellType().Contains("BOARD_CELL_NONE")) ||
                        cell.i == toY && cell.j == fromX + 2 && !cell.GetCellType().Contains("BOARD_CELL_NONE") ||
                        cell.i == toY && cell.j == 7 && (cell.cellObject == null || cell.cellObject.GetComponent<Rook>() == null || !cell.cellObject.tag.Equals(gameObject.tag)))
                    {
                        castled = false;
                        return false;
                    }
                }
                // The flags are set only after the whole cell list has passed the test. myMove is
                // cleared so that no further castle is accepted until it is set again, which
                // Update does before each candidate.
                castledLeft = true;
                myMove = false;
            } else if (fromX - toX == 2 && fromY == toY && myMove)
            {
                
                // The three squares between the king and the corner must be empty, and a rook of
                // this side must stand on the corner.
                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                {
                    if ((cell.i == toY && cell.j == fromX - 1 && !cell.GetCellType().Contains("BOARD_CELL_NONE")) ||
                        cell.i == toY && cell.j == fromX - 2 && !cell.GetCellType().Contains("BOARD_CELL_NONE") ||
                        cell.i == toY && cell.j == fromX - 3 && !cell.GetCellType().Contains("BOARD_CELL_NONE") ||
                        cell.i == toY && cell.j == 0 && (cell.cellObject == null || cell.cellObject.GetComponent<Rook>() == null || !cell.cellObject.tag.Equals(gameObject.tag)))
                    {
                        castled = false;
                        return false;
                    }
                }
                // Example: from j=4, toX=2 needs the cells at j=3, 2 and 1 empty and a rook of
                // this side on j=0 of the same row.
                castledRight = true;
                myMove = false;
            } else
            {
                // Any other jump, whether diagonal, vertical or longer, is refused and castled is
                // cleared.
                castled = false;
                return false;
            }
            // Reached only after one of the two castling branches has accepted the move.
            castled = true;
         }
        // Logging only; the result does not depend on it.
        if (toX == 3 && toY == 3)
        {
            Debug.Log("can move to  x: " + toX);
            Debug.Log("can move to  y: " + toY);
        }
        return true;
        
    }
    /// <summary>
    /// Any string containing "white" gives WHITE and every other string gives BLACK. Contains is
    /// case-sensitive here, so "White" gives BLACK.
    /// </summary>
    public void SetPieceColor(string _color)
    {
        if(_color.Contains("white"))
        {
            pieceColour = PieceColour.WHITE;
        } else
        {
            pieceColour = PieceColour.BLACK;
        }
    }
    /// <summary>
    /// Returns upper-case names, unlike the lower-case colour strings sent in dataBoard.
    /// </summary>
    public string GetColor()
    {
        if(pieceColour == PieceColour.BLACK)
        {
            return "BLACK";
        } else
        {
            return "WHITE";
        }
    }

}
