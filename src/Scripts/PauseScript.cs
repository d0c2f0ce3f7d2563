/*
 * Opens the pause menu and holds the paused game state. When no pause is running and the game
 * state allows one, Update watches for a pause press, spawns the pause menu prefab and calls
 * StartPause; the menu later calls EndPause. StartPause saves and zeroes the time scale, mutes
 * music and closes player input. EndPause undoes these steps and reopens input only for players
 * whose input was open before the pause.
 */
using UnityEngine;

public class PauseScript : MonoBehaviour
{
    public GameObject pauseMenuPrefab;
    [HideInInspector]
    public bool pauseActive;
    private GameHandler gameHandler;
    private bool[] playerInputsClosed;
    private float savedTimeScale;

    private void Start()
    {
        // The component removes its own object unless a GameHandler sits on the same object.
        if (!base.GetComponent<GameHandler>())
        {
            Destroy(base.gameObject);
            return;
        }
        this.gameHandler = GameHandler.Instance;
    }

    private void Update()
    {
        if (!this.pauseActive && this.PauseAbleState())
        {
            for (int i = 0; i < 4; i++)
            {
                // Escape and F1 are checked on every controller pass, so the keyboard works even
                // when no controller is pressed.
                if (Controls.GetNewButton(i, Button.pause) || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F1))
                {
                    PauseMenuScript pauseMenu = ((GameObject)Object.Instantiate(this.pauseMenuPrefab)).GetComponent<PauseMenuScript>();
                    if (pauseMenu)
                    {
                        // Passing false keeps the menu from stopping time itself, because
                        // StartPause does that below.
                        pauseMenu.Activate(this, false);
                    }
                    this.StartPause();
                    return;
                }
            }
        }
    }

    private bool PauseAbleState()
    {
        return this.gameHandler.gameState != GameState.NULL && this.gameHandler.gameState != GameState.BATTLE_CEREMONY && this.gameHandler.gameState != GameState.TOURNAMENT_CEREMONY;
    }

    /// <summary>
    /// Records which players already had closed input, then closes input for all of them, so
    /// PlayerInputOpen leaves those players closed. It must run before PlayerInputOpen, which reads
    /// the array allocated here.
    /// </summary>
    private void PlayerInputClose()
    {
        this.playerInputsClosed = new bool[this.gameHandler.GetAmountPlayers()];
        for (int i = 0; i < this.gameHandler.GetAmountPlayers(); i++)
        {
            if (this.gameHandler.GetPlayer(i))
            {
                ControlScript control = this.gameHandler.GetPlayer(i).GetComponent<ControlScript>();

                if (control.IsInputClosed())
                {
                    this.playerInputsClosed[i] = true;
                }

                control.CloseInput();
            }
        }
    }

    private void PlayerInputOpen()
    {
        for (int i = 0; i < this.gameHandler.GetAmountPlayers(); i++)
        {
            if (this.gameHandler.GetPlayer(i) && !this.playerInputsClosed[i])
            {
                this.gameHandler.GetPlayer(i).GetComponent<ControlScript>().OpenInput();
            }
        }
    }

    public void StartPause()
    {
        this.pauseActive = true;
        this.PlayerInputClose();
        // The previous time scale is saved before it is zeroed, so EndPause restores that exact
        // value rather than assuming 1.
        this.savedTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        MusicHandlerScript.Instance.MuteMusic(true);
    }

    public void EndPause()
    {
        Time.timeScale = this.savedTimeScale;

        if (!GameHandler.Instance.muteMusic) {
            MusicHandlerScript.Instance.MuteMusic(false);
        }

        this.pauseActive = false;
        this.PlayerInputOpen();
    }
}
