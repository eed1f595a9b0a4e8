/*
 * Drives the menus, HUD, sounds and game-over dialog, and lives on across scene loads as a
 * singleton. OpenScreen switches canvases by index and records currentMenu. Update reads
 * currentMenu for the escape key and applies the OnPause flag to Time.timeScale every frame.
 * ShowGameOver and CloseGameOver open and close a dialog that DOTween slides between two anchors,
 * and CloseGameOver hands back to GameManager.ProccessBack. One AudioSource on this object plays
 * the music and every sound effect, so the two compete. Several methods read and write
 * GameManager.instance, so that singleton must exist when they run.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HUDCanvasManager : MonoBehaviour {

    public static HUDCanvasManager instance;
    /// <summary>
    /// Separate from GameManager.BoardType. Here it only decides whether Start creates the record
    /// key.
    /// </summary>
    public enum BoardType
    {
        BOARD_CHESS,BOARD_CANDY
    }

    public BoardType boardType;

    public InputField inputLogin;
    public Dropdown dropdownTime;

    public GameObject contentUsers;
    public Canvas pMainMenu;
    public Canvas pOptions;
    public Canvas pChooseGun;
    public Canvas hudCredits;
    public Canvas hudHelp;
    public Canvas gameCanvas;
    public Canvas controlls;
    public Canvas btnShopRemoveAds;
    public Canvas alertGameOverDialog;
    public Text alertGameOverText;
    public Canvas hudPauseGame;
    public Canvas btnPause;
    public Canvas advanceBtn;
    public Canvas lobbyRoom;

    public Canvas hudReceivedInvite;
    public Canvas hudInvite;
    public Text txtInvite;


    /// <summary>
    /// The screen index last set by OpenScreen, which the escape handling reads.
    /// </summary>
    public int currentMenu;

    public AudioClip buttonSound;
    /// <summary>
    /// Time since the last handled escape press. Escape works only after more than one second, so
    /// one held key does not jump back several screens. It grows with scaled time, so it does not
    /// grow while the game is paused.
    /// </summary>
    public float delay;
    /// <summary>
    /// Update turns this into Time.timeScale every frame, so a timeScale set anywhere else lasts
    /// only until the next Update.
    /// </summary>
    public bool OnPause;
    /// <summary>
    /// The positions the game-over dialog slides to when it closes and when it opens.
    /// </summary>
    public RectTransform gameOverOrigin;
    public RectTransform gameOverDestination;
    public AudioClip fallSound;
    public AudioClip victorySound;

    public AudioClip music;
    public Text txtCronometer;
    public Text txtScore;
    public Text txtTop;
    public bool onPlayMusic;
    public GameObject nosoundImg;
    public GameObject soundImg;
    public Image btnSound;
    public Text txtLevel;
    /// <summary>
    /// Records whether music was playing when the game-over dialog opened, so CloseGameOver can
    /// resume it.
    /// </summary>
    bool isMusic;

    public Text txtSearchServerStatus;
    public Canvas loadingImg;
    public Text alertDialogText;
    public Text txtFinalScore;
    public Text txtRecord;

    public GameObject userPrefab;
    public GameObject playbtnPrefab;


    public Text txtTurn;
    public Text txtPlayerName1;
    public Text txtPlayerName2;

    public Text txtChronometer1;
    public Text txtChronometer2;

    

    /// <summary>
    /// The first instance survives scene loads and opens the main menu. Any later copy destroys its
    /// own GameObject, so only one HUD exists.
    /// </summary>
    private void Start()
    {
       
        if (instance==null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
            currentMenu = 0;
            Time.timeScale = 1;
            OpenScreen(currentMenu);
            if (boardType == BoardType.BOARD_CANDY)
            {
                if (!PlayerPrefs.HasKey("record"))
                {
                    PlayerPrefs.SetInt("record",0);
                }
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    
    private void Update()
    {
      

        delay += Time.deltaTime;

        // Escape quits from screens 0 and 2 and returns to the main menu from screens 1 and 3. It
        // does nothing on the other screens.
        if (Input.GetKey("escape") && delay > 1.0f)
        {
            Time.timeScale = 1;
            switch (currentMenu)
            {
                case 0:
                    Application.Quit();
                    break;
                case 1:
                    OpenScreen(0);

                    delay = 0;
                    break;
                case 2:
                    Application.Quit();
                    delay = 0;
                    break;
                case 3:
                    OpenScreen(0);
                    delay = 0;
                    break;



                default:
                    break;
            }
        }


        // Setting timeScale to 0 also stops GameManager's clocks, because they subtract the scaled
        // Time.deltaTime.
        if (OnPause)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }



    }

    /// <summary>
    /// Every call unpauses the game and blanks both clock texts before switching. Each case turns
    /// on and off only the canvases it lists, so canvases from earlier screens that it does not
    /// list keep their state.
    /// </summary>
    public void OpenScreen(int _current)
    {
        OnPause = false;


        Time.timeScale = 1;
        txtChronometer1.text = string.Empty;
        txtChronometer2.text = string.Empty;
        switch (_current)
        {

            //Main Menu 
            case 0:
                Screen.orientation = ScreenOrientation.Portrait;

                currentMenu = _current;
                pMainMenu.enabled = true;
                pOptions.enabled = false;
                pChooseGun.enabled = false;
                lobbyRoom.enabled = false;
                break;

            //Gun 
            case 1:
                Screen.orientation = ScreenOrientation.Portrait;
                
                currentMenu = _current;
                pMainMenu.enabled = false;
                hudCredits.enabled = false;
                hudHelp.enabled = false;
                gameCanvas.enabled = false;
                pChooseGun.enabled = true;
                break;

            // Leaves currentMenu and every canvas unchanged and only does the shared unpause and
            // clock clearing.
            case 2:
               

                break;

            //Options Menu 
            case 3:
                Screen.orientation = ScreenOrientation.Portrait;

                currentMenu = _current;
                pMainMenu.enabled = false;
                pOptions.enabled = true;
                hudCredits.enabled = false;
                controlls.enabled = false;
                break;

            //Credits
            case 4:
                Screen.orientation = ScreenOrientation.Portrait;

                currentMenu = _current;
                pMainMenu.enabled = false;
                pOptions.enabled = false;

                hudCredits.enabled = true;
                controlls.enabled = false;
                break;

            //Help
            case 5:
                Screen.orientation = ScreenOrientation.Portrait;

                currentMenu = _current;
                pMainMenu.enabled = false;
                pOptions.enabled = false;


                hudCredits.enabled = false;
                controlls.enabled = true;
                break;

            //Lobby
            case 6:
                Screen.orientation = ScreenOrientation.Portrait;

                // Clearing these flags stops GameManager.Update from ticking either clock while
                // the lobby is shown.
                GameManager.instance.onCronometer = false;
                GameManager.instance.onStartGame = false;
                currentMenu = _current;
                gameCanvas.enabled = false;
                pMainMenu.enabled = false;
                lobbyRoom.enabled = true;
                break;
        }

    }

    public void AddProduct(string _product)
    {
        // Saves the product name as both the key and the value.
        PlayerPrefs.SetString(_product, _product);
    }


    public void ShowGameOver(string _result,string _message)
    {
        isMusic = false;
        // Stopping the music first matters because PlayAudio skips any clip while the shared
        // AudioSource is playing. Without it the result sound would not play over the music.
        if (onPlayMusic)
        {
            isMusic = true;
            StopMusic();
        }
        
        alertGameOverDialog.enabled = true;
        // Slides the dialog to the destination over one second on both axes.
        alertGameOverDialog.GetComponent<RectTransform>().DOMoveX(gameOverDestination.position.x, 1.0f);
        alertGameOverDialog.GetComponent<RectTransform>().DOMoveY(gameOverDestination.position.y, 1.0f);

        txtChronometer1.text = string.Empty;
        txtChronometer2.text = string.Empty;
        // Clearing both flags ends the countdowns. This is also why RunCronometer1's timeout fires
        // only once.
        GameManager.instance.onCronometer = false;
     
        GameManager.instance.onStartGame = false;



        // Only the exact, case-sensitive string "victory" plays the victory sound, and any other
        // result plays the fall sound.
        if (_result.Equals("victory"))
        {
       
            alertGameOverText.text = _message;
            PlayAudio(victorySound);
        }
        else
        {
         
            alertGameOverText.text = _message;
            PlayAudio(fallSound);
        }

      
    }

    /// <summary>
    /// Hides the dialog at once, while the slide back to the origin runs over one second.
    /// </summary>
    public void CloseGameOver()
    {
        alertGameOverDialog.enabled = false;
        alertGameOverDialog.GetComponent<RectTransform>().DOMoveX(gameOverOrigin.position.x, 1.0f);
        alertGameOverDialog.GetComponent<RectTransform>().DOMoveY(gameOverOrigin.position.y, 1.0f);

        if (isMusic)
        {
            PlayMusic();
        }

        // ProccessBack returns to the lobby only on a chess board.
        GameManager.instance.ProccessBack();
    }

    /// <summary>
    /// Tells the opponent first and then takes the same path back to the lobby as closing the
    /// game-over dialog.
    /// </summary>
    public void Giveup()
    {
        NetworkManager2.instance.EmitGiveUp();
        GameManager.instance.ProccessBack();
    }


    /// <summary>
    /// Drops the clip, without queueing it, if the shared source is playing anything, music
    /// included, or if sound is muted.
    /// </summary>
    public void PlayAudio(AudioClip _audioclip)
    {
        if (!GetComponent<AudioSource>().isPlaying && !GameManager.instance.noSound)
        {
            GetComponent<AudioSource>().PlayOneShot(_audioclip);
        }
    }


    /// <summary>
    /// Toggles music, and does nothing while muted. The music plays with PlayOneShot, so it plays
    /// once and does not loop.
    /// </summary>
    public void PlayMusic()
    {
        if (!GameManager.instance.noSound)
        {
            onPlayMusic = !onPlayMusic;
            if (onPlayMusic)
            {
                GetComponent<AudioSource>().PlayOneShot(music);
            }
            else
            {
                GetComponent<AudioSource>().Stop();
            }
        }
    }

    public void StopMusic()
    {
        onPlayMusic = false;
        GetComponent<AudioSource>().Stop();
    }

    /// <summary>
    /// Unlike StopMusic, this leaves onPlayMusic unchanged. After it, the next PlayMusic call
    /// toggles the flag off and does not start music.
    /// </summary>
    public void StopAudio()
    {
        GetComponent<AudioSource>().Stop();
    }  

    public void ShowHudCredits()
    {
        hudCredits.enabled = true;
    }


    public void ClosehudCredits()
    {
        hudCredits.enabled = false;
    }


    public void ShowAlertDialog(string _message)
    {
        alertDialogText.text = _message;
        alertDialogText.enabled = true;

        // Each call starts its own four-second timer and stops the earlier one, so that one cannot
        // clear the newer message early.
        StopAllCoroutines();
        StartCoroutine(CloseAlertDialog());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the alert stays up while the game is paused.
    /// </summary>
    IEnumerator CloseAlertDialog()
    {

        yield return new WaitForSeconds(4.0f);
        alertDialogText.text = string.Empty;
        alertDialogText.enabled = false;
    }

    public void ShowLoadingImg()
    {
        loadingImg.enabled = true;
    }

    public void CloseLoadingImg()
    {
        loadingImg.enabled = false;
    }

  

    public void UpdateKills()
    {
        // Saves the current score under "score", replacing any value stored before.
        PlayerPrefs.SetInt("score",GameManager.instance.score);
       
    }

    public void Record()
    {
        // Writes only a strictly higher score, so a tie keeps the stored record. A missing key
        // reads as 0.
        if (GameManager.instance.score > PlayerPrefs.GetInt("record"))
        {
            PlayerPrefs.SetInt("record", GameManager.instance.score);

        }
    }
}
