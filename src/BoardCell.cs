/*
 * Represents one board cell: a type drawn from a fixed set of colours plus NONE and STAR, an
 * optional GameObject, a Vector2 position and two integer indices. The type is stored as an enum,
 * but it enters and leaves through strings that match the enum member names exactly. So the string
 * constructor, SetCellType and GetCellType round-trip: SetCellType("BOARD_CELL_RED") followed by
 * GetCellType() returns "BOARD_CELL_RED". Strings outside that set are ignored rather than
 * rejected, so a misspelled type name raises no error.
 */
using UnityEngine;

public class BoardCell
{
    /// <summary>
    /// BOARD_CELL_NONE is pinned to 0, which is also the default value of an unassigned enum field,
    /// so a cell whose type was never matched reads as NONE.
    /// </summary>
    public enum BoardCellType
    {
        BOARD_CELL_NONE = 0,
        BOARD_CELL_BLUE,
        BOARD_CELL_BROWN,
        BOARD_CELL_GREEN,
        BOARD_CELL_ORANGE,
        BOARD_CELL_PURPLE,
        BOARD_CELL_RED,
        BOARD_CELL_YELLOW,
        BOARD_CELL_STAR
    }

    /// <summary>
    /// Changed only through the constructors and SetCellType, and read back as text through
    /// GetCellType.
    /// </summary>
    public BoardCellType currentCellType;
    public GameObject cellObject;
    public Vector2 cellPostion;
    public int i;
    public int j;
    public string id;

    /// <summary>
    /// Builds an empty cell of type NONE with no GameObject attached.
    /// </summary>
    public BoardCell(Vector2 _cellPosition, int _i, int _j)
    {
        currentCellType = BoardCellType.BOARD_CELL_NONE;

        cellPostion = _cellPosition;
        cellObject = null;

        i = _i;
        j = _j;
    }

    /// <summary>
    /// Builds a cell from a stored type name. If cellType matches none of the cases, or is null,
    /// nothing is assigned, and currentCellType keeps its default of 0, which is BOARD_CELL_NONE.
    /// </summary>
    public BoardCell(string cellType, GameObject cellObj, Vector2 _cellPosition, int _i, int _j)
    {
        i = _i;
        j = _j;

        cellObject = cellObj;
        cellPostion = _cellPosition;
        switch (cellType)
        {
            case "BOARD_CELL_NONE":
                {
                    currentCellType = BoardCellType.BOARD_CELL_NONE;
                    break;
                }

            case "BOARD_CELL_BLUE":
                {
                    currentCellType = BoardCellType.BOARD_CELL_BLUE;
                    break;
                }

            case "BOARD_CELL_BROWN":
                {
                    currentCellType = BoardCellType.BOARD_CELL_BROWN;
                    break;
                }

            case "BOARD_CELL_GREEN":
                {
                    currentCellType = BoardCellType.BOARD_CELL_GREEN;
                    break;
                }

            case "BOARD_CELL_ORANGE":
                {
                    currentCellType = BoardCellType.BOARD_CELL_ORANGE;
                    break;
                }

            case "BOARD_CELL_PURPLE":
                {
                    currentCellType = BoardCellType.BOARD_CELL_PURPLE;
                    break;
                }

            case "BOARD_CELL_RED":
                {
                    currentCellType = BoardCellType.BOARD_CELL_RED;
                    break;
                }

            case "BOARD_CELL_YELLOW":
                {
                    currentCellType = BoardCellType.BOARD_CELL_YELLOW;
                    break;
                }

            case "BOARD_CELL_STAR":
                {
                    currentCellType = BoardCellType.BOARD_CELL_STAR;
                    break;
                }
        }
    }

    /// <summary>
    /// Returns the enum member name as a string. A value outside the declared members, such as one
    /// cast from the integer 42, matches no case and yields string.Empty.
    /// </summary>
    public string GetCellType()
    {
        switch (currentCellType)
        {
            case BoardCellType.BOARD_CELL_NONE:
            {
                return "BOARD_CELL_NONE";
            }

            case BoardCellType.BOARD_CELL_BLUE:
            {
                return "BOARD_CELL_BLUE";
            }

            case BoardCellType.BOARD_CELL_BROWN:
            {
                return "BOARD_CELL_BROWN";
            }

            case BoardCellType.BOARD_CELL_GREEN:
            {
                return "BOARD_CELL_GREEN";
            }

            case BoardCellType.BOARD_CELL_ORANGE:
            {
                return "BOARD_CELL_ORANGE";
            }

            case BoardCellType.BOARD_CELL_PURPLE:
            {
                return "BOARD_CELL_PURPLE";
            }

            case BoardCellType.BOARD_CELL_RED:
            {
                return "BOARD_CELL_RED";
            }

            case BoardCellType.BOARD_CELL_YELLOW:
            {
                return "BOARD_CELL_YELLOW";
            }

            case BoardCellType.BOARD_CELL_STAR:
            {
                return "BOARD_CELL_STAR";
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// An unrecognised or null name matches no case and leaves the current type as it was; it does
    /// not reset the cell to NONE.
    /// </summary>
    public void SetCellType(string _cellType)
    {
        switch (_cellType)
        {
            case "BOARD_CELL_NONE":
            {
                currentCellType = BoardCellType.BOARD_CELL_NONE;
                break;
            }

            case "BOARD_CELL_BLUE":
            {
                currentCellType = BoardCellType.BOARD_CELL_BLUE;
                break;
            }

            case "BOARD_CELL_BROWN":
            {
                currentCellType = BoardCellType.BOARD_CELL_BROWN;
                break;
            }

            case "BOARD_CELL_GREEN":
            {
                currentCellType = BoardCellType.BOARD_CELL_GREEN;
                break;
            }

            case "BOARD_CELL_ORANGE":
            {
                currentCellType = BoardCellType.BOARD_CELL_ORANGE;
                break;
            }

            case "BOARD_CELL_PURPLE":
            {
                currentCellType = BoardCellType.BOARD_CELL_PURPLE;
                break;
            }

            case "BOARD_CELL_RED":
            {
                currentCellType = BoardCellType.BOARD_CELL_RED;
                break;
            }

            case "BOARD_CELL_YELLOW":
            {
                currentCellType = BoardCellType.BOARD_CELL_YELLOW;
                break;
            }

            case "BOARD_CELL_STAR":
            {
                currentCellType = BoardCellType.BOARD_CELL_STAR;
                break;
            }
        }
    }
}
