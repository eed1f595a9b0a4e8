/*
 * Drives a dragged bishop on a grid of board cells. While it is dragged it marks the diagonal
 * cells it can reach; on mouse release it snaps to the nearest legal cell, captures an enemy piece
 * there, or goes back to where it started. Before committing, it tries the move on the shared cell
 * list, asks each king with its own tag whether it is in check, and then restores the cells. A
 * committed move is sent to the server with the old and new cell ids, and kings with another tag
 * are then tested for check and checkmate. Path checks only look at whether a cell's type contains
 * BOARD_CELL_NONE, which marks an empty square.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bishop : MonoBehaviour
{
    public int x;
    public int y;
    GameObject piece;
    public PieceColour pieceColour;
    public bool hasMoved = false;
    /// <summary>
    /// Set only when a move or capture is committed, and cleared again once that move has been sent
    /// to the server.
    /// </summary>
    public bool changeBoard = false;
    public bool onAttack = false;

    /// <summary>
    /// Smallest squared distance from the drop position to a legal cell found so far. It is reset
    /// to float.MaxValue on each release, so a value left by an earlier drag cannot block a nearer
    /// cell.
    /// </summary>
    public float mindistance = float.MaxValue;
    public enum PieceColour
    {
        WHITE = 0,
        BLACK
    };
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // GenerateValidMoves runs on every frame the piece is dragged; the hint skins it spawns
        // are removed on release by DestroyChessSkins.
        if (GetComponent<MoveObject>().onDragging)
        {
            GenerateValidMoves();
        }
        if (Input.GetButtonUp("Fire1"))
        {
            if (GetComponent<MoveObject>().onDragging)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                // Read before the cell reference can change, so the server message can name the
                // square the bishop left.
                string oldPosId = GetComponent<MoveObject>().myCell.id;
                ChessLevelGenerator.instance.DestroyChessSkins();
                GameManager.instance.draggingObj = false;
                GetComponent<MoveObject>().onDragging = false;
                // gerar uma predição para não permitir que o jogador crie um check
                BoardCell tmpCell = null;
                mindistance = float.MaxValue;


                // Picks the cell nearest to where the piece was dropped, but only among cells
                // closer than the starting cell, so a drop near the origin sends the piece home.
                // With squared distances of 0.2 to a legal target and 1.8 to the origin, the
                // target wins, and a cell at 2.5 is ignored.
                foreach (BoardCell currentCell in ChessLevelGenerator.instance.cells)
                {
                    Vector2 distance = (this.gameObject.transform.position - new Vector3(currentCell.cellPostion.x, currentCell.cellPostion.y, 0));
                    Vector2 atualPos = (this.gameObject.transform.position - new Vector3(GetComponent<MoveObject>().myCell.cellPostion.x, GetComponent<MoveObject>().myCell.cellPostion.y, 0));
                    if (distance.sqrMagnitude < mindistance && distance.sqrMagnitude < atualPos.sqrMagnitude)
                    {
                        // Own pieces are never targets; a cell holding a piece with the same tag
                        // is skipped before the path test.
                        if (currentCell.cellObject != null && currentCell.cellObject.tag.Equals(this.gameObject.tag))
                        {
                            continue;
                        }
                        // The cell's j is passed as the x argument and its i as the y argument, to
                        // match isValid's loop over rows.
                        if (isValid(GetComponent<MoveObject>().myCell.j, GetComponent<MoveObject>().myCell.i, currentCell.j, currentCell.i))
                        {
                            mindistance = distance.sqrMagnitude;
                            tmpCell = currentCell;
                        }
                    }
                }

                if (tmpCell != null)
                {

                    // Saves the target's type and occupant so that the trial move below can be
                    // undone exactly.
                    string cellType = tmpCell.GetCellType();
                    GameObject tmpObj = tmpCell.cellObject;
                    // Trial move: the bishop is placed on the target and its origin is emptied, so
                    // King.isCheck sees the board as it would be after the move.
                    tmpCell.SetCellType("BOARD_CELL_BLUE");
                    tmpCell.cellObject = this.gameObject;
                    BoardCell currentCellTmp = GetComponent<MoveObject>().myCell;
                    GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                    GetComponent<MoveObject>().myCell.cellObject = null;
                    GetComponent<MoveObject>().myCell = tmpCell;
                    bool isMyKingInCheck = false;
                    foreach (BoardCell cb in ChessLevelGenerator.instance.cells)
                    {
                        if (!cb.GetCellType().Equals("BOARD_CELL_NONE") && cb.cellObject.GetComponent<King>() != null && cb.cellObject.tag.Equals(this.gameObject.tag) && cb.cellObject.GetComponent<King>().isCheck())
                        {
                            isMyKingInCheck = true;
                            Debug.Log("my king in check");
                        }
                    }
                    // Points myCell at the starting cell again, puts the bishop back on it and
                    // tmpCell back to its saved type and object.
                    GetComponent<MoveObject>().myCell = currentCellTmp;
                    GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_BLUE");
                    GetComponent<MoveObject>().myCell.cellObject = this.gameObject;
                    tmpCell.SetCellType(cellType);
                    tmpCell.cellObject = tmpObj;
                    // The branches below read tmpCell after it was restored, so its type and
                    // occupant are the ones it had before the trial.
                    if (!isMyKingInCheck)
                    {
                        if (!tmpCell.GetCellType().Contains("BOARD_CELL_NONE") && tmpCell.cellObject.tag != this.gameObject.tag)
                        {
                            // The captured piece is removed from the generator's object list
                            // before it is destroyed.
                            ChessLevelGenerator.instance.cellObjects.Remove(tmpCell.cellObject);
                            // The explosion spawns at the bishop's drop position, before the
                            // bishop is moved to the cell centre.
                            GameManager.instance.SpawnExplosion(transform.position);

                            Destroy(tmpCell.cellObject);


                            this.gameObject.transform.position = tmpCell.cellPostion;
                            tmpCell.SetCellType("BOARD_CELL_BLUE");
                            tmpCell.cellObject = this.gameObject;
                            GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                            GetComponent<MoveObject>().myCell.cellObject = null;
                            GetComponent<MoveObject>().myCell = tmpCell;
                            changeBoard = true;
                        }
                        else if (tmpCell.GetCellType().Contains("BOARD_CELL_NONE"))
                        {
                            this.gameObject.transform.position = tmpCell.cellPostion;
                            tmpCell.SetCellType("BOARD_CELL_BLUE");
                            tmpCell.cellObject = this.gameObject;
                            GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                            GetComponent<MoveObject>().myCell.cellObject = null;
                            GetComponent<MoveObject>().myCell = tmpCell;
                            changeBoard = true;
                        }
                        else if (!tmpCell.GetCellType().Contains("BOARD_CELL_NONE"))
                        {
                            // An occupied target with the same tag sends the piece back to its
                            // starting cell.
                            this.gameObject.transform.position = GetComponent<MoveObject>().myCell.cellPostion;
                        }
                    }
                    else
                    {
                        // The move would leave an own king in check, so the bishop snaps back and
                        // nothing is sent.
                        this.gameObject.transform.position = GetComponent<MoveObject>().myCell.cellPostion;
                    }
                }
                else
                {
                    // No legal cell was closer than the origin.
                    this.gameObject.transform.position = GetComponent<MoveObject>().myCell.cellPostion;
                }
                if (changeBoard)
                {
                    changeBoard = false;
                    Debug.Log("try to send info to server");
                    data["objType"] = "Bishop";
                    // The colour string comes from pieceColour through GetColor, not from the tag.
                    if (GetColor().Equals("white"))
                    {
                        data["color"] = "white";
                    }
                    else
                    {
                        data["color"] = "black";
                    }
                    // enviar para o servidor
                    NetworkManager2.instance.EmitUpdateBoard(data, oldPosId, GetComponent<MoveObject>().myCell.id);
                }
                // onAttack is true only while the enemy kings are tested below.
                onAttack = true;
                Debug.Log("Bishop board: " + this.gameObject.GetComponent<MoveObject>().myCell.GetCellType());
                foreach (BoardCell cb in ChessLevelGenerator.instance.cells)
                {
                    // Because of the break, only the first enemy king found in check is handled.
                    // Checkmate ends the game as a victory; otherwise the check is emitted to the
                    // server and shown in an alert.
                    if (!cb.GetCellType().Equals("BOARD_CELL_NONE") && cb.cellObject.GetComponent<King>() != null && !cb.cellObject.tag.Equals(this.gameObject.tag) && cb.cellObject.GetComponent<King>().isCheck())
                    {
                        if (cb.cellObject.GetComponent<King>().isCheckMate())
                        {
                            Debug.Log("Check Mate!");
                            HUDCanvasManager.instance.ShowGameOver("victory", "Check Mate");
                        }else
                        {
                            NetworkManager2.instance.EmitCheck();
                            HUDCanvasManager.instance.ShowAlertDialog("Check !");
                            Debug.Log("Check !");
                        }
                        break;
                    }
                }
                onAttack = false;
            }
        }
    }

    /// <summary>
    /// Spawns a hint skin on each diagonal cell the bishop can reach from its current cell, either
    /// empty or holding a piece with another tag, as long as every square strictly between them is
    /// empty.
    /// </summary>
    public void GenerateValidMoves()
    {
        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {
            // A cell is diagonal when it differs in both row and column and the two differences
            // are equal. From (i=2, j=2), the cells (5,5) and (0,4) qualify, while (2,5) and (3,5)
            // do not.
            if ((GetComponent<MoveObject>().myCell.i != cell.i && GetComponent<MoveObject>().myCell.j != cell.j) &&
                (Mathf.Abs(cell.i - GetComponent<MoveObject>().myCell.i) == Mathf.Abs(cell.j - GetComponent<MoveObject>().myCell.j)))
            {
                int iRegular = 0, jRegular = 0;
                if (GetComponent<MoveObject>().myCell.i < cell.i)
                {
                    iRegular = 1;
                }
                else
                {
                    iRegular = -1;
                }

                if (GetComponent<MoveObject>().myCell.j < cell.j)
                {
                    jRegular = 1;
                }
                else
                {
                    jRegular = -1;
                }

                // Walks the squares between origin and target. From (2,2) to (5,5) it checks (3,3)
                // and (4,4) and stops when i reaches 5, so the target itself is never tested as a
                // blocker.
                int jCurrent = GetComponent<MoveObject>().myCell.j + jRegular;
                bool isValid = true;
                for (int iCurrent = GetComponent<MoveObject>().myCell.i + iRegular; iCurrent != cell.i; iCurrent += iRegular)
                {
                    foreach (BoardCell celltest in ChessLevelGenerator.instance.cells)
                    {
                        if (celltest.i == iCurrent && celltest.j == jCurrent)
                        {
                            if (!celltest.GetCellType().Contains("BOARD_CELL_NONE"))
                            {
                                isValid = false;
                                // The break leaves only the cell search; isValid stays false, so
                                // the target is still rejected.
                                break;
                            }
                        }
                    }
                    jCurrent += jRegular;
                }
                
                if (((cell.cellObject != null && !cell.cellObject.tag.Equals(this.gameObject.tag)) && isValid != false) ||
                    (cell.cellObject == null && isValid != false))
                {
                    ChessLevelGenerator.instance.SpawnChessSkin(cell.cellPostion);
                }
            }
        }
    }
    /// <summary>
    /// Same diagonal and blocker test as GenerateValidMoves, but for given coordinates, returning
    /// false at the first occupied square; x is a column (j) and y is a row (i). The destination's
    /// occupant is not checked here, and Update checks it separately.
    /// </summary>
    public bool isValid(int fromX, int fromY, int toX , int toY)
    {
        if(fromY == toY || fromX == toX)
        {
            return false;
        }
        // For example, (1,1) to (3,4) has deltas 2 and 3 and is rejected.
        if(Mathf.Abs(toY - fromY) != Mathf.Abs(toX - fromX))
        {
            return false;
        }

        int iRegular = 0, jRegular = 0;
        if(fromY < toY)
        {
            iRegular = 1;
        }
        else
        {
            iRegular = -1;
        }

        if(fromX < toX)
        {
            jRegular = 1;
        }
        else
        {
            jRegular = -1;
        }
        int _toX = fromX + jRegular, _toY = fromY + iRegular;
        for(int i = _toY; i != toY; i += iRegular)
        {
            foreach (BoardCell celltest in ChessLevelGenerator.instance.cells)
            {

                if (celltest.i == i && celltest.j == _toX)
                {
                     
                    if (!celltest.GetCellType().Contains("BOARD_CELL_NONE"))
                    {
                        return false;
                    }
                }
            }
            _toX += jRegular;
        }


        return true;
    }

    /// <summary>
    /// Any string containing "white" gives WHITE; everything else, including "White", gives BLACK,
    /// because Contains is case-sensitive.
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

    public string GetColor()
    {
        if (pieceColour == PieceColour.BLACK)
        {
            return "black";
        }
        return "white";
    }
}
