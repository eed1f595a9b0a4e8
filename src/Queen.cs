/*
 * Moves a queen piece on the board by drag and drop. While the attached MoveObject reports
 * dragging, each frame it highlights every reachable cell by running diagonal and straight-line
 * scans over the shared ChessLevelGenerator cell list. When Fire1 is released, it picks the
 * nearest legal cell to the drop point and applies the move to the board cells on trial to see
 * whether its own king would be in check. It then either commits the move, capturing an enemy
 * piece if present, or snaps the piece back. A committed move is sent through NetworkManager2,
 * then opposing kings are tested for check and checkmate.
 */
using System.Collections.Generic;
using UnityEngine;

public class Queen : MonoBehaviour
{
	public int x;
	public int y;
	private GameObject piece;

	public enum PieceColour { WHITE, BLACK };
	/// <summary>
	/// Set from a string by SetPieceColor and turned back into "white" or "black" by GetColor for
	/// the network payload.
	/// </summary>
	public PieceColour pieceColour;

	public bool hasMoved;
	public bool passant;
	/// <summary>
	/// Raised only when a move or capture is committed in Update, and lowered again just before the
	/// board update is emitted, so each committed drop sends one update.
	/// </summary>
	public bool changeBoard;

	public bool onAttack;

	/// <summary>
	/// Squared distance of the best candidate cell found so far, reset to infinity on every release
	/// so a value from an earlier drop cannot block the new search.
	/// </summary>
	public float mindistance = Mathf.Infinity;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Skins spawned here while dragging are removed on release by DestroyChessSkins before the
		// drop is resolved.
		if (gameObject.GetComponent<MoveObject>().onDragging) {
			GenerateValidMoves ();
		}

		if (Input.GetButtonUp("Fire1") && gameObject.GetComponent<MoveObject>().onDragging){
			// Captured before myCell can change, so the emitted update carries the origin cell id
			// even after a successful move.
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
				// A cell is considered only if it is strictly closer to the drop point than the
				// queen's own cell, and mindistance is updated only for valid cells. The nearest
				// valid cell therefore wins, not the nearest cell. Example: if the nearest cell is
				// blocked and a valid cell is farther but still closer than home, the valid one is
				// chosen. The own cell never qualifies, because vt equals vt2 there.
				if(vt.sqrMagnitude < mindistance && vt.sqrMagnitude < vt2.sqrMagnitude ){
					if(cell.cellObject != null && cell.cellObject.tag.Equals(gameObject.tag))
						continue;
					// Column j is passed as X and row i as Y, matching the cell2.j == x and
					// cell2.i == y tests inside isValidBishop and isValidRook.
					if(isValid(gameObject.GetComponent<MoveObject>().myCell.j,
						gameObject.GetComponent<MoveObject>().myCell.i,cell.j,cell.i)){
						mindistance = vt.sqrMagnitude;
						_findBoardCell = cell;
					}

				}
			}

