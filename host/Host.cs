/*
 * Scene objects are created in code, their templates are turned into prefabs by Engine.ToPrefab,
 * and all of them are then left in the engine's static scene list, where the game's scripts and
 * this class find them again; the Host instance itself keeps only frame pacing. Run hands a line
 * to Command, which acts through the HUD's fields, the Input class or reflection on a scene
 * component, runs one more fixed frame and returns the text from Screen. The board is found only
 * through the positions of the tiles in ChessLevelGenerator.instance.boardList, so drags need that
 * list filled, and the board is drawn only when it holds 64 tiles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the game's scripts: builds the objects the scene would hold, runs frames
/// and turns typed commands into clicks, typing, drags and keys.
/// </summary>
public class Host
{
    /// <summary>
    /// Engine time advances by this step on every Frame, paced or not, so game time is the same
    /// with realTime on or off; Wait counts in these steps, so Wait(1) runs about 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 30;
    /// <summary>When set, frames are paced to about 30 a second.</summary>
    public bool realTime;
    /// <summary>
    /// Earliest UTC time the next paced frame may start; it is read and set only while realTime is
    /// on.
    /// </summary>
    DateTime nextFrame = DateTime.UtcNow;

    /// <summary>
    /// Black and white names alternate for each piece kind, and index i/2 picks the script in
    /// PieceScripts, so both arrays must keep the same kind order: bp and wp (0, 1) get Pawn, bk
    /// and wk (4, 5) get King.
    /// </summary>
    static readonly string[] PieceNames = { "bp", "wp", "bbi", "wbi", "bk", "wk", "bkn", "wkn", "br", "wr", "bq", "wq" };
    static readonly Type[] PieceScripts = { typeof(Pawn), typeof(Bishop), typeof(King), typeof(Knight), typeof(Rook), typeof(Queen) };

    /// <summary>
    /// Only creates objects and sets fields; no Awake or Start runs until the first Frame, so the
    /// socket's url must be set here, before that frame, because the socket component builds its
    /// client in Awake.
    /// </summary>
    public static Host Build(string url)
    {
        var camera = new GameObject("Main Camera");
        // Camera.main looks the camera up by this tag, and Drag turns board positions into mouse
        // positions through it.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographicSize = 5;
        camera.transform.position = new Vector3(0, 0, -10);

        var hudObject = new GameObject("HUDCanvasManager");
        HUDCanvasManager hud = hudObject.AddComponent<HUDCanvasManager>();
        hudObject.AddComponent<AudioSource>();
        // Every canvas starts disabled, and Screen lists only enabled canvases and hides
        // everything under a disabled one, so a panel shows once the game's scripts enable it.
        hud.pMainMenu = Canvas("pMainMenu");
        hud.pOptions = Canvas("pOptions");
        hud.pChooseGun = Canvas("pChooseGun");
        hud.hudCredits = Canvas("hudCredits");
        hud.hudHelp = Canvas("hudHelp");
        hud.gameCanvas = Canvas("gameCanvas");
        hud.controlls = Canvas("controlls");
        hud.btnShopRemoveAds = Canvas("btnShopRemoveAds");
        hud.alertGameOverDialog = Canvas("alertGameOverDialog");
        hud.hudPauseGame = Canvas("hudPauseGame");
        hud.btnPause = Canvas("btnPause");
        hud.advanceBtn = Canvas("advanceBtn");
        hud.lobbyRoom = Canvas("lobbyRoom");
        hud.hudReceivedInvite = Canvas("hudReceivedInvite");
        hud.hudInvite = Canvas("hudInvite");
        hud.loadingImg = Canvas("loadingImg");
        // Each child is parented under its canvas, so Visible hides it while that canvas is
        // disabled.
        hud.inputLogin = Child<InputField>(hud.pChooseGun, "inputLogin");
        hud.dropdownTime = Child<Dropdown>(hud.lobbyRoom, "dropdownTime");
        // Screen reads the lobby's player entries as the children of this object.
        hud.contentUsers = Child<RectTransform>(hud.lobbyRoom, "contentUsers").gameObject;
        hud.txtSearchServerStatus = Child<Text>(hud.lobbyRoom, "txtSearchServerStatus");
        hud.txtInvite = Child<Text>(hud.hudReceivedInvite, "txtInvite");
        hud.alertGameOverText = Child<Text>(hud.alertGameOverDialog, "alertGameOverText");
        hud.txtFinalScore = Child<Text>(hud.alertGameOverDialog, "txtFinalScore");
        hud.txtRecord = Child<Text>(hud.alertGameOverDialog, "txtRecord");
        hud.txtTurn = Child<Text>(hud.gameCanvas, "txtTurn");
        hud.txtPlayerName1 = Child<Text>(hud.gameCanvas, "txtPlayerName1");
        hud.txtPlayerName2 = Child<Text>(hud.gameCanvas, "txtPlayerName2");
        hud.txtChronometer1 = Child<Text>(hud.gameCanvas, "txtChronometer1");
        hud.txtChronometer2 = Child<Text>(hud.gameCanvas, "txtChronometer2");
        hud.txtCronometer = Child<Text>(hud.gameCanvas, "txtCronometer");
        hud.txtScore = Child<Text>(hud.gameCanvas, "txtScore");
        hud.txtTop = Child<Text>(hud.gameCanvas, "txtTop");
        hud.txtLevel = Child<Text>(hud.gameCanvas, "txtLevel");
        hud.btnSound = Child<Image>(hud.pOptions, "btnSound");
        // It has no canvas above it, so only this disabled flag keeps Screen from printing it.
        hud.alertDialogText = new GameObject("alertDialogText").AddComponent<Text>();
        hud.alertDialogText.enabled = false;
        hud.soundImg = SpriteObject("soundImg", "sound");
        hud.nosoundImg = SpriteObject("nosoundImg", "nosound");
        // Screen prints an image by its sprite's name, so the sound button starts as "sound".
        hud.btnSound.sprite = hud.soundImg.GetComponent<SpriteRenderer>().sprite;
        // Each length is how many seconds an AudioSource counts as playing the clip after
        // PlayOneShot, and Screen prints a sound line only for that long.
        hud.buttonSound = Clip("buttonSound", 0.2f);
        hud.fallSound = Clip("fallSound", 2);
        hud.victorySound = Clip("victorySound", 2);
        hud.music = Clip("music", 60);
        hud.gameOverOrigin = new GameObject("gameOverOrigin").AddComponent<RectTransform>();
        // The game-over dialog starts at this point, 20 units up, while gameOverDestination keeps
        // the default position (0, 0, 0).
        hud.gameOverOrigin.position = new Vector3(0, 20, 0);
        hud.gameOverDestination = new GameObject("gameOverDestination").AddComponent<RectTransform>();
        hud.alertGameOverDialog.transform.position = hud.gameOverOrigin.position;
        hud.userPrefab = new GameObject("user");
        hud.userPrefab.AddComponent<RectTransform>();
        hud.userPrefab.AddComponent<Button>();
        // The Text child must be parented before ToPrefab, which removes children only through the
        // transform tree; Screen reads an entry's first Text as the player's name.
        var userName = new GameObject("name");
        userName.AddComponent<Text>();
        userName.transform.parent = hud.userPrefab.transform;
        Engine.ToPrefab(hud.userPrefab);
        hud.playbtnPrefab = new GameObject("play");
        hud.playbtnPrefab.AddComponent<Button>();
        Engine.ToPrefab(hud.playbtnPrefab);

        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.amount = 10;
        gameManager.explosionPref = new GameObject("explosion");
        Explosao explosion = gameManager.explosionPref.AddComponent<Explosao>();
        explosion.explosionAudio = Clip("explosionAudio", 1);
        explosion.tempoMaximoVida = 1;
        gameManager.explosionPref.AddComponent<AudioSource>();
        Engine.ToPrefab(gameManager.explosionPref);
        var adObject = new GameObject("GoogleMobileAdsInterstitialDemo");
        gameManager.interstialDemo = adObject.AddComponent<GoogleMobileAdsInterstitialDemo>();
        // The interstitial object stays disabled until GameManager.ProccessBack shows it.
        gameManager.interstialDemo.enabled = false;

        var network = new GameObject("NetworkManager2");
        // The battle time the dropdown's first option shows, until another is selected.
        network.AddComponent<NetworkManager2>().battleTime = 3;
        network.AddComponent<SocketIOComponent>().url = url;

        // The loop pairs each name with its tag and script: i = 7 ("wbi") gets tag White and
        // PieceScripts[3 / 1 ... i / 2 = 3], which is Knight only if the order holds, so
        // PieceNames and PieceScripts must stay aligned.
        ChessLevelGenerator generator = new GameObject("ChessLevelGenerator").AddComponent<ChessLevelGenerator>();
        generator.piesesSpritesPref = new GameObject[PieceNames.Length];
        for (int i = 0; i < PieceNames.Length; i++)
        {
            GameObject piece = SpriteObject(PieceNames[i], PieceNames[i]);
            // Even indexes hold the b-names, so they get the Black tag.
            piece.tag = i % 2 == 0 ? "Black" : "White";
            piece.AddComponent<MoveObject>();
            // AddComponent<T> is called by reflection because the type comes from an array;
            // GetMethod looks it up by name alone and throws if GameObject gains a second public
            // AddComponent.
            typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(PieceScripts[i / 2]).Invoke(piece, null);
            generator.piesesSpritesPref[i] = Engine.ToPrefab(piece);
        }
        // Index 0 is the dark tile and index 1 the light one; the 2x2 scale does not matter to
        // SquarePosition, which takes the square size from tile positions.
        generator.spriteChessBoardPref = new[] { Tile("darkTile"), Tile("lightTile") };
        generator.chessSkinPref = Engine.ToPrefab(SpriteObject("highlight", "highlight"));
        generator.defaultCamTrans = new GameObject("defaultCamTrans").transform;
        // Vector3 is a struct, so this copies the camera's start position (0, 0, -10) and does not
        // follow the camera later.
        generator.defaultCamTrans.position = camera.transform.position;

        new GameObject("UnityADSManager").AddComponent<UnityADSManager>();
        // The Host holds none of these objects; they live on in the engine's scene and in the
        // scripts' static instances.
        return new Host();
    }

    /// <summary>
    /// A disabled canvas hides every descendant in Visible, so nothing built under it shows until a
    /// script enables it.
    /// </summary>
    static Canvas Canvas(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        Canvas canvas = go.AddComponent<Canvas>();
        canvas.enabled = false;
        return canvas;
    }

    static T Child<T>(Canvas canvas, string name) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.parent = canvas.transform;
        return go.AddComponent<T>();
    }

    static GameObject SpriteObject(string name, string sprite)
    {
        var go = new GameObject(name);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = sprite };
        return go;
    }

    /// <summary>
    /// The length in seconds decides how long an AudioSource reports the clip as playing.
    /// </summary>
    static AudioClip Clip(string name, float length)
    {
        return new AudioClip { name = name, length = length };
    }

    static GameObject Tile(string name)
    {
        GameObject tile = SpriteObject(name, name);
        tile.transform.localScale = new Vector3(2, 2, 1);
        return Engine.ToPrefab(tile);
    }

    /// <summary>Runs one frame, paced to real time when realTime is set.</summary>
    public void Frame()
    {
        if (realTime)
        {
            // Sleeps until the deadline the previous frame set, then sets the next one FrameTime
            // from now, not from the old deadline, so time lost in a slow frame is never made up.
            TimeSpan wait = nextFrame - DateTime.UtcNow;
            if (wait > TimeSpan.Zero)
            {
                Thread.Sleep(wait);
            }
            nextFrame = DateTime.UtcNow.AddSeconds(FrameTime);
        }
        Engine.Frame(FrameTime);
    }

    public void Wait(float seconds)
    {
        // Stops early once Application.Quit has set Engine.quit; a value of zero or less runs no
        // frame.
        for (float t = 0; t < seconds && !Engine.quit; t += FrameTime)
        {
            Frame();
        }
    }

    /// <summary>Runs one command line and returns the screen after it, or one line naming what went wrong.</summary>
    public string Run(string line)
    {
        try
        {
            return Command(line);
        }
        catch (Exception e)
        {
            return "could not do " + line.Trim() + ": " + e.GetBaseException().Message + "\n";
        }
    }

    string Command(string line)
    {
        // After Trim, the line is split only at its first space: "type Ann Lee" gives "type" and
        // "Ann Lee", so the argument keeps its inner spaces, while an empty line gives no words
        // and takes the "" case.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1] : string.Empty;
        switch (words.Length > 0 ? words[0] : string.Empty)
        {
            case "click":
                Click(argument);
                break;
            case "type":
                // Only the field's text changes and no script is called, unlike select, which also
                // runs SetBattleTime.
                HUDCanvasManager.instance.inputLogin.text = argument;
                break;
            case "select":
                // As the scene's dropdown does on a change.
                HUDCanvasManager.instance.dropdownTime.value = int.Parse(argument);
                NetworkManager2.instance.SetBattleTime();
                break;
            case "drag":
                // The argument must hold two squares such as "e2 e4"; with only one, squares[1]
                // throws, and Run reports it.
                string[] squares = argument.Split(' ');
                Drag(squares[0], squares[1]);
                break;
            case "key":
                // The key is down during exactly one frame; the Frame at the end of Command runs
                // after the release.
                Input.Press(argument);
                Frame();
                Input.Release(argument);
                break;
            case "wait":
                Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "look":
            case "":
                break;
            default:
                // An unknown command returns here, so it runs no frame.
                return "unknown command: " + line + "\n";
        }
        // Every accepted command, look and the empty line included, runs one more frame before the
        // screen is read.
        Frame();
        return Screen();
    }

    /// <summary>Calls a public method of the scene's component, as a button of the scene does.</summary>
    void Click(string argument)
    {
        // For "Foo.Bar 3", target is {"Foo", "Bar"} and words[1] is "3"; a line with no dot throws
        // on target[1], and Run reports it.
        string[] words = argument.Split(' ', 2);
        string[] target = words[0].Split('.');
        // Only live scene objects are searched, so prefabs never match, and the first component of
        // that class in scene order is used.
        Component component = Engine.SceneObjects().SelectMany(go => go.GetComponents<Component>())
            .FirstOrDefault(c => c.GetType().Name == target[0]);
        MethodInfo method = component?.GetType().GetMethod(target[1], BindingFlags.Instance | BindingFlags.Public);
        if (method == null)
        {
            // This goes straight to the console rather than into the returned screen, and Command
            // still runs its frame.
            Console.WriteLine("no such button: " + words[0]);
            return;
        }
        // Only the first parameter is filled: an int parameter parses the rest of the line, any
        // other gets it as a string, or "" when nothing follows.
        object[] args = method.GetParameters().Length == 0 ? null
            : new object[] { method.GetParameters()[0].ParameterType == typeof(int) ? int.Parse(words[1]) : words.Length > 1 ? words[1] : string.Empty };
        method.Invoke(component, args);
    }

    /// <summary>Presses Fire1 on a square, moves the mouse to another over a few frames and releases.</summary>
    void Drag(string from, string to)
    {
        // Both squares are located before any frame runs, from the board as it is now.
        Vector3 start = SquarePosition(from);
        Vector3 end = SquarePosition(to);
        Input.mousePosition = Camera.main.WorldToScreenPoint(start);
        Input.Press("Fire1");
        Frame();
        // Step 1 puts the mouse 20% of the way, and step 5 exactly on the target square, with one
        // frame after each.
        for (int step = 1; step <= 5; step++)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(start + (end - start) * (step / 5f));
            Frame();
        }
        // No frame runs here, so the release is first seen by the Frame at the end of Command.
        Input.Release("Fire1");
    }

    /// <summary>The world position of a square as the screen labels it: a1 bottom-left, h8 top-right.</summary>
    public static Vector3 SquarePosition(string square)
    {
        // With no board tiles, Min throws InvalidOperationException, which Run reports.
        return SquarePosition(square, Tiles());
    }

    static Vector3 SquarePosition(string square, List<Vector3> tiles)
    {
        // This assumes an even, square 8x8 grid: the step is the x span over 7 gaps and serves for
        // y too. With tiles from -7 to 7 on both axes, step is 2 and "c3" gives (-7 + 2*2, -7 +
        // 2*2) = (-3, -3). Letters past h or digits past 8 are not checked and give points off the
        // board.
        float minX = tiles.Min(p => p.x), minY = tiles.Min(p => p.y);
        float step = (tiles.Max(p => p.x) - minX) / 7;
        return new Vector3(minX + (square[0] - 'a') * step, minY + (square[1] - '1') * step, 0);
    }

    static List<Vector3> Tiles()
    {
        var tiles = new List<Vector3>();
        // The list is empty while there is no generator instance or no board list, and null
        // entries are skipped.
        if (ChessLevelGenerator.instance != null && ChessLevelGenerator.instance.boardList != null)
        {
            foreach (GameObject tile in ChessLevelGenerator.instance.boardList)
            {
                if (tile != null)
                {
                    tiles.Add(tile.transform.position);
                }
            }
        }
        return tiles;
    }

    /// <summary>What the screen shows: canvases, texts, lobby entries, the board and the sound.</summary>
    public string Screen()
    {
        var screen = new StringBuilder();
        List<GameObject> scene = Engine.SceneObjects();
        // Enabled canvases are listed by object name, in scene order.
        screen.AppendLine("canvases: " + string.Join(", ", scene.Where(go => go.GetComponent<Canvas>() != null && go.GetComponent<Canvas>().enabled).Select(go => go.name)));
        foreach (GameObject go in scene)
        {
            Text text = go.GetComponent<Text>();
            // A text is printed only when it is enabled, not empty, under no disabled canvas, and
            // not the label of a button; lobby entry names are skipped here and printed by the
            // player listing below.
            if (text != null && text.enabled && text.text != string.Empty && Visible(go) && go.transform.parent?.GetComponent<Button>() == null)
            {
                screen.AppendLine("  " + go.name + ": " + text.text);
            }
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled && Visible(go))
            {
                screen.AppendLine("  " + go.name + " [" + image.sprite.name + "]");
            }
        }
        if (HUDCanvasManager.instance != null && HUDCanvasManager.instance.lobbyRoom.enabled)
        {
            Transform content = HUDCanvasManager.instance.contentUsers.transform;
            for (int i = 0; i < content.childCount; i++)
            {
                GameObject entry = content.GetChild(i).gameObject;
                // An entry's child at index 1, when there is one, is taken as its play button.
                Transform play = entry.transform.childCount > 1 ? entry.transform.GetChild(1) : null;
                screen.AppendLine("  player " + entry.GetComponentInChildren<Text>().text + " id " + entry.name
                    + (entry.GetComponent<Button>().interactable ? "" : " (greyed)")
                    + (play == null ? "" : play.GetComponent<Button>().interactable ? " [play]" : " [play greyed]"));
            }
        }
        List<Vector3> tiles = Tiles();
        // The board is drawn only when all 64 tiles exist, rank 8 first. Each cell is a space plus
        // 5 padded characters, so the columns line up under the letter row; a longer cell such as
        // "bkwp*" still fits, but anything over 5 characters pushes the row out.
        if (tiles.Count == 64)
        {
            for (char row = '8'; row >= '1'; row--)
            {
                screen.Append(' ').Append(row);
                for (char column = 'a'; column <= 'h'; column++)
                {
                    screen.Append(' ').Append(Square(scene, SquarePosition(column.ToString() + row, tiles)).PadRight(5));
                }
                screen.AppendLine();
            }
            screen.AppendLine("   a     b     c     d     e     f     g     h");
        }
        foreach (GameObject go in scene)
        {
            AudioSource source = go.GetComponent<AudioSource>();
            // Every source that is playing now adds a line, so two sources give two sound lines.
            if (source != null && source.isPlaying)
            {
                screen.AppendLine("sound: " + source.clip.name);
            }
        }
        return screen.ToString();
    }

    static bool Visible(GameObject go)
    {
        // The walk starts at the object itself and goes up to the root, so any disabled canvas on
        // the way hides it, even when a nearer canvas is enabled.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>The pieces on a square by prefab name, "*" for a highlight, "X" for an explosion, "." when empty.</summary>
    static string Square(List<GameObject> scene, Vector3 position)
    {
        string shown = string.Empty;
        foreach (GameObject go in scene)
        {
            // Only x and y count: objects within about 0.32 units of the centre (squared distance
            // 0.1) match, at any depth.
            if (((Vector2)(go.transform.position - position)).sqrMagnitude > 0.1f)
            {
                continue;
            }
            if (go.GetComponent<MoveObject>() != null)
            {
                // Pieces are put in front, so they always come before the X and * marks; two
                // pieces show the later one in scene order first, and "(Clone)" is removed from
                // the name, so a pawn gives "wp".
                shown = go.name.Replace("(Clone)", "") + shown;
            }
            else if (go.GetComponent<Explosao>() != null && !shown.Contains('X'))
            {
                shown += "X";
            }
            else if (go.name == "highlight(Clone)" && !shown.Contains('*'))
            {
                shown += "*";
            }
        }
        return shown == string.Empty ? "." : shown;
    }
}
