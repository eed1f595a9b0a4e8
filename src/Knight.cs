/*
 * Drives a knight through a mouse drag: while MoveObject reports onDragging, each frame highlights
 * the L-shaped squares. When Fire1 is released it picks the nearest reachable cell and places the
 * knight there on trial. It then asks every King sharing the knight's tag whether isCheck holds,
 * restores the board, and either commits the move or snaps the piece back. A committed move sends
 * the origin and destination cell ids, with piece type and colour, through NetworkManager2. Every
 * release ends with a scan for an opposing king in check or mate, and state is shared through
 * MoveObject.myCell, GameManager.instance.draggingObj and ChessLevelGenerator's cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class Knight : MonoBehaviour
{
    public int x;
    public int y;
    private GameObject piece;

    /// <summary>
    /// Set by SetPieceColor; GetColor turns it back into the lowercase name placed in the network
    /// payload.
    /// </summary>
    public PieceColour pieceColour;

    /// <summary>
    /// Set only when a move is committed on release, and cleared again in the same frame once the
    /// update is sent.
    /// </summary>
    public bool changeBoard;
    public bool onAttack;

    /// <summary>
    /// Smallest squared distance found so far during the release search; it is reset to
    /// float.MaxValue before each search so a value from an earlier drop cannot block a new one.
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
        // Skins are spawned on every frame of the drag and only cleared on release by
        // DestroyChessSkins.
        if (this.GetComponent<MoveObject>().onDragging)
        {
            GenerateValidMoves();
        }

        if (Input.GetButtonUp("Fire1"))
        {
            if (this.GetComponent<MoveObject>().onDragging)
            {
                Dictionary<string, string> myInfo = new Dictionary<string, string>();

                // Read before any board change, so it holds the origin cell id that is sent later
                // as the move's source.
                string boardCellID = this.GetComponent<MoveObject>().myCell.id;

                // Releasing ends the drag: highlights are removed, the global dragging flag is
                // freed so MoveObject lets another piece start, and this piece stops being
                // dragged.
                ChessLevelGenerator.instance.DestroyChessSkins();
                GameManager.instance.draggingObj = false;
                this.GetComponent<MoveObject> ().onDragging = false;

                BoardCell dragDest = null;
                BoardCell dragOri = null;


                mindistance = float.MaxValue;

                // A cell wins only if it is nearer than the best so far, nearer than the knight's
                // own cell, holds no piece with the same tag, and is a knight move from myCell.
                // Example: a knight on j=1, i=7 dropped near j=2, i=5 gives a column step of 1 and
                // a row step of 2, so that cell becomes dragDest.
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

                            // Columns j are passed as X and rows i as Y; for the knight the test
                            // is symmetric, so the order makes no difference.
                            if (this.isValid(this.GetComponent<MoveObject>().myCell.j, this.GetComponent<MoveObject>().myCell.i, cell.j,
                              cell.i))
                            {
                                mindistance = dist.sqrMagnitude;
                                dragDest = cell;
                            }
                        }

                    }

                }

                if (dragDest != null)
                {
                    // The destination's type and object are saved so the trial placement below can
                    // be undone.
                    string dragType = dragDest.GetCellType();
                    GameObject dragObj = dragDest.cellObject;

                    // Trial move: the destination is marked as holding the knight, the origin is
                    // emptied and myCell points at the destination, so King.isCheck sees the board
                    // as it would be after the move.
                    dragDest.SetCellType("BOARD_CELL_BLUE");
                    dragDest.cellObject = this.gameObject;

                    

                    // dragOri must be taken before myCell is reassigned, since it is the only way
                    // back to the origin cell.
                    dragOri = this.GetComponent<MoveObject>().myCell;
                    this.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                    this.GetComponent<MoveObject>().myCell.cellObject = null;


                    this.GetComponent<MoveObject>().myCell = dragDest;

                    bool checkAfterMove = false;

                    // Cells whose type differs from BOARD_CELL_NONE are expected to carry a
                    // non-null cellObject here. checkAfterMove turns true if any king sharing this
                    // knight's tag reports isCheck.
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

                    // The trial is undone: the origin gets the knight back with BOARD_CELL_BLUE,
                    // and the destination gets its saved type and object.
                    this.GetComponent<MoveObject>().myCell = dragOri;

                    this.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_BLUE");
                    this.GetComponent<MoveObject>().myCell.cellObject = this.gameObject;

                    dragDest.SetCellType(dragType);
                    dragDest.cellObject = dragObj;

                    // With the own king not in check, the destination's restored state picks the
                    // branch: an enemy piece is captured, an empty cell is entered, and anything
                    // else sends the knight back.
                    if (!checkAfterMove)
                    {
                        if (!dragDest.GetCellType().Contains("BOARD_CELL_NONE") && dragDest.cellObject.tag != this.gameObject.tag)
                        {
                            // The captured object leaves cellObjects before it is destroyed; the
                            // explosion spawns at the knight's dropped position, which lies near
                            // the target.
                            ChessLevelGenerator.instance.cellObjects.Remove(dragDest.cellObject);
                            GameManager.instance.SpawnExplosion(this.transform.position);
                            Destroy(dragDest.cellObject);

                            // Commit: the knight snaps to the cell centre, and the same occupancy
                            // changes as the trial are now made for good.
                            this.transform.position = dragDest.cellPostion;

                            dragDest.SetCellType("BOARD_CELL_BLUE");
                            dragDest.cellObject = this.gameObject;


                            this.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                            this.GetComponent<MoveObject>().myCell.cellObject = null;
                            this.GetComponent<MoveObject>().myCell = dragDest;

                            changeBoard = true;

                        }
                        else if (dragDest.GetCellType().Contains("BOARD_CELL_NONE"))
                        {
                            // Empty destination: the same commit as a capture, without removing
                            // anything.
                            this.transform.position = dragDest.cellPostion;

                            dragDest.SetCellType("BOARD_CELL_BLUE");
                            dragDest.cellObject = this.gameObject;


                            this.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
                            this.GetComponent<MoveObject>().myCell.cellObject = null;
                            this.GetComponent<MoveObject>().myCell = dragDest;

                            changeBoard = true;
                        }
                        else if (!dragDest.GetCellType().Contains("BOARD_CELL_NONE"))
                        {
                            // The destination holds a piece with this knight's tag, so the knight
                            // returns to its origin.
                            this.transform.position = this.GetComponent<MoveObject>().myCell.cellPostion;
                        }

                    }
                    else
                    {
                        //go back to origin
                        this.transform.position = this.GetComponent<MoveObject>().myCell.cellPostion;
                    }
                }
                else
                {
                    // No cell passed the search, so the knight returns to its origin and the board
                    // is unchanged.
                    this.transform.position = this.GetComponent<MoveObject>().myCell.cellPostion;
                }

                // myInfo carries objType and color; the source id from the start of the release
                // and the new myCell id are sent with it.
                if (changeBoard)
                {
                    changeBoard = false;
                    Debug.Log("send knight to server");

                    myInfo["objType"] = "Knight";
                    if (this.GetColor().Equals("white"))
                        myInfo["color"] = "white";
                    else myInfo["color"] = "black";

                    NetworkManager2.instance.EmitUpdateBoard(myInfo, boardCellID, this.GetComponent<MoveObject>().myCell.id);
                }



                // Runs on every release, moved or not. The first opposing king in check decides
                // the outcome: mate shows a victory screen, otherwise a check is emitted and
                // shown, and break stops the scan.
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

            }

        }

    }



    /// <summary>
    /// Highlights every cell two rows and one column away, or one row and two columns away, from
    /// myCell, unless it holds a piece with this knight's tag. The condition reads as
    /// enemy-occupied or empty, because &amp;&amp; binds before ||.
    /// </summary>
    public void GenerateValidMoves()
    {

        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {

            if (Mathf.Abs(cell.i - this.GetComponent<MoveObject>().myCell.i) == 2 && Mathf.Abs(cell.j - this.GetComponent<MoveObject>().myCell.j) == 1)
            {

                if (cell.cellObject != null && !cell.cellObject.tag.Equals(this.gameObject.tag) || cell.cellObject == null)
                {
                    ChessLevelGenerator.instance.SpawnChessSkin(cell.cellPostion);

                }

            }

            if (Mathf.Abs(cell.i - this.GetComponent<MoveObject>().myCell.i) == 1 && Mathf.Abs(cell.j - this.GetComponent<MoveObject>().myCell.j) == 2)
            {

                if (cell.cellObject != null && !cell.cellObject.tag.Equals(this.gameObject.tag) || cell.cellObject == null)
                {
                    ChessLevelGenerator.instance.SpawnChessSkin(cell.cellPostion);
                }
            }
        } 
    }

    /// <summary>
    /// Pure geometry: it returns true only for an L-shaped offset and never looks at occupancy or
    /// check. Example: (1, 7) to (2, 5) gives |dy| = 2 and |dx| = 1, so true; (1, 7) to (3, 6)
    /// passes the second test instead.
    /// </summary>
    public bool isValid(int fromX,int fromY,int toX,int toY)
    {
        if (Mathf.Abs(toY - fromY) == 2 && Mathf.Abs(toX - fromX) == 1)
        {
            return true;
        }
        else if(Mathf.Abs(toY - fromY) == 1 && Mathf.Abs(toX - fromX) == 2)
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
    /// Lowercase name compared in Update when building the payload.
    /// </summary>
    public string GetColor()
    {
        if (pieceColour == PieceColour.BLACK) return "black";
        return "white";
    }

}
