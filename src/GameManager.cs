/*
 * Runs the in-match state for the game: two countdown clocks, score, the mute toggle and the
 * return to the lobby when a chess match ends. Update ticks both clocks every frame, but only on a
 * chess board after onStartGame has been set. Each clock writes its time to HUDCanvasManager's
 * text fields. The onCronometer flag decides which of the two clocks counts down.
 * HUDCanvasManager.ShowGameOver and OpenScreen(6) clear onCronometer and onStartGame, which stops
 * both clocks. Most methods reach HUDCanvasManager.instance and NetworkManager2.instance directly,
 * so those singletons must exist before these methods run.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Set by the first Start call and left unchanged by later instances.
    /// </summary>
    public static GameManager instance;
    public GoogleMobileAdsInterstitialDemo interstialDemo;

    public enum BoardType
    {
        BOARD_CHESS,BOARD_CANDY
    }

    public BoardType boardType;
    public bool draggingObj;

    public bool isGameOver;

    public bool gameStarted;
    /// <summary>
    /// True lets clock 1 count down and false lets clock 2 count down, so only one clock runs at a
    /// time.
    /// </summary>
    public bool onCronometer;

    /// <summary>
    /// The remaining time for clock 1. Seconds are a float so each frame can subtract
    /// Time.deltaTime, and they are cut to whole seconds only for display.
    /// </summary>
    private int hour;
    public int minute;
    public float second;

    /// <summary>
    /// The remaining time for clock 2, used the same way by RunCronometer2.
    /// </summary>
    private int hour2;
    public int minute2;
    public float second2;

    public GameObject explosionPref;

    public float maxTime;

    public bool outOfTime;

    public int amount;
    public int score;
    public int totalScore;

    public bool noSound;

    public int current_level;

    public int maxLevels;
    public int freeLevels;


    /// <summary>
    /// Update ticks neither clock until this is true.
    /// </summary>
    public bool onStartGame;

    /// <summary>
    /// Only the first instance sets itself up. It creates the "record" PlayerPrefs key with 0 if
    /// the key is missing, then resets the level to 1 and the total score to 0.
    /// </summary>
    private void Start()
    {
        if (instance == null)
        {
            instance = this;
            if (!PlayerPrefs.HasKey("record"))
            {
                PlayerPrefs.SetInt("record", 0);
            }
            current_level = 1;
            totalScore = 0;
            

        }
    }

    /// <summary>
    /// Only acts on a chess board. It tears down the level, allows invites again, clears the stored
    /// opponent, opens the lobby screen and then calls the interstitial's OnEnable directly.
    /// OpenScreen(6) also clears onCronometer and onStartGame, which halts the clocks in Update.
    /// </summary>
    public void ProccessBack()
    {
        if (boardType==BoardType.BOARD_CHESS)
        {
            ChessLevelGenerator.instance.DestroyLevel();

            NetworkManager2.instance.canSendInvite = true;

            NetworkManager2.instance.matchUsers["enemy"] = string.Empty;

            HUDCanvasManager.instance.OpenScreen(6);

            interstialDemo.OnEnable();
        }
    }

    private void Update()
    {

        if (boardType == BoardType.BOARD_CHESS && onStartGame)
        {
            RunCronometer1();
            RunCronometer2();
        }
    }



    public void SpawnExplosion(Vector3 _pos)
    {
        // The prefab must carry an Explosao component, or the PlayAudio call on the next lines
        // fails.
        GameObject _go = Instantiate<GameObject>(explosionPref);
        _go.transform.position = _pos;
        _go.GetComponent<Explosao>().PlayAudio();
    }

    /// <summary>
    /// Redraws clock 1 every frame. While hour is 0, minutes below 10 get a leading zero and a
    /// tight colon: 5 minutes and 7.4 seconds show as "05:07". With 10 or more minutes the colon is
    /// spaced: 12 minutes and 3.9 seconds show as "12 : 03".
    /// </summary>
    public void RunCronometer1()
    {

        if (hour == 0)
        {
            if (minute < 10)
            {
                if (second < 10)
                {
                    HUDCanvasManager.instance.txtChronometer1.text = "0"+minute.ToString()+":0"+((int)second).ToString();
                }
                else
                {
                    HUDCanvasManager.instance.txtChronometer1.text = "0" + minute.ToString() + ":" + ((int)second).ToString();
                }

            }
            else
            {
                if (second < 10)
                {
                    HUDCanvasManager.instance.txtChronometer1.text = minute.ToString() + " : 0" + ((int)second).ToString();
                }
                else
                {
                    HUDCanvasManager.instance.txtChronometer1.text = minute.ToString() + " : " + ((int)second).ToString();
                }

            }
        }
        else
        {
            if (minute < 10)
            {
                if (second < 10)
                {
                    HUDCanvasManager.instance.txtChronometer1.text = minute.ToString() + " : 0" + ((int)second).ToString();
                }
                else
                {
                    HUDCanvasManager.instance.txtChronometer1.text = minute.ToString() + " : " + ((int)second).ToString();
                }

            }
            else
            {
                if (second < 10)
                {
                    HUDCanvasManager.instance.txtChronometer1.text = minute.ToString() + " : 0" + ((int)second).ToString();
                }
                else
                {
                    HUDCanvasManager.instance.txtChronometer1.text = minute.ToString() + " : " + ((int)second).ToString();
                }

            }
        }


            // Counts down only while onCronometer is true. When the seconds reach zero they reset
            // to 59 and a minute is taken off, so minute goes below zero one wrap after 0 minutes.
            if (onCronometer)
            {
                if (minute >= 0)
                {
                    second -= Time.deltaTime;
                    if (second <= 0)
                    {
                        second = 59;
                        minute--;
                    }
                }
                else
                {
                    // Runs once the minutes are negative. ShowGameOver clears onCronometer and
                    // onStartGame, so the timeout is shown and sent a single time, not on every
                    // later frame.
                    HUDCanvasManager.instance.ShowGameOver("fall","Time Out");
                    NetworkManager2.instance.EmitTimeOut();
                   
                }
            }
    }



    /// <summary>
    /// Same display and countdown for clock 2, which runs while onCronometer is false. At 00:00 it
    /// simply stops; no timeout is reported from here.
    /// </summary>
    public void RunCronometer2()
    {

        if (hour2 == 0)
        {
            if (minute2 < 10)
            {
                if (second2 < 10)
                {
                    HUDCanvasManager.instance.txtChronometer2.text = "0" + minute2.ToString() + ":0" + ((int)second2);
                }
                else
                {
                    HUDCanvasManager.instance.txtChronometer2.text = "0" + minute2.ToString() + ":" + ((int)second2);
                }

            }
            else
            {
                if (second2 < 10)
                {
                    HUDCanvasManager.instance.txtChronometer2.text = minute2.ToString() + " : 0" + ((int)second2);
                }
                else
                {
                    HUDCanvasManager.instance.txtChronometer2.text = minute2.ToString() + " : " + ((int)second2);
                }

            }
        }
        else
        {
            if (minute2 < 10)
            {
                if (second2 < 10)
                {
                    HUDCanvasManager.instance.txtChronometer2.text = minute2.ToString() + " : 0" + ((int)second2);
                }
                else
                {
                    HUDCanvasManager.instance.txtChronometer2.text = minute2.ToString() + " : " + ((int)second2);
                }

            }
            else
            {
                if (second2 < 10)
                {
                    HUDCanvasManager.instance.txtChronometer2.text = minute2.ToString() + " : 0" + ((int)second2);
                }
                else
                {
                    HUDCanvasManager.instance.txtChronometer2.text = minute2.ToString() + " : " + ((int)second2);
                }

            }
        }


         if (!onCronometer)
         {
             // Keeps counting while any time remains.
             if (minute2 > 0 || second2 > 0)
               {
                second2 -= Time.deltaTime;
                // The wrap needs a minute left, so on the last minute second2 just runs down to
                // zero or slightly below it and stays there.
                if (second2 <= 0 && minute2 > 0)
                {
                    second2 = 59;
                    minute2--;
                }
            }
         }
    }


    public void AddScore()
    {
        // Adds the fixed amount per call and shows the running score.
        score += amount;
        HUDCanvasManager.instance.txtScore.text = score.ToString();
    }

    /// <summary>
    /// Flips the mute state and sets the button sprite from the matching image's SpriteRenderer.
    /// Muting stops the music, but unmuting does not restart it. PlayAudio and PlayMusic read
    /// noSound.
    /// </summary>
    public void SetNoSound()
    {
        noSound = !noSound;
        if (noSound)
        {
            HUDCanvasManager.instance.btnSound.sprite = HUDCanvasManager.instance.nosoundImg.GetComponent<SpriteRenderer>().sprite;
            HUDCanvasManager.instance.StopMusic();
        }
        else
        {
            HUDCanvasManager.instance.btnSound.sprite = HUDCanvasManager.instance.soundImg.GetComponent<SpriteRenderer>().sprite;

        }
    }


    /// <summary>
    /// Any value other than BOARD_CANDY gives "BOARD_CHESS".
    /// </summary>
    public string GetBoardType()
    {
        if (boardType == BoardType.BOARD_CANDY)
        {
            return "BOARD_CANDY";
        }
        else
        {
            return "BOARD_CHESS";
        }

    }
}
