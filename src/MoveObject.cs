/*
 * Lets a piece follow the mouse while Fire1 is held, but only on the local player's turn, when
 * color matches the player's colour and the piece's cell is not BOARD_CELL_STAR. A drag starts
 * when the cursor comes within maxStretch of the piece while no other object holds
 * GameManager.instance.draggingObj. It then sets onDragging, which Knight and Pawn read and clear
 * on release, and myCell is the cell those scripts keep in step with the piece.
 */
using UnityEngine;

public class MoveObject : MonoBehaviour
{
    public float maxStretch = 0.5f;
    public float speed = 1.0f;
    public float minDistanceToObj = 0.5f;
    private GameObject focusObj;
    private float maxStretchSqr;

    public bool onDragging;
    private Vector3 worldPoint;

    public Vector3 lastPosition;

    public BoardCell myCell;

    public string cell_type;


    public enum BoardType
    {
        BOARD_CHESS,
        BOARD_CANDY
    }

    public string color;

    public BoardType boardType;

    // Start is called before the first frame update
    void Start()
    {
        lastPosition = transform.position;

        maxStretchSqr = maxStretch * maxStretch;
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputed each frame so an inspector change to maxStretch takes effect.
        maxStretchSqr = maxStretch * maxStretch;

        if (!this.myCell.GetCellType().Equals("BOARD_CELL_STAR"))
        {
            if (Input.GetButton("Fire1") && NetworkManager2.instance.myPlayer.myTurn && this.color.Equals(NetworkManager2.instance.myPlayer.myColor))
            {
                Dragging();
            }
            else
            {
                focusObj = default;
            }

        }

    }



    void Dragging()
    {
        worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        worldPoint.z = 0;

        Vector2 mouseDist = worldPoint - transform.position;
        // Squared distances avoid a square root: maxStretch 0.5 gives 0.25, so a cursor 0.4 away
        // (0.16) starts the drag.
        if (mouseDist.sqrMagnitude < maxStretchSqr && !GameManager.instance.draggingObj)
        {
            GameManager.instance.draggingObj = true;
            onDragging = true;

            focusObj = gameObject;
        }

        if (focusObj)
        {
            if (boardType == BoardType.BOARD_CHESS)
            {
                lastPosition = transform.position;
                transform.position = worldPoint;
            }
        }
    }

    void DebugDrawPolygon(Vector2 center, float radius, int numSides)
    {
        Vector3 p1, p2;
        p1 = p2 = new Vector2(radius, 0) + new Vector2(transform.position.x, transform.position.y);

        for (int i = 1; i < numSides; ++i)
        {
            float angle = (2 * Mathf.PI) / numSides * i;
            Vector3 pos = new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius) + new Vector2(transform.position.x, transform.position.y);
            Debug.DrawLine(pos, p2, Color.red);
            p2 = pos;
        }

        Debug.DrawLine(p1, p2, Color.red);
    }
}
