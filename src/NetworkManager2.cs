/*
 * Keeps one persistent Socket.IO client for a two-player chess lobby and match. It turns server
 * events into lobby entries, invite dialogs, turn and clock flags, and board changes, and it turns
 * local actions into outgoing events. The join handler creates myPlayer and the matchUsers map, so
 * it must run before any invite, move or game-over code uses them. Lobby entries are UI objects
 * named by player id, each with a child play button named by id plus a suffix, and handlers reach
 * them only through GameObject.Find on those names. During a match a move goes out as
 * DESTROY_CELL_OBJECT and UPDATE_CELL, plus CASTLE for a castling king, while incoming
 * UPDATE_DESTROY_CELL_OBJECT, UPDATE_CELL and UPDATE_CASTLE events apply the same changes to the
 * board held by ChessLevelGenerator.
 */
using System.Collections.Generic;
using UnityEngine;
using SocketIO;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetworkManager2 : MonoBehaviour
{
    public SocketIOComponent socket;
    /// <summary>
    /// Set by the first instance to run Start; later copies destroy themselves, so this always
    /// points at the surviving object.
    /// </summary>
    public static NetworkManager2 instance;
    public bool onLogged;
    public Client myPlayer;
    public bool gameIsRunning;
    /// <summary>
    /// Id picked from the lobby menu by SetCurrentInvetedUser; EmitInvite copies it into
    /// matchUsers["enemy"] and sends it as player2_id.
    /// </summary>
    private string currentInvitedUser;
    /// <summary>
    /// Holds a Client for every known lobby player, keyed by id, and that includes the local player
    /// added in OnJoinGame.
    /// </summary>
    public Dictionary<string, Client> networkPlayers = new Dictionary<string, Client>();
    /// <summary>
    /// Null until OnJoinGame creates it. Only the "enemy" key is used: it holds the current
    /// opponent's id, and an empty string means there is no opponent.
    /// </summary>
    public Dictionary<string, string> matchUsers;
    public bool canSendInvite;
    /// <summary>
    /// Set from the dropdown by SetBattleTime or from a received invite, and copied into
    /// GameManager.minute and minute2. The value 20 is a special case: OnStartGame and OnUpdateCell
    /// never switch the cronometer on for it.
    /// </summary>
    public int battleTime;

    /// <summary>
    /// Plain record for one lobby player. myColor starts as "white", so a player who never calls
    /// SetMycolor sends invites as white and takes the first turn in EmitInvite.
    /// </summary>
    public class Client
    {
        public string id;
        public string name;
        public bool myTurn;
        public Vector3 position;
        public Quaternion rotation;
        public string status;
        public int victorys;
        public float timeOut;
        public string myColor = "white";
    }

    private void Start()
    {
        // Singleton guard: only the first NetworkManager2 survives scene loads and registers
        // socket handlers. Any later copy is destroyed at once, which keeps each event from being
        // handled twice.
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
            socket = gameObject.GetComponent<SocketIOComponent>();
            // Without a SocketIOComponent on the same object no handlers are registered, but
            // canSendInvite is still set below.
            if (socket != null)
            {
                socket.On("JOIN_SUCCESS", OnJoinGame);//someone has joined
                socket.On("RECEIVE_INVITE", OnReceiveInvite);//received invite
                socket.On("PLAYER_ALREAD_PLAY", OnAlreadPlay);
                socket.On("RECUSE_INVITE", OnRecuseInvite);
                socket.On("PLAYER_GET_OUT", OnGetOut);

                socket.On("HABILITE_INVITE", OnHabiliteInvite);
                socket.On("DESABILITE_INVITE", OnDesabiliteInvite);

                socket.On("SPAWN_PLAYER", OnSpawnPlayer);

                socket.On("START_GAME", OnStartGame);

                socket.On("UPDATE_DESTROY_CELL_OBJECT", OnUpdateDestroyCellObj);
                socket.On("UPDATE_CELL", OnUpdateCell);
                socket.On("UPDATE_CASTLE", OnUpdateCastle);
                socket.On("UPDATE_CHECK_MATE", OnUpdateCheckMate);
                socket.On("UPDATE_CHECK", OnUpdateCheck);


                socket.On("UPDATE_TIME_OUT", OnUpdateTimeOut);
                socket.On("UPDATE_GIVE_UP", OnUpdateGiveUp);

                
                socket.On("USER_DISCONNECTED", OnUserDisconnected);
                
            }

            canSendInvite = true;

        }
        else
        {
            Destroy(gameObject);
        }
    }

    //gera um id randomico de uma string hex
    public string generateID()
    {
        // The "N" format gives 32 hex digits with no hyphens; removing from index 32 - 15 = 17
        // keeps the first 17 characters.
        string guid = System.Guid.NewGuid().ToString("N");
        guid = guid.Remove(guid.Length - 15);
        return guid;
    }

    private void Update()
    {
    }

    public void EmitJoinRoom()
    {
        // An empty login name never reaches the server; the player only gets an alert. The local
        // player is created later, in OnJoinGame, which is registered for JOIN_SUCCESS.
        if (HUDCanvasManager.instance.inputLogin.text != string.Empty)
        {
            Dictionary<string, string> pack = new Dictionary<string, string>();
            pack["name"] = HUDCanvasManager.instance.inputLogin.text;

            socket.Emit("JOIN_ROOM", new JSONObject(pack));
            
        }
        else
        {
            HUDCanvasManager.instance.ShowAlertDialog("Please enter your name");
        }

    }

    public void OnJoinGame(SocketIOEvent pack)
    {
        // onLogged gates OnSpawnPlayer and OnUserDisconnected, so spawn or disconnect events that
        // arrive before this point are ignored.
        onLogged = true;
        Dictionary<string, string> data = pack.data.ToDictionary();

        // Builds the local player's own lobby entry. The GameObject's name is the id, because
        // every later lookup uses GameObject.Find on the id.
        GameObject obj = Instantiate(HUDCanvasManager.instance.userPrefab);

        obj.name = data["id"];

        obj.GetComponentInChildren<Text>().text = data["name"];

        obj.transform.parent = HUDCanvasManager.instance.contentUsers.transform;

        //assign my attributes
        myPlayer = new Client();
        myPlayer.id = data["id"];
        myPlayer.name = data["name"];
        myPlayer.status = data["status"]; //0 => free, 1 => busy <=> its playing

        // Dictionary.Add throws ArgumentException if this id is already a key, so a second
        // JOIN_SUCCESS for the same id would stop here.
        networkPlayers.Add(myPlayer.id, myPlayer);


        // Created only here. Every handler that reads matchUsers["enemy"] depends on this line
        // having run.
        matchUsers = new Dictionary<string, string> { { "enemy", string.Empty } };


        // Turns off the local entry's Button, and the first Button that GetComponentInChildren
        // finds, so the local player's own entry cannot be clicked. Find matches the object that
        // was just named by id.
        GameObject.Find(myPlayer.id).GetComponent<Button>().interactable = false;
        GameObject.Find(myPlayer.id).GetComponentInChildren<Button>().interactable = false;

        HUDCanvasManager.instance.OpenScreen(6);


       
    }

    private void OnSpawnPlayer(SocketIOEvent pack)
    { 
        Dictionary<string, string> data = pack.data.ToDictionary();

        // Linear scan over every known Client; if the id is already known, the event is dropped,
        // so repeated spawn messages for one player add nothing.
        bool onFind = false;

        foreach (KeyValuePair<string, Client> player in networkPlayers)
        {
            if (player.Value.id == data["id"])
            {
                onFind = true;
            }
        }

        if (!onFind)
        {
            Debug.Log ("creating a new player");

            //prevents the object to be spawned when its the player // i don't know why receives twice the spawn message when someone new has joined
            if (!GameObject.Find (data["id"]) && onLogged) {
                GameObject obj = Instantiate(HUDCanvasManager.instance.userPrefab);

                obj.name = data["id"];

                obj.GetComponentInChildren<Text>().text = data["name"];

                obj.transform.parent = HUDCanvasManager.instance.contentUsers.transform;

                GameObject play = Instantiate(HUDCanvasManager.instance.playbtnPrefab);
                // The play button is named "<id>cybemex". OnDesabiliteInvite and OnHabiliteInvite
                // find it by that exact name, so the suffix must stay in step.
                play.name = obj.name + "cybemex";
                // Parenting the play button under the entry means that destroying the entry in
                // OnUserDisconnected removes the button as well.
                play.transform.parent = obj.transform;

                //assign my attributes
                Client new_player = new Client();
                new_player.id = data["id"];
                new_player.name = data["name"];
                new_player.status = data["status"]; //0 => free, 1 => busy <=> its playing

                networkPlayers.Add(new_player.id, new_player);
            }
        }
    }

    private void OnAlreadPlay(SocketIOEvent pack)
    {
        // The invited user is busy. The pending opponent is cleared and invites are allowed again,
        // undoing what EmitInvite set up.
        HUDCanvasManager.instance.ShowAlertDialog("USER IS ALREADY PLAYING!");

        //clear the value
        matchUsers["enemy"] = string.Empty;
        canSendInvite = true;
    }

    private void OnReceiveInvite(SocketIOEvent pack)
    {
        Dictionary<string, string> invitation = pack.data.ToDictionary();

        // The invite event is acted on only by the client whose id matches player2_id; any other
        // client ignores it.
        if (myPlayer.id == invitation["player2_id"])
        {
            // int.Parse throws FormatException if battleTime is not an integer string. In that
            // case nothing after it runs, so the dialog is never shown.
            GameManager.instance.minute = int.Parse(invitation["battleTime"]);
            GameManager.instance.minute2 = int.Parse(invitation["battleTime"]);

            //display invitation to the player
            HUDCanvasManager.instance.hudReceivedInvite.enabled = true;
            HUDCanvasManager.instance.txtInvite.text = invitation["name"] + " calling  to you!";
            canSendInvite = false;

            // The receiver takes the opposite color to the inviter, and white moves first.
            // Example: player1_color "white" gives black with myTurn false. Any other value,
            // including "black", gives white with myTurn true.
            if (invitation["player1_color"].Equals("white"))
            {
                myPlayer.myColor = "black";
                myPlayer.myTurn = false;
            }
            else
            {
                myPlayer.myColor = "white";
                myPlayer.myTurn = true;
            }

            battleTime = int.Parse(invitation["battleTime"]);

            // Remembers the inviter as the opponent so EmitAceptInvite and EmitRecuseInvite can
            // send it back as player1_id.
            matchUsers["enemy"] = invitation["player1_id"];
        }
        
    }

    private void OnGetOut(SocketIOEvent pack)
    {
        // Same reset as OnAlreadPlay: the pending opponent is dropped and invites are enabled
        // again.
        HUDCanvasManager.instance.ShowAlertDialog("USER LEFT THE SERVER!");

        //clear the value
        matchUsers["enemy"] = string.Empty;

        canSendInvite = true;
    }

    public void EmitInvite()
    {
        Dictionary<string, string> invitation = new Dictionary<string, string>();

        HUDCanvasManager.instance.hudInvite.enabled = false;

        // The inviter's first turn follows from its own color, the mirror of the rule in
        // OnReceiveInvite.
        if (myPlayer.myColor.Equals("white"))
        {
            myPlayer.myTurn = true;
        }
        else
        {
            myPlayer.myTurn = false;
        }
        // currentInvitedUser must already be set by SetCurrentInvetedUser; otherwise it is null
        // here and goes out as player2_id unchanged.
        matchUsers["enemy"] = currentInvitedUser;

        invitation["player1_id"] = myPlayer.id;
        invitation["player2_id"] = currentInvitedUser;
        invitation["color"] = myPlayer.myColor;
        invitation["battleTime"] = battleTime.ToString();

        // Both clocks start at the same battleTime; the receiver sets the same values in
        // OnReceiveInvite.
        GameManager.instance.minute = battleTime;
        GameManager.instance.minute2 = battleTime;

        socket.Emit("INVITE", new JSONObject(invitation));


    }

    private void OnDesabiliteInvite(SocketIOEvent pack)
    {
        // The two paired players' entries are turned off for everyone. If the local player is one
        // of the pair, every other entry is turned off too, so no one else can be invited during
        // the match. GameObject.Find returns null when no active object has the name, and calling
        // GetComponent on that throws.
        Dictionary<string, string> _user = pack.data.ToDictionary();
        //disabilitar invites

        GameObject.Find(_user["player1_id"]).GetComponent<Button>().interactable = false;
        // Only entries created in OnSpawnPlayer get an "cybemex" play button. The local player's
        // own entry has none, so the lookup is skipped for myPlayer.id.
        if(_user["player1_id"]!= myPlayer.id)
        {
            GameObject.Find(_user["player1_id"] + "cybemex").GetComponent<Button>().interactable = false;
        }
        GameObject.Find(_user["player2_id"]).GetComponent<Button>().interactable = false;
        if (_user["player2_id"] != myPlayer.id)
        {
            GameObject.Find(_user["player2_id"] + "cybemex").GetComponent<Button>().interactable = false;
        }

        // networkPlayers[otherPlayer.Key].id equals otherPlayer.Value.id. The loop skips only the
        // local player, whose entry has no play button of that name.
        if (_user["player1_id"] == myPlayer.id)
        {
            myPlayer.status = "1";

            foreach (KeyValuePair<string, Client> otherPlayer in networkPlayers)
            {
                if (networkPlayers[otherPlayer.Key].id != myPlayer.id)
                {
                    GameObject.Find(otherPlayer.Key).GetComponent<Button>().interactable = false;
                    GameObject.Find(otherPlayer.Key + "cybemex").GetComponent<Button>().interactable = false;
                }
            }

        }
        if(_user["player2_id"] == myPlayer.id)
        {
            myPlayer.status = "1";

            foreach (KeyValuePair<string, Client> otherPlayer in networkPlayers)
            {
                if (networkPlayers[otherPlayer.Key].id != myPlayer.id)
                {
                    GameObject.Find(otherPlayer.Key).GetComponent<Button>().interactable = false;
                    GameObject.Find(otherPlayer.Key + "cybemex").GetComponent<Button>().interactable = false;
                }
            }
        }
    }

    private void OnHabiliteInvite(SocketIOEvent pack)
    {
        Dictionary<string, string> _user = pack.data.ToDictionary();
        //habilitar invites
        if(GameObject.Find(_user["player1_id"]) && !myPlayer.id.Equals(_user["player1_id"]))
        {
            GameObject.Find(_user["player1_id"]).GetComponent<Button>().interactable = true;
            GameObject.Find(_user["player1_id"] + "cybemex").GetComponent<Button>().interactable = true;
        }
        if (GameObject.Find(_user["player2_id"]) && !myPlayer.id.Equals(_user["player2_id"]))
        {
            GameObject.Find(_user["player2_id"]).GetComponent<Button>().interactable = true;
            GameObject.Find(_user["player2_id"] + "cybemex").GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Needs matchUsers["enemy"] to be a key in networkPlayers; otherwise the indexer throws
    /// KeyNotFoundException before the board is loaded.
    /// </summary>
    private void OnStartGame(SocketIOEvent _user )
    {
        GameManager.instance.onStartGame = true;

        HUDCanvasManager.instance.lobbyRoom.enabled = false;
        HUDCanvasManager.instance.gameCanvas.enabled = true;


        HUDCanvasManager.instance.txtPlayerName1.text = myPlayer.name;
        HUDCanvasManager.instance.txtPlayerName2.text = networkPlayers[matchUsers["enemy"]].name;

        // With battleTime 20 both clock texts are set to "OO" and onStartGame is cleared again. In
        // that case only the other branches can start the cronometer, and they never run for 20.
        // For any other time, only the player whose turn it is starts the cronometer.
        if (battleTime.Equals(20))
        {
            HUDCanvasManager.instance.txtChronometer1.text = "OO";
            HUDCanvasManager.instance.txtChronometer2.text = "OO";
            GameManager.instance.onStartGame = false;
        }
        else if(myPlayer.myTurn)
        {
            GameManager.instance.onCronometer = true;
        }
        if (myPlayer.myTurn)
        {
            HUDCanvasManager.instance.txtTurn.text = "Your move";
        }
        else
        {
            HUDCanvasManager.instance.txtTurn.text = networkPlayers[matchUsers["enemy"]].name + " move";
        }
        //Spawn the Chess Board
        ChessLevelGenerator.instance.LoadChessBoard();

    }

    private void OnUpdateDestroyCellObj(SocketIOEvent pack)
    {
        Dictionary<string, string> data = pack.data.ToDictionary();


        // Clears the source cell of an opponent's move. The piece is removed from cellObjects
        // before Destroy, so the list never holds a reference to a destroyed object.
        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {
            if (cell.id.Equals(data["cellId"]))
            {

                ChessLevelGenerator.instance.cellObjects.Remove(cell.cellObject);
                cell.SetCellType("BOARD_CELL_NONE");
                Destroy(cell.cellObject);
            }
        }

    }

    //Andar no tabuleiro
    private void OnUpdateCell(SocketIOEvent pack)
    {
        Dictionary<string, string> data = pack.data.ToDictionary();

        // An incoming move means the opponent has finished, so the turn passes here; the
        // cronometer restarts unless battleTime is 20.
        HUDCanvasManager.instance.txtTurn.text = "Your move";
        myPlayer.myTurn = true;
        if(!battleTime.Equals(20))
        {
            GameManager.instance.onCronometer = true;
        }
        

        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {
            //update your character posotion
            if (cell.id.Equals(data["cellId"]))
            {
                // The target cell is marked BOARD_CELL_BLUE. Any piece already on it is captured:
                // it is removed from cellObjects, an explosion is spawned at the cell and the
                // object is destroyed, all before the moving piece is spawned.
                cell.SetCellType("BOARD_CELL_BLUE");

                if (cell.cellObject != null)
                {
                    ChessLevelGenerator.instance.cellObjects.Remove(cell.cellObject);

                    GameManager.instance.SpawnExplosion(new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0));

                    Destroy(cell.cellObject);
                }

                string pType = data["objType"];


                // Rebuilds the moved piece from a prefab instead of moving an object. Indexes into
                // piesesSpritesPref, black then white: Pawn 0/1, Bishop 2/3, King 4/5, Knight 6/7,
                // Rook 8/9, Queen 10/11. Any color other than "black" is treated as white. An
                // unknown objType spawns nothing, but the capture and the blue mark above still
                // happen.
                switch (pType)
                {
                    //Spawns the Main Pieces
                    case "Pawn":
                        if (data["color"].Equals("black"))
                        {
                            Debug.Log("color is black");
                            GameObject blackPawn = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[0]);
                            Debug.Log("object spawned");
                            blackPawn.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            blackPawn.GetComponent<MoveObject>().color = "black";

                            // Each spawned piece is linked both ways: MoveObject.myCell points to
                            // the cell, cell.cellObject points to the piece, and the piece is
                            // added to cellObjects. Later removals rely on all three.
                            blackPawn.GetComponent<MoveObject>().myCell = cell;
                            blackPawn.GetComponent<Pawn>().SetPieceColor("black");
                            cell.cellObject = blackPawn;
                            ChessLevelGenerator.instance.cellObjects.Add(blackPawn);

                        }
                        else
                        {
                            GameObject whitePawn = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[1]);
                            whitePawn.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            whitePawn.GetComponent<MoveObject>().color = "white";

                            whitePawn.GetComponent<MoveObject>().myCell = cell;
                            whitePawn.GetComponent<Pawn>().SetPieceColor("white");
                            cell.cellObject = whitePawn;
                            ChessLevelGenerator.instance.cellObjects.Add(whitePawn);
                        }
                        break;

                    case "King":
                        if (data["color"].Equals("black"))
                        {
                            GameObject blackKing = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[4]);
                            blackKing.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            blackKing.GetComponent<MoveObject>().color = "black";

                            blackKing.GetComponent<MoveObject>().myCell = cell;
                            blackKing.GetComponent<King>().SetPieceColor("black");
                            cell.cellObject = blackKing;
                            ChessLevelGenerator.instance.cellObjects.Add(blackKing);

                        }
                        else
                        {
                            GameObject whiteKing = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[5]);
                            whiteKing.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            whiteKing.GetComponent<MoveObject>().color = "white";

                            whiteKing.GetComponent<MoveObject>().myCell = cell;
                            whiteKing.GetComponent<King>().SetPieceColor("white");
                            cell.cellObject = whiteKing;
                            ChessLevelGenerator.instance.cellObjects.Add(whiteKing);
                        }
                        break;

                    case "Queen":
                        if (data["color"].Equals("black"))
                        {
                            GameObject blackQueen = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[10]);
                            blackQueen.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            blackQueen.GetComponent<MoveObject>().color = "black";

                            blackQueen.GetComponent<MoveObject>().myCell = cell;
                            blackQueen.GetComponent<Queen>().SetPieceColor("black");
                            cell.cellObject = blackQueen;
                            ChessLevelGenerator.instance.cellObjects.Add(blackQueen);

                        }
                        else
                        {
                            GameObject whiteQueen = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[11]);
                            whiteQueen.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            whiteQueen.GetComponent<MoveObject>().color = "white";

                            whiteQueen.GetComponent<MoveObject>().myCell = cell;
                            whiteQueen.GetComponent<Queen>().SetPieceColor("white");
                            cell.cellObject = whiteQueen;
                            ChessLevelGenerator.instance.cellObjects.Add(whiteQueen);
                        }
                        break;

                    case "Bishop":
                        if (data["color"].Equals("black"))
                        {
                            GameObject blackBishop = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[2]);
                            blackBishop.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            blackBishop.GetComponent<MoveObject>().color = "black";

                            blackBishop.GetComponent<MoveObject>().myCell = cell;
                            blackBishop.GetComponent<Bishop>().SetPieceColor("black");
                            cell.cellObject = blackBishop;
                            ChessLevelGenerator.instance.cellObjects.Add(blackBishop);

                        }
                        else
                        {
                            GameObject whiteBishop = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[3]);
                            whiteBishop.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            whiteBishop.GetComponent<MoveObject>().color = "white";

                            whiteBishop.GetComponent<MoveObject>().myCell = cell;
                            whiteBishop.GetComponent<Bishop>().SetPieceColor("white");
                            cell.cellObject = whiteBishop;
                            ChessLevelGenerator.instance.cellObjects.Add(whiteBishop);
                        }
                        break;
                    case "Knight":
                        Debug.Log("update knight");
                        if (data["color"].Equals("black"))
                        {
                            GameObject blackKnight = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[6]);
                            blackKnight.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            blackKnight.GetComponent<MoveObject>().color = "black";

                            blackKnight.GetComponent<MoveObject>().myCell = cell;
                            blackKnight.GetComponent<Knight>().SetPieceColor("black");
                            cell.cellObject = blackKnight;
                            ChessLevelGenerator.instance.cellObjects.Add(blackKnight);

                        }
                        else
                        {
                            GameObject whiteKnight = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[7]);
                            whiteKnight.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            whiteKnight.GetComponent<MoveObject>().color = "white";

                            whiteKnight.GetComponent<MoveObject>().myCell = cell;
                            whiteKnight.GetComponent<Knight>().SetPieceColor("white");
                            cell.cellObject = whiteKnight;
                            ChessLevelGenerator.instance.cellObjects.Add(whiteKnight);
                        }
                        break;

                    case "Rook":
                        if (data["color"].Equals("black"))
                        {
                            GameObject blackRook = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[8]);
                            blackRook.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            blackRook.GetComponent<MoveObject>().color = "black";

                            blackRook.GetComponent<MoveObject>().myCell = cell;
                            blackRook.GetComponent<Rook>().SetPieceColor("black");
                            cell.cellObject = blackRook;
                            ChessLevelGenerator.instance.cellObjects.Add(blackRook);

                        }
                        else
                        {
                            GameObject whiteRook = Instantiate(ChessLevelGenerator.instance.piesesSpritesPref[9]);
                            whiteRook.transform.position = new Vector3(cell.cellPostion.x, cell.cellPostion.y, 0);
                            whiteRook.GetComponent<MoveObject>().color = "white";

                            whiteRook.GetComponent<MoveObject>().myCell = cell;
                            whiteRook.GetComponent<Rook>().SetPieceColor("white");
                            cell.cellObject = whiteRook;
                            ChessLevelGenerator.instance.cellObjects.Add(whiteRook);
                        }
                        break;
                }
            }
        }

    }

    //roque
    private void OnUpdateCastle(SocketIOEvent pack)
    {
        // Moves only the rook; the king's move arrives separately through UPDATE_CELL. Any
        // direction other than "left" is handled as right, and any color other than "white" as
        // black. The outer loop finds the rook's cell and the inner loop its destination, so each
        // case scans the cells list once per cell.
        Dictionary<string, string> data = pack.data.ToDictionary();

        if (data["direction"].Equals("left"))
        {
            
            if (data["color"].Equals("white"))
            {
                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                {
                    // Left castling, white: the rook moves from i 7, j 7 to i 7, j 5; for black
                    // the same move is on row i 0. The source cell must hold an object, or the
                    // position assignment throws.
                    if (cell.i == 7 && cell.j == 7)
                    {


                        foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells)
                        {
                            if (cell2.i == 7 && cell2.j == 5)
                            {

                                // The existing rook object is moved, not respawned. Its cell
                                // references are swapped and MoveObject.myCell is updated so later
                                // moves start from the new cell.
                                cell.cellObject.transform.position = cell2.cellPostion;
                                cell.SetCellType("BOARD_CELL_NONE");
                                cell2.SetCellType("BOARD_CELL_BLUE");

                                cell2.cellObject = cell.cellObject;
                                cell.cellObject = null;

                                cell2.cellObject.GetComponent<MoveObject>().myCell = cell2;

                            }
                        }
                    }
                }
            }
            else
            {
                Debug.Log("castle black");
                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                {
                    if (cell.i == 0 && cell.j == 7)
                    {

                        foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells)
                        {
                            if (cell2.i == 0 && cell2.j == 5)
                            {
                                Debug.Log("found2");
                                cell.cellObject.transform.position = cell2.cellPostion;
                                cell.SetCellType("BOARD_CELL_NONE");
                                cell2.SetCellType("BOARD_CELL_BLUE");

                                cell2.cellObject = cell.cellObject;
                                cell.cellObject = null;

                                cell2.cellObject.GetComponent<MoveObject>().myCell = cell2;

                            }
                        }
                    }
                }
            }
        }


        // for right move
        else
        {
            if (data["color"].Equals("white"))
            {
                foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
                {
                    // Right castling, white: the rook moves from i 7, j 0 to i 7, j 3; for black
                    // from i 0, j 0 to i 0, j 3.
                    if (cell.i == 7 && cell.j == 0)
                    {


                        foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells)
                        {
                            if (cell2.i == 7 && cell2.j == 3)
                            {

                                cell.cellObject.transform.position = cell2.cellPostion;
                                cell.SetCellType("BOARD_CELL_NONE");
                                cell2.SetCellType("BOARD_CELL_BLUE");

                                cell2.cellObject = cell.cellObject;
                                cell.cellObject = null;
                                cell2.cellObject.GetComponent<MoveObject>().myCell = cell2;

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


                        foreach (BoardCell cell2 in ChessLevelGenerator.instance.cells)
                        {
                            if (cell2.i == 0 && cell2.j == 3)
                            {

                                cell.cellObject.transform.position = cell2.cellPostion;
                                cell.SetCellType("BOARD_CELL_NONE");
                                cell2.SetCellType("BOARD_CELL_BLUE");

                                cell2.cellObject = cell.cellObject;
                                cell.cellObject = null;

                                cell2.cellObject.GetComponent<MoveObject>().myCell = cell2;

                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends the local turn: myTurn is cleared, the opponent's name is shown, and the cronometer
    /// stops before anything is sent. objInfo must have objType and color; castle and direction are
    /// read only when objType is "King".
    /// </summary>
    public void EmitUpdateBoard(Dictionary<string, string> objInfo, string _lastCellId, string myCellId)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        myPlayer.myTurn = false;

        HUDCanvasManager.instance.txtTurn.text = networkPlayers[matchUsers["enemy"]].name + " move";
        GameManager.instance.onCronometer = false;

        // One dictionary is reused for both events, with the opponent id set once. The two emits
        // happen in the order their cells appear in the cells list, not in a fixed
        // source-then-target order.
        data["player2_id"] = matchUsers["enemy"];

        foreach (BoardCell cell in ChessLevelGenerator.instance.cells)
        {
            if (cell.id.Equals(_lastCellId))
            {
                Debug.Log("cell to destroy found");
                data["cellId"] = _lastCellId;
                data["objType"] = objInfo["objType"];

                socket.Emit("DESTROY_CELL_OBJECT", new JSONObject(data));
            }

            if (cell.id.Equals(myCellId))
            {
                data["cellId"] = myCellId;
                data["cellType"] = cell.GetCellType();
                data["objType"] = objInfo["objType"];
                data["color"] = objInfo["color"];

                socket.Emit("UPDATE_CELL", new JSONObject(data));

                // The && means bool.Parse runs only for a King, where castle must be "true" or
                // "false" or it throws. CASTLE is sent after UPDATE_CELL for the king's target
                // cell.
                if (objInfo["objType"].Equals("King") && bool.Parse(objInfo["castle"]))
                {

                    Dictionary<string, string> data2 = new Dictionary<string, string>();
                    data2["player2_id"] = matchUsers["enemy"];
                    data2["color"] = objInfo["color"];
                    data2["castle"] = objInfo["castle"];
                    data2["direction"] = objInfo["direction"];

                    socket.Emit("CASTLE", new JSONObject(data2));
                }

            }
        }
    }

    /// <summary>
    /// Getting this event means the opponent has mated the local player, so the game-over screen is
    /// shown with "fall".
    /// </summary>
    private void OnUpdateCheckMate(SocketIOEvent pack)
    {


        myPlayer.myTurn = false;

        HUDCanvasManager.instance.ShowGameOver("fall", "Check Mate");

        
        
    }
        public void EmitCheckMate()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        // Clears the local turn before sending, so no further move can be made after the mate is
        // reported.
        myPlayer.myTurn = false;

        data["player1_id"] = myPlayer.id;
        data["player2_id"] = matchUsers["enemy"];

        socket.Emit("CHECK_MATE", new JSONObject(data));

    }

    /// <summary>
    /// Shows an alert only; the turn and the board are left unchanged.
    /// </summary>
    private void OnUpdateCheck(SocketIOEvent pack)
    {
        Debug.Log("check");
        //exibir na tela xeque
        HUDCanvasManager.instance.ShowAlertDialog("Check !");



    }
    
    
    public void EmitCheck()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        // Sends both ids, with the local player as player1, the same layout as the other game-over
        // emitters below.
        myPlayer.myTurn = false;

        data["player1_id"] = myPlayer.id;
        data["player2_id"] = matchUsers["enemy"];

        socket.Emit("CHECK", new JSONObject(data));
    }

    /// <summary>
    /// The opponent reported running out of time, so the local player is shown victory.
    /// </summary>
    private void OnUpdateTimeOut(SocketIOEvent pack)
    {
        Debug.Log("game over");

        

        myPlayer.myTurn = false;
        // The outcome text comes from the sender's event; this client does not check any clock of
        // its own.
        HUDCanvasManager.instance.ShowGameOver("victory", "Out Of time");
    }
    /// <summary>
    /// Sent by the player whose own clock ran out; the opponent's OnUpdateTimeOut then shows
    /// victory.
    /// </summary>
    public void EmitTimeOut()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        myPlayer.myTurn = false;

        data["player1_id"] = myPlayer.id;
        data["player2_id"] = matchUsers["enemy"];

        socket.Emit("TIME_OUT", new JSONObject(data));

    }
    /// <summary>
    /// The opponent gave up, so the local player is shown victory with the turn cleared.
    /// </summary>
    private void OnUpdateGiveUp(SocketIOEvent pack)
    {
        Debug.Log("game over");

        myPlayer.myTurn = false;
        HUDCanvasManager.instance.ShowGameOver("victory", "player give up");
    }
    /// <summary>
    /// Same payload as EmitTimeOut; the other side handles it as UPDATE_GIVE_UP.
    /// </summary>
    public void EmitGiveUp()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        myPlayer.myTurn = false;

        data["player1_id"] = myPlayer.id;
        data["player2_id"] = matchUsers["enemy"];

        socket.Emit("GIVE_UP", new JSONObject(data));

    }

    /// <summary>
    /// player1 is the inviter stored by OnReceiveInvite and player2 is the local player. The
    /// inviter is always sent the opposite of the local color, e.g. local "black" gives
    /// player1_color "white".
    /// </summary>
    public void EmitAceptInvite()
    {
        HUDCanvasManager.instance.hudReceivedInvite.enabled = false;
        // Invites stay off after accepting; this path never sets canSendInvite back to true.
        canSendInvite = false;
        Dictionary<string, string> data = new Dictionary<string, string>();

        //set callback
        data["callback_name"] = "ACEPT_INVITE";

        data["player1_id"] = matchUsers["enemy"];
        data["player2_id"] = myPlayer.id;

        if(myPlayer.myColor.Equals("white"))
        {
            data["player1_color"] = "black";
            data["player2_color"] = myPlayer.myColor;
        }
        else
        {
            data["player1_color"] = "white";
            data["player2_color"] = myPlayer.myColor;
        }
        

        socket.Emit("ACEPT_INVITE", new JSONObject(data));
        
    }

    /// <summary>
    /// Received by the inviter when the invited player refuses. The pending opponent is cleared,
    /// invites are allowed again, and the refusing player's entry button is turned back on.
    /// </summary>
    private void OnRecuseInvite(SocketIOEvent pack)
    {
        Dictionary<string, string> data = pack.data.ToDictionary();
        HUDCanvasManager.instance.ShowAlertDialog("REFUSED INVITATION :(");

        //clear values
        matchUsers["enemy"] = string.Empty;
        canSendInvite = true;

        GameObject.Find(data["player2_id"]).GetComponent<Button>().interactable = true;
    }

    public void EmitRecuseInvite()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        //set callback
        data["callback_name"] = "RECUSE_INVITE";

        HUDCanvasManager.instance.hudReceivedInvite.enabled = false;
        canSendInvite = true;

       
        // The opponent id is copied into the payload before it is cleared. Clearing it first would
        // send an empty player1_id.
        data["player1_id"] = matchUsers["enemy"];
        data["player2_id"] = myPlayer.id;

        matchUsers["enemy"] = string.Empty;

        socket.Emit("RECUSE_INVITE", new JSONObject(data));

        
    }

    private void OnUserDisconnected( SocketIOEvent pack )
    {
        Debug.Log("a user disconnected from server");

        Dictionary<string, string> data = pack.data.ToDictionary();

        //prevents the code to be called by the startup
        if (onLogged && GameObject.Find(data["id"]))
        {


            //the enemy user has disconected
            if (matchUsers["enemy"].Equals(data["id"]))
            {
                HUDCanvasManager.instance.ShowAlertDialog("YOU WIN ! W.O.");
                GameManager.instance.ProccessBack();
            }
            
          
            //destroy user from player
            Destroy(GameObject.Find(data["id"]));
            networkPlayers.Remove(data["id"]);
        }
    }

    public void SetCurrentInvetedUser ( string _user )
    {
        //user on a menu that requested one of invitations
        HUDCanvasManager.instance.hudInvite.enabled = true;

        // Invites stay blocked from here until OnAlreadPlay, OnGetOut, OnRecuseInvite or
        // EmitRecuseInvite sets canSendInvite back to true.
        canSendInvite = false;
        currentInvitedUser = _user;

    }

    void OnDestroy()
    {
    }

    void OnApplicationQuit()
    {
        Debug.Log("Application ending after " + Time.time + " seconds");
    }

    /// <summary>
    /// myPlayer must exist, so this can only be used after OnJoinGame.
    /// </summary>
    public void SetMycolor ( string _color)
    {
        myPlayer.myColor = _color;
    }

    public void SetBattleTime()
    {
        // Maps dropdown indexes 0 to 4 onto 3, 5, 10, 15 and 20. Any other index leaves battleTime
        // unchanged, which is 0 if it was never set.
        switch (HUDCanvasManager.instance.dropdownTime.value)
        {
            case 0:
                battleTime = 3;
                break;
            case 1:
                battleTime = 5;
                break;
            case 2:
                battleTime = 10;
                break;
            case 3:
                battleTime = 15;
                break;
            case 4:
                battleTime = 20;
                break;
        }
    }

    public int GetBattleTime()
    {
        return battleTime;
    }

    string JsonToString(string target, string s)
    {
        // s is treated as a regular expression, not literal text. The result is the piece after
        // the first match, and if s never matches, temp has one element and temp[1] throws
        // IndexOutOfRangeException.
        string[] temp = System.Text.RegularExpressions.Regex.Split(target, s);
        return temp[1];
    }

    Vector3 JsonToVector3(string target)
    {
        string[] ssize = System.Text.RegularExpressions.Regex.Split(target, ",");

        // Reads the first two comma-separated numbers as x and y; the two-argument Vector3
        // constructor sets z to 0. float.Parse uses the current culture, so the decimal separator
        // depends on the machine.
        return new Vector3(float.Parse(ssize[0]), float.Parse(ssize[1]));
    }
}
