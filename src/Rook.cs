/*
 * Moves a rook piece on the board by drag and drop. While MoveObject reports dragging, it
 * highlights every cell along the rook's row and column up to the first blocker each frame. On
 * Fire1 release it picks the nearest straight-line cell that is closer than the rook's own cell.
 * It tries the move on the board cells to test its own king for check, then either commits,
 * capturing an enemy if present, or snaps back. Committed moves set hasMoved, are emitted through
 * NetworkManager2 with type, colour and from/to ids, and are followed by a check and checkmate
 * test on opposing kings.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rook : MonoBehaviour
{
	public int x;
	public int y;
	private GameObject piece;

	public enum PieceColour { WHITE, BLACK };
	public PieceColour pieceColour;

	/// <summary>
	/// Set to true on every committed move or capture and never cleared by this class; failed drops
	/// leave it unchanged.
	/// </summary>
	public bool hasMoved;
	/// <summary>
	/// Raised when a drop is committed and lowered before the single board update for that drop is
	/// emitted.
	/// </summary>
	public bool changeBoard;

	public bool onAttack;

	public float mindistance = Mathf.Infinity;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (gameObject.GetComponent<MoveObject>().onDragging) {
			GenerateValidMoves ();
		}

		if (Input.GetButtonUp("Fire1") && gameObject.GetComponent<MoveObject>().onDragging){
			// Read before any cell change, so the emitted update names the origin cell even after
			// myCell points at the destination.
			string fromId = gameObject.GetComponent<MoveObject> ().myCell.id;
			ChessLevelGenerator.instance.DestroyChessSkins ();
			GameManager.instance.draggingObj = false;
			gameObject.GetComponent<MoveObject>().onDragging = false;
			BoardCell _findBoardCell = null;
			mindistance = Mathf.Infinity;
			foreach( BoardCell cell in ChessLevelGenerator.instance.cells){
				Vector2 vt = transform.position - new Vector3(cell.cellPostion.x,cell.cellPostion.y,0);
				Vector2 vt2 = transform.position - new Vector3(gameObject.GetComponent<MoveObject>().myCell.cellPostion.x,
					gameObject.GetComponent<MoveObject>().myCell.cellPostion.y,0);
				// The candidate must be strictly nearer the drop point than the rook's own cell,
				// and only cells passing isValid lower mindistance. The best result is the nearest
				// valid cell, and the own cell is never picked.
				if(vt.sqrMagnitude < mindistance && vt.sqrMagnitude < vt2.sqrMagnitude ){
					if(cell.cellObject != null && cell.cellObject.tag.Equals(gameObject.tag))
						continue;
					// Column j goes in as X and row i as Y, matching the cell2.j and cell2.i tests
					// in isValid.
					if(isValid(gameObject.GetComponent<MoveObject>().myCell.j,
						gameObject.GetComponent<MoveObject>().myCell.i,cell.j,cell.i)){
						mindistance = vt.sqrMagnitude;
						_findBoardCell = cell;
					}

				}
			}

			if (_findBoardCell != null) {
				Debug.Log ("currentBoardCell: "+_findBoardCell.i);
				string currentType = _findBoardCell.GetCellType();
				GameObject currentObj = _findBoardCell.cellObject;
				// Temporarily moves the rook into the target and clears its origin, so the own-tag
				// king check below runs against the position after the move.
				_findBoardCell.SetCellType("BOARD_CELL_BLUE");
				_findBoardCell.cellObject = gameObject;

				BoardCell oldBoardCell = gameObject.GetComponent<MoveObject>().myCell;
				gameObject.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
				gameObject.GetComponent<MoveObject>().myCell.cellObject = null;
				gameObject.GetComponent<MoveObject>().myCell = _findBoardCell;

				bool isKingCheck = false;
				foreach (BoardCell cell in ChessLevelGenerator.instance.cells) {
					// Tests only same-tag kings, and reads cellObject on every cell whose type is
					// not BOARD_CELL_NONE.
					if (!cell.GetCellType ().Equals ("BOARD_CELL_NONE") && cell.cellObject.GetComponent<King>() != null && cell.cellObject.tag.Equals(gameObject.tag) &&
						cell.cellObject.GetComponent<King>().isCheck ()) {
						isKingCheck = true;
						Debug.Log ("my king in check");
					}
				}

				// Restores both cells before the commit branches, so a captured piece is still
				// found in the target's cellObject.
				gameObject.GetComponent<MoveObject>().myCell = oldBoardCell;
				gameObject.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_BLUE");
				gameObject.GetComponent<MoveObject>().myCell.cellObject = gameObject;
				_findBoardCell.SetCellType (currentType);
				_findBoardCell.cellObject = currentObj;

				if (!isKingCheck) {
					// The explosion appears at the drop position, because the snap to the cell
					// centre happens two lines later.
					if (!_findBoardCell.GetCellType().Contains("BOARD_CELL_NONE") && _findBoardCell.cellObject.tag != gameObject.tag) {
						ChessLevelGenerator.instance.cellObjects.Remove (_findBoardCell.cellObject);
						GameManager.instance.SpawnExplosion (this.transform.position);
						Destroy (_findBoardCell.cellObject);
						transform.position = _findBoardCell.cellPostion;
						_findBoardCell.SetCellType ("BOARD_CELL_BLUE");
						_findBoardCell.cellObject = gameObject;

						gameObject.GetComponent<MoveObject> ().myCell.SetCellType ("BOARD_CELL_NONE");
						gameObject.GetComponent<MoveObject> ().myCell.cellObject = null;
						gameObject.GetComponent<MoveObject> ().myCell = _findBoardCell;

						changeBoard = true;
						hasMoved = true;
					}else if(_findBoardCell.GetCellType().Contains("BOARD_CELL_NONE")){
						transform.position = _findBoardCell.cellPostion;
						_findBoardCell.SetCellType ("BOARD_CELL_BLUE");
						_findBoardCell.cellObject = gameObject;

						gameObject.GetComponent<MoveObject> ().myCell.SetCellType ("BOARD_CELL_NONE");
						gameObject.GetComponent<MoveObject> ().myCell.cellObject = null;
						gameObject.GetComponent<MoveObject> ().myCell = _findBoardCell;

						hasMoved = true;
						changeBoard = true;
					}else if(!_findBoardCell.GetCellType().Contains("BOARD_CELL_NONE")){
						transform.position = gameObject.GetComponent<MoveObject> ().myCell.cellPostion;
					}
				} else {
					transform.position = gameObject.GetComponent<MoveObject> ().myCell.cellPostion;
				}
			} else {
				transform.position = gameObject.GetComponent<MoveObject> ().myCell.cellPostion;
			}



			// Payload: objType "Rook" plus a colour string, emitted with the origin id and the new
			// cell id.
			if (changeBoard) {
				changeBoard = false;
				Debug.Log ("try to send info to server");
				Dictionary<string,string> data2 = new Dictionary<string, string> ();
				data2 ["objType"] = "Rook";
				if (GetColor ().Equals ("white")) {
					data2 ["color"] = "white";
				} else {
					data2 ["color"] = "black";
				}
				NetworkManager2.instance.EmitUpdateBoard (data2,fromId,gameObject.GetComponent<MoveObject> ().myCell.id);
			}

			// onAttack stays true only for the opposing-king scan below.
			onAttack = true;
			// check king in check
			foreach (BoardCell cell in ChessLevelGenerator.instance.cells) {
				if (!cell.GetCellType().Equals("BOARD_CELL_NONE") &&  cell.cellObject.GetComponent<King>() != null && !cell.cellObject.tag.Equals(gameObject.tag) && 
					cell.cellObject.GetComponent<King>().isCheck()) {
					// Checkmate ends the game as a victory; otherwise the check is emitted and
					// shown. Either way the scan stops at the first king in check.
					if (cell.cellObject.GetComponent<King> ().isCheckMate ()) {
						Debug.Log ("Check Mate!");
						HUDCanvasManager.instance.ShowGameOver ("victory","Check Mate");
						break;
					} else {
						NetworkManager2.instance.EmitCheck ();
						HUDCanvasManager.instance.ShowAlertDialog("Check !");
						Debug.Log ("Check !");
						break;
					}

				}
			}

			onAttack = false;

		}
	}

	public void GenerateValidMoves(){
		foreach( BoardCell cell in ChessLevelGenerator.instance.cells){
			// Keeps cells sharing the rook's row or column. The rook's own cell passes, but it is
			// refused at the spawn test because it holds this same-tagged object.
			if (gameObject.GetComponent<MoveObject> ().myCell.i != cell.i && gameObject.GetComponent<MoveObject> ().myCell.j != cell.j)
				continue;
			
			bool vert_valid = true;
			bool hori_valid = true;

			if (gameObject.GetComponent<MoveObject> ().myCell.i != cell.i) {
				int BoardMultiplier = 0;
				if (gameObject.GetComponent<MoveObject> ().myCell.i < cell.i)
					BoardMultiplier = 1;
				else
					BoardMultiplier = -1;

				// Walks the rows strictly between origin and target. A blocker clears vert_valid,
				// and the break exits only the inner search.
				for (int j = gameObject.GetComponent<MoveObject> ().myCell.i + BoardMultiplier; j != cell.i; j +=BoardMultiplier) {
					foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells) {
						if (cell2.i == j && cell2.j == gameObject.GetComponent<MoveObject> ().myCell.j && !cell2.GetCellType().Contains("BOARD_CELL_NONE")) {
							vert_valid = false;
							break;
						}
					}
				}
			}

			if (gameObject.GetComponent<MoveObject> ().myCell.j != cell.j) {
				int BoardMultiplier = 0;
				if (gameObject.GetComponent<MoveObject> ().myCell.j < cell.j)
					BoardMultiplier = 1;
				else
					BoardMultiplier = -1;

				for (int j = gameObject.GetComponent<MoveObject> ().myCell.j + BoardMultiplier; j != cell.j; j +=BoardMultiplier) {
					foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells) {
						if (cell2.i == gameObject.GetComponent<MoveObject> ().myCell.i && cell2.j == j && !cell2.GetCellType().Contains("BOARD_CELL_NONE")) {
							hori_valid = false;
							break;
						}
					}
				}
			}
			// A skin appears on an empty cell or on a differently tagged occupant, provided the
			// path is clear.
			if((cell.cellObject != null && !cell.cellObject.tag.Equals(gameObject.tag) && vert_valid != false && hori_valid != false) || (
				cell.cellObject == null && vert_valid != false && hori_valid != false)){
				ChessLevelGenerator.instance.SpawnChessSkin (cell.cellPostion);
			}
		}
	}

	public bool isValid(int fromX,int fromY,int toX,int toY){
		// Example: from x=2, y=0 to x=2, y=3 passes this test and scans y=1 and y=2 in column 2;
		// to x=3, y=3 it returns false here.
		if (fromY != toY && fromX != toX)
			return false;

		if (fromY != toY) {
			int BoardMultiplier = 0;
			if (fromY < toY)
				BoardMultiplier = 1;
			else
				BoardMultiplier = -1;

			for (int j = fromY + BoardMultiplier; j != toY; j +=BoardMultiplier) {
				foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells) {
					if (cell2.i == j && cell2.j == fromX && !cell2.GetCellType().Contains("BOARD_CELL_NONE")) {
						return false;
					}
				}
			}
		}
		// With one coordinate equal, at most one of the two walks runs; from and to on the same
		// square run neither and return true.
		if (fromX != toX) {
			int BoardMultiplier = 0;
			if (fromX < toX)
				BoardMultiplier = 1;
			else
				BoardMultiplier = -1;

			for (int j = fromX + BoardMultiplier; j != toX; j +=BoardMultiplier) {
				foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells) {
					if (cell2.i == fromY && cell2.j == j && !cell2.GetCellType().Contains("BOARD_CELL_NONE")) {
						return false;
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// BLACK is the fallback for any string that does not contain "white".
	/// </summary>
	public void SetPieceColor(string _color){
		if (_color.Contains ("white")) {
			pieceColour = PieceColour.WHITE;
		} else {
			pieceColour = PieceColour.BLACK;
		}
	}

	public string GetColor(){
		if (pieceColour == PieceColour.BLACK) {
			return "black";
		} else {
			return "white";
		}
	}

}