			if (_findBoardCell != null) {
				string currentType = _findBoardCell.GetCellType();
				GameObject currentObj = _findBoardCell.cellObject;
				// Trial move: the queen is placed on the target and its origin is vacated, so
				// King.isCheck sees the board as it would be after the move. currentType and
				// currentObj keep the target's prior state for the restore below.
				_findBoardCell.SetCellType("BOARD_CELL_BLUE");
				_findBoardCell.cellObject = gameObject;

				BoardCell oldBoardCell = gameObject.GetComponent<MoveObject>().myCell;
				gameObject.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_NONE");
				gameObject.GetComponent<MoveObject>().myCell.cellObject = null;
				gameObject.GetComponent<MoveObject>().myCell = _findBoardCell;

				bool isKingCheck = false;
				foreach (BoardCell cell in ChessLevelGenerator.instance.cells) {
					// Only kings sharing this piece's tag are tested. The scan reads cellObject on
					// every cell whose type is not BOARD_CELL_NONE, so such cells are expected to
					// hold an object.
					if (!cell.GetCellType ().Equals ("BOARD_CELL_NONE") && cell.cellObject.GetComponent<King>() != null && cell.cellObject.tag.Equals(gameObject.tag) &&
						cell.cellObject.GetComponent<King>().isCheck ()) {
						isKingCheck = true;
						Debug.Log ("my king in check");
					}
				}

				// The trial is undone before committing so the branches below see the target's
				// original occupant, which the capture branch needs to remove and destroy.
				gameObject.GetComponent<MoveObject>().myCell = oldBoardCell;
				gameObject.GetComponent<MoveObject>().myCell.SetCellType("BOARD_CELL_BLUE");
				gameObject.GetComponent<MoveObject>().myCell.cellObject = gameObject;
				_findBoardCell.SetCellType (currentType);
				_findBoardCell.cellObject = currentObj;

				if (!isKingCheck) {
					// Capture: the explosion is spawned at the queen's drop position, before
					// transform.position snaps to the target cell's centre.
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
					}else if(_findBoardCell.GetCellType().Contains("BOARD_CELL_NONE")){
						transform.position = _findBoardCell.cellPostion;
						_findBoardCell.SetCellType ("BOARD_CELL_BLUE");
						_findBoardCell.cellObject = gameObject;

						gameObject.GetComponent<MoveObject> ().myCell.SetCellType ("BOARD_CELL_NONE");
						gameObject.GetComponent<MoveObject> ().myCell.cellObject = null;
						gameObject.GetComponent<MoveObject> ().myCell = _findBoardCell;

						changeBoard = true;
					}else if(!_findBoardCell.GetCellType().Contains("BOARD_CELL_NONE")){
						transform.position = gameObject.GetComponent<MoveObject> ().myCell.cellPostion;
					}
				} else {
					// The trial move left the own king in check, so the move is refused.
					transform.position = gameObject.GetComponent<MoveObject> ().myCell.cellPostion;
				}
			} else {
				transform.position = gameObject.GetComponent<MoveObject> ().myCell.cellPostion;
			}

			// The colour string sent is derived from pieceColour, and the destination id is read
			// after myCell has been updated to the new cell.
			if (changeBoard) {
				changeBoard = false;
				Debug.Log ("try to send info to server");
				Dictionary<string,string> data2 = new Dictionary<string, string> ();
				data2 ["objType"] = "Queen";
				if (GetColor ().Equals ("white")) {
					data2 ["color"] = "white";
				} else {
					data2 ["color"] = "black";
				}
				NetworkManager2.instance.EmitUpdateBoard (data2,fromId,gameObject.GetComponent<MoveObject> ().myCell.id);
			}

			// onAttack is true only while opposing kings are tested in the loop below and is
			// cleared right after it.
			onAttack = true;
			// check king in check
			foreach (BoardCell cell in ChessLevelGenerator.instance.cells) {
				if (!cell.GetCellType ().Equals ("BOARD_CELL_NONE") && cell.cellObject.GetComponent<King>() != null && !cell.cellObject.tag.Equals(gameObject.tag) && 
					cell.cellObject.GetComponent<King>().isCheck ()) {
					// The loop stops at the first opposing king found in check, so a drop reports
					// at most one checkmate or one check.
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

	/// <summary>
	/// The bishop pass skips cells in the same row or column and the rook pass keeps only those, so
	/// the two passes never spawn a skin on the same cell.
	/// </summary>
	public void GenerateValidMoves(){
		GenerateValidBishopMoves();
		GenerateValidRookMoves ();
	}

	public void GenerateValidRookMoves(){
		foreach (BoardCell cell in ChessLevelGenerator.instance.cells) {
			// Only cells in the queen's row i or column j pass this filter. The queen's own cell
			// passes too, but it is later refused because its cellObject carries the same tag.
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

				// Walks the rows strictly between the queen and the target. The break leaves only
				// the inner cell search, and the outer walk carries on with vert_valid already
				// false.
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

			// A skin is spawned on an empty cell or on one holding a differently tagged piece,
			// provided neither path scan found a blocker.
			if ((cell.cellObject != null && !cell.cellObject.tag.Equals (gameObject.tag) && vert_valid != false && hori_valid != false) || (
				    cell.cellObject == null && vert_valid != false && hori_valid != false)) {
				ChessLevelGenerator.instance.SpawnChessSkin (cell.cellPostion);
			}
		}
	}

	public void GenerateValidBishopMoves(){
		foreach( BoardCell cell in ChessLevelGenerator.instance.cells){

			bool valid = true;
			if (gameObject.GetComponent<MoveObject> ().myCell.i == cell.i || gameObject.GetComponent<MoveObject> ().myCell.j == cell.j)
				continue;

			// Keeps only true diagonals. Example: from i=2, j=3, the cell i=5, j=6 passes (3
			// equals 3), while i=5, j=5 is skipped (3 against 2).
			if (Mathf.Abs(cell.i - gameObject.GetComponent<MoveObject> ().myCell.i) != Mathf.Abs(cell.j - gameObject.GetComponent<MoveObject> ().myCell.j))
				continue;

			int BoardMultiplierX;
			int BoardMultiplierY;

			if (gameObject.GetComponent<MoveObject> ().myCell.i < cell.i)
				BoardMultiplierY = 1;
			else
				BoardMultiplierY = -1;

			if (gameObject.GetComponent<MoveObject> ().myCell.j < cell.j)
				BoardMultiplierX = 1;
			else
				BoardMultiplierX = -1;

			// Because |di| equals |dj|, x reaches cell.j on the same step that y reaches cell.i.
			for (int x = gameObject.GetComponent<MoveObject> ().myCell.j + BoardMultiplierX, y = gameObject.GetComponent<MoveObject> ().myCell.i + BoardMultiplierY; y != cell.i; x += BoardMultiplierX, y += BoardMultiplierY) {
				foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells) {
					if (cell2.i == y && cell2.j == x && !cell2.GetCellType().Contains("BOARD_CELL_NONE")) {
						
						valid = false;
						break;
					}
				}
			}

			if ((cell.cellObject != null && !cell.cellObject.tag.Equals (gameObject.tag) && valid != false) || (cell.cellObject == null && valid != false)) {
				ChessLevelGenerator.instance.SpawnChessSkin (cell.cellPostion);
			}
		}
	}

	/// <summary>
	/// Used by Update to accept a drop target. It only checks the path, not what stands on the
	/// target; the caller rules out same-tag targets itself.
	/// </summary>
	public bool isValid(int fromX,int fromY,int toX,int toY){
		return isValidBishop(fromX, fromY, toX, toY) || isValidRook(fromX,fromY,toX,toY);
	}

	public bool isValidBishop(int fromX, int fromY, int toX, int toY){

		// The same square fails here, whereas isValidRook returns true for it because both of its
		// loops are skipped. Update never offers the own cell, so this does not arise there.
		if (fromY == toY || fromX == toX)
			return false;

		if (Mathf.Abs(toY - fromY) != Mathf.Abs(toX - fromX))
			return false;

		int BoardMultiplierX;
		int BoardMultiplierY;
		if (fromY < toY)
			BoardMultiplierY = 1;
		else
			BoardMultiplierY = -1;

		if (fromX < toX)
			BoardMultiplierX = 1;
		else
			BoardMultiplierX = -1;

		// Example: from x=1, y=1 to x=4, y=4 it checks (2,2) and (3,3), then stops when y reaches
		// 4. The target itself is never tested.
		for (int x = fromX + BoardMultiplierX, y = fromY + BoardMultiplierY; y != toY; x += BoardMultiplierX, y += BoardMultiplierY) {
			foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells) {
				if (cell2.i == y && cell2.j == x && !cell2.GetCellType().Contains("BOARD_CELL_NONE")) {
					return false;
				}
			}
		}
		return true;

	}

	public bool isValidRook(int fromX, int fromY, int toX, int toY){
		// Only straight lines pass. Vertical and horizontal parts are scanned separately, but at
		// most one of them runs, because one coordinate must match.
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
	/// Any string containing "white" gives WHITE; every other string, including "black", gives
	/// BLACK.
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
