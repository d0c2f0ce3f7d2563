/*
 * Runs a data-driven menu system: an array of Menu entries, each holding plain graphics and
 * buttons placed by screen fractions, is shown one at a time, and atMenu names the current entry.
 * Start opens entry 0, and StartMenu lays out and resets an entry. OnGUI draws the entry with any
 * full-screen fades on top, and each Update sends input through Move and PressButton into
 * DoAction. DoAction applies a button's setting, then opens the first entry whose menuType matches
 * the button's gotoMenu; when none matches, it treats that type as a command such as loading a
 * scene or quitting. Buttons may also fire on their own after a delay, through coroutines that
 * StartMenu starts and later cancels.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One textured element placed by InitRect; rect holds the result of the last InitRect call and
/// does not update by itself when the screen size or the other fields change.
/// </summary>
[Serializable]
public class MenuGraphic
{
    public Texture tex;
    public Vector2 onScreenPos;
    public Vector2 OffsetFromPos;
    public bool stretchToScreen;
    /// <summary>
    /// Multiplies the texture's pixel size, both for the drawn size and for the centring offset.
    /// </summary>
    public float scale = 1f;

    [HideInInspector]
    public Rect rect = new Rect();

    /// <summary>
    /// Fills rect with a top-left origin: onScreenPos is the fraction of the screen where the
    /// texture's centre goes, and OffsetFromPos then shifts it in pixels. Example: a 1920x1080
    /// screen, onScreenPos (0.5, 0.5), a 200x100 texture, scale 1 and no offset give x = 960 - 100
    /// = 860 and y = 540 - 50 = 490, so rect (860, 490, 200, 100).
    /// </summary>
    public void InitRect()
    {
        // The stretched path ignores tex, scale and both positions; only the other path reads
        // tex.width and tex.height.
        if (this.stretchToScreen)
        {
            this.rect = new Rect(0f, 0f, Screen.width, Screen.height);
        }
        else
        {
            this.rect = new Rect(Screen.width * this.onScreenPos.x - this.tex.width * this.scale * 0.5f + this.OffsetFromPos.x, Screen.height * this.onScreenPos.y - this.tex.height * this.scale * 0.5f + this.OffsetFromPos.y, this.tex.width * this.scale, this.tex.height * this.scale);
        }
    }
}

public class MenuScript : MonoBehaviour
{
    /// <summary>
    /// Entry 0 is the one opened at Start, so the array must not be empty; the order also decides
    /// which entry wins when two share a menuType.
    /// </summary>
    public Menu[] menu = new Menu[0];
    public bool makeSound;
    /// <summary>
    /// Index into the current entry's mb of the last button chosen by SetSelectedOption; it keeps
    /// its value after NoSelectedOption clears every highlight, which is why UpdateMenu also checks
    /// OptionSelected.
    /// </summary>
    protected int selectedOption;
    /// <summary>
    /// Index into menu of the entry being drawn and driven by input; only StartMenu changes it.
    /// </summary>
    protected int atMenu;
    /// <summary>
    /// Fade overlay objects of the current entry, advanced and drawn in OnGUI and destroyed when
    /// the next entry starts.
    /// </summary>
    private GameObject[] fades = new GameObject[0];
    /// <summary>
    /// Mouse position from the previous Move, so hover selection reacts only when the pointer
    /// actually moves.
    /// </summary>
    private Vector2 preMouse = new Vector2();
    /// <summary>
    /// False until the first SetSelectedOption call after each StartMenu, so the automatic
    /// selection of button 0 plays no sound.
    /// </summary>
    private bool firstSelectDone;
    public GameObject screenFadeObjectPrefab;

    private void Start()
    {
        // Seeding preMouse here keeps the first Move from treating the current cursor position as
        // a movement.
        this.preMouse = Input.mousePosition;

        // Entry 0 of type SPLASHSCREEN1 opens after one second; any other type opens at once.
        if (this.menu[0].menuType == MenuType.SPLASHSCREEN1)
        {
            base.StartCoroutine(this.StartMenuAfter(0, 1f));
        }
        else
        {
            this.StartMenu(0);
        }
    }

    private IEnumerator StartMenuAfter(int num, float t)
    {
        yield return new WaitForSeconds(t);
        this.StartMenu(num);
    }

    /// <summary>
    /// Makes entry num current: it lays out its graphics and buttons, sets up delayed activations,
    /// fades and toggle states, then selects button 0. The entry needs at least one button, because
    /// SetSelectedOption(0) indexes mb[0].
    /// </summary>
    private void StartMenu(int num)
    {
        // Reapplies the saved music mute on every menu change.
        if (GameHandler.Instance.muteMusic)
        {
            MusicHandlerScript.Instance.MuteMusic(true);
        }
        this.firstSelectDone = false;

        // Cancels activations and rising fades scheduled for the previous entry, so none of them
        // can fire into this one; this must come before the loop below, which schedules the new
        // ones.
        base.StopAllCoroutines();
        foreach (GameObject x in this.fades)
        {
            UnityEngine.Object.Destroy(x);
        }

        this.fades = new GameObject[0];

        for (int i = 0; i < this.menu[num].mb.Length; i++)
        {
            this.menu[num].mb[i].InitRect();

            // A positive activateAfter makes the button act by itself that many seconds after the
            // entry opens, as if pressed.
            if (this.menu[num].mb[i].activateAfter > 0f)
            {
                base.StartCoroutine(this.ActivateButton(num, i, this.menu[num].mb[i].activateAfter));
            }

            // A fading button adds a full-screen overlay that starts at alpha 1 and fades down. If
            // the button also auto-activates, a second overlay rising to alpha 1 is scheduled
            // fadeTime seconds early, so it is fully up when the action fires. Example:
            // activateAfter 3 and fadeTime 1 start the rising overlay at 2 seconds and fire the
            // button at 3.
            if (this.menu[num].mb[i].fades)
            {
                MenuFadeScript fade = ((GameObject)UnityEngine.Object.Instantiate(this.screenFadeObjectPrefab)).GetComponent<MenuFadeScript>();
                fade.fadeOut = true;
                fade.alphaFadeValue = 1f;
                ArrayUtilities.AddToGameObjectArray(fade.gameObject, ref this.fades);

                if (this.menu[num].mb[i].activateAfter > 0f)
                {
                    base.StartCoroutine(this.CreateFadeOut(this.menu[num].mb[i].activateAfter - fade.fadeTime));
                }
            }

            // Toggle state is seeded from settings. SET_CONTROL toggles are always set, and sound
            // and music toggles are set only when the matching mute flag is on. In every other
            // case toggled keeps the value it already held.
            if (this.menu[num].mb[i].isToggle)
            {
                if (this.menu[num].mb[i].actionType == ActionType.SET_CONTROL)
                {
                    this.menu[num].mb[i].toggled = true;
                }
                else if (this.menu[num].mb[i].actionType == ActionType.SET_SOUND)
                {
                    if (GameHandler.Instance.muteSounds)
                    {
                        this.menu[num].mb[i].toggled = true;
                    }
                }
                else if (this.menu[num].mb[i].actionType == ActionType.SET_MUSIC)
                {
                    if (GameHandler.Instance.muteMusic)
                    {
                        this.menu[num].mb[i].toggled = true;
                    }
                }
            }
        }

        for (int j = 0; j < this.menu[num].mg.Length; j++)
        {
            this.menu[num].mg[j].InitRect();
        }

        // SetSelectedOption indexes the entry through atMenu, so atMenu must be set first.
        this.atMenu = num;
        this.SetSelectedOption(0);
    }

    /// <summary>
    /// Fires a button's action by itself after a delay; StartMenu starts it, and the next StartMenu
    /// cancels it through StopAllCoroutines.
    /// </summary>
    private IEnumerator ActivateButton(int menuNum, int buttonNum, float after)
    {
        yield return new WaitForSeconds(after);
        this.DoAction(this.menu[menuNum].mb[buttonNum]);
    }

    /// <summary>
    /// Adds the rising overlay, which goes from alpha 0 up to 1, after the given delay and
    /// registers it in fades so OnGUI advances it.
    /// </summary>
    private IEnumerator CreateFadeOut(float after)
    {
        yield return new WaitForSeconds(after);
        MenuFadeScript fade = ((GameObject)UnityEngine.Object.Instantiate(this.screenFadeObjectPrefab)).GetComponent<MenuFadeScript>();
        fade.fadeOut = false;
        fade.alphaFadeValue = 0f;
        ArrayUtilities.AddToGameObjectArray(fade.gameObject, ref this.fades);
    }

    /// <summary>
    /// Draws the current entry on each GUI event: graphics first, then buttons, then fade overlays
    /// on top of everything. A button picks its texture from its toggled flag and its buttonState,
    /// and a missing texture for that combination leaves the button undrawn.
    /// </summary>
    private void OnGUI()
    {
        for (int i = 0; i < this.menu[this.atMenu].mg.Length; i++)
        {
            if (this.menu[this.atMenu].mg[i].tex != null)
            {
                GUI.DrawTexture(this.menu[this.atMenu].mg[i].rect, this.menu[this.atMenu].mg[i].tex);
            }
        }
        
        for (int j = 0; j < this.menu[this.atMenu].mb.Length; j++)
        {
            if (!this.menu[this.atMenu].mb[j].toggled)
            {
                if (this.menu[this.atMenu].mb[j].buttonState == MenuButton.ButtonState.normal && this.menu[this.atMenu].mb[j].tex != null)
                {
                    GUI.DrawTexture(this.menu[this.atMenu].mb[j].rect, this.menu[this.atMenu].mb[j].tex);
                }

                if (this.menu[this.atMenu].mb[j].buttonState == MenuButton.ButtonState.selected && this.menu[this.atMenu].mb[j].texSelected != null)
                {
                    GUI.DrawTexture(this.menu[this.atMenu].mb[j].rect, this.menu[this.atMenu].mb[j].texSelected);
                }
            }
            else
            {
                if (this.menu[this.atMenu].mb[j].buttonState == MenuButton.ButtonState.normal && this.menu[this.atMenu].mb[j].texToggled != null)
                {
                    GUI.DrawTexture(this.menu[this.atMenu].mb[j].rect, this.menu[this.atMenu].mb[j].texToggled);
                }

                if (this.menu[this.atMenu].mb[j].buttonState == MenuButton.ButtonState.selected && this.menu[this.atMenu].mb[j].texSelectedToggled != null)
                {
                    GUI.DrawTexture(this.menu[this.atMenu].mb[j].rect, this.menu[this.atMenu].mb[j].texSelectedToggled);
                }
            }
        }

        // Fades advance only on Repaint events, because OnGUI also runs for layout and input
        // events and would otherwise step the alpha several times per frame.
        if (this.fades.Length <= 0 || Event.current.type != EventType.Repaint)
        {
            return;
        }

        Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);

        foreach (GameObject gameObject in this.fades)
        {
            MenuFadeScript fade = gameObject.GetComponent<MenuFadeScript>();

            // Alpha moves by deltaTime / fadeTime per repaint and is clamped to 0..1. Example:
            // fadeTime 0.5 at 50 frames per second moves 0.02 / 0.5 = 0.04 per frame and finishes
            // in 25 frames. Time.deltaTime is scaled, so while Time.timeScale is 0 the fade stands
            // still.
            if (fade.fadeOut)
            {
                fade.alphaFadeValue = Mathf.Clamp01(fade.alphaFadeValue - Time.deltaTime / fade.fadeTime);
            }
            else
            {
                fade.alphaFadeValue = Mathf.Clamp01(fade.alphaFadeValue + Time.deltaTime / fade.fadeTime);
            }

            // Tints the overlay texture with the fade's current alpha.
            GUI.color = new Color(1f, 1f, 1f, fade.alphaFadeValue);
            GUI.DrawTexture(screenRect, fade.tex);
        }
    }

    /// <summary>
    /// Turns input into selection changes. Controllers 0 to 3 are polled in order, and the arrow
    /// keys are checked on each pass; the first direction found wins and ends the loop. Down takes
    /// priority over Up, and Left and Right are read only in level-select entries. The mouse is
    /// then checked only if it has moved since the last call.
    /// </summary>
    private void Move()
    {
        for (int i = 0; i < 4; i++)
        {
            if (!Controls.GetNewButton(i, Button.down) && !Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (Controls.GetNewButton(i, Button.up) || Input.GetKeyDown(KeyCode.UpArrow))
                {
                    this.MoveSelectedOption(MainDirection.UP);
                    break;
                }

                if (this.menu[this.atMenu].levelSelect)
                {
                    if (Controls.GetNewButton(i, Button.right) || Input.GetKeyDown(KeyCode.RightArrow))
                    {
                        this.MoveSelectedOption(MainDirection.RIGHT);
                        break;
                    }
                    if (Controls.GetNewButton(i, Button.left) || Input.GetKeyDown(KeyCode.LeftArrow))
                    {
                        this.MoveSelectedOption(MainDirection.LEFT);
                        break;
                    }
                }
            }
            else
            {
                this.MoveSelectedOption(MainDirection.DOWN);
                break;
            }
        }
        // Input.mousePosition has a bottom-left origin while button rects are top-left, so y is
        // flipped with |y - Screen.height|; on a 1080-pixel-high screen, a mouse y of 1000 tests y
        // 80. The first button under the pointer is selected. A button that held the old pointer
        // position, if reached before a hit, clears all highlights, so moving off a button
        // deselects it.
        if (this.preMouse != (Vector2)Input.mousePosition)
        {
            for (int i = 0; i < this.menu[this.atMenu].mb.Length; i++)
            {
                if (this.menu[this.atMenu].mb[i].rect.Contains(new Vector2(Input.mousePosition.x, Mathf.Abs(Input.mousePosition.y - Screen.height))))
                {
                    this.SetSelectedOption(i);
                    break;
                }
                else if (this.menu[this.atMenu].mb[i].rect.Contains(new Vector2(this.preMouse.x, Mathf.Abs(this.preMouse.y - Screen.height))))
                {
                    this.NoSelectedOption();
                }
            }
        }
        this.preMouse = Input.mousePosition;
    }

    /// <summary>
    /// Carries out a pressed or auto-fired button in three stages: refuse it with an error sound,
    /// apply its actionType, then navigate by gotoMenu. A refusal returns before the click sound
    /// and before any setting or navigation. The method is virtual, so a subclass can intercept
    /// some actions before falling back here.
    /// </summary>
    protected virtual void DoAction(MenuButton mb)
    {
        GameHandler instance = GameHandler.Instance;

        // In a level-select entry, any action containing "custom" is refused, and every other
        // action must parse as an integer equal to 1, 9, 16 or 22; int.Parse throws on text that
        // is not a number.
        if (this.menu[this.atMenu].levelSelect)
        {
            if (mb.action.Contains("custom"))
            {
                instance.PlayClip(Clip.ERROR);
                return;
            }

            if (int.Parse(mb.action) != 1 && int.Parse(mb.action) != 9 && int.Parse(mb.action) != 16 && int.Parse(mb.action) != 22)
            {
                instance.PlayClip(Clip.ERROR);
                return;
            }
        }

        if (this.makeSound)
        {
            instance.PlayClip(Clip.MENUCLICK);
        }

        // Copied so the new-game redirect below can change the target without altering the
        // button's configured gotoMenu.
        MenuType gotoMenu = mb.gotoMenu;
        // SET_CONTROL changes no setting here; its only effect is the navigation below.
        if (mb.actionType != ActionType.SET_CONTROL)
        {
            // Level and player-count buttons keep their numeric value in action, parsed with
            // int.Parse.
            if (mb.actionType == ActionType.SET_LEVEL_NUMBER)
            {
                instance.atLevel = int.Parse(mb.action);
            }
            else if (mb.actionType == ActionType.SET_PLAYER_AMOUNT)
            {
                instance.SetPlayersToSpawn(int.Parse(mb.action));
            }
            else if (mb.actionType == ActionType.SET_SOUND)
            {
                // For sound and music buttons, the string for the current toggle state decides:
                // actionToggled when toggled, action otherwise. "on" unmutes, and any other
                // string, null included, mutes. UpdateMenu flips toggled before calling here, so
                // the string for the new state is the one used.
                if (mb.toggled)
                {
                    if (mb.actionToggled == "on")
                    {
                        instance.MuteSounds(false);
                    }
                    else
                    {
                        instance.MuteSounds(true);
                    }
                }
                else if (mb.action == "on")
                {
                    instance.MuteSounds(false);
                }
                else
                {
                    instance.MuteSounds(true);
                }
            }
            else if (mb.actionType == ActionType.SET_MUSIC)
            {
                if (mb.toggled)
                {
                    if (mb.actionToggled == "on")
                    {
                        instance.MuteMusic(false);
                    }
                    else
                    {
                        instance.MuteMusic(true);
                    }
                }
                else if (mb.action == "on")
                {
                    instance.MuteMusic(false);
                }
                else
                {
                    instance.MuteMusic(true);
                }
            }
            else if (mb.actionType == ActionType.GOTO_SCENE)
            {
                // The menu object is destroyed here, but Destroy takes effect at the end of the
                // frame, so the navigation code after this chain still runs in this call.
                instance.SetGameState(GameState.MENU);
                instance.StartLoadScene(mb.action, GameState.MENU, 0f);
                instance.RemovePlayerBits();
                UnityEngine.Object.Destroy(base.gameObject);
            }
            else if (mb.actionType == ActionType.MAKE_NEWGAME)
            {
                instance.SetGameProgress(-2);
                PlayerPrefs.DeleteAll();
            }
            else if (mb.actionType == ActionType.SET_CUSTOM_LEVEL)
            {
                // The last character of action is read as a digit. Example: "custom3" checks
                // CustomLevelPlayable(3) and sets atLevel to 21, which START_BATTLE later turns
                // back into "battleArenaCustom3". A level that is not playable returns before
                // navigation.
                if (instance.CustomLevelPlayable(int.Parse(mb.action.Substring(mb.action.Length - 1))))
                {
                    instance.atLevel = 18 + int.Parse(mb.action.Substring(mb.action.Length - 1));
                }
                else
                {
                    instance.PlayClip(Clip.ERROR);
                    return;
                }
            }
        }
        // With progress at -2, the value MAKE_NEWGAME sets, the new-or-continue target is replaced
        // by player selection.
        if (gotoMenu == MenuType.NEWGAME_OR_CONTINUE && GameHandler.Instance.GetGameProgress() == -2)
        {
            gotoMenu = MenuType.SELECT_PLAYERS_ADVENTURE;
        }
        // Opens the first entry whose menuType equals the target; the type acts as a command in
        // the switch below only when no entry matches.
        for (int i = 0; i < this.menu.Length; i++)
        {
            if (this.menu[i].menuType == gotoMenu)
            {
                this.StartMenu(i);
                return;
            }
        }
        // Targets that start a mode load a scene through GameHandler and destroy this menu object.
        // PRE_ORDER, GREENLIGHT, NONE and any unlisted type do nothing, so the current entry stays
        // open.
        switch (gotoMenu)
        {
            case MenuType.START_ADVENTURE:
                instance.StartHub(GameHandler.Instance.GetGameProgress());
                UnityEngine.Object.Destroy(base.gameObject);
                return;
            case MenuType.START_BATTLE:
                UnityEngine.Object.Destroy(base.gameObject);
                MonoBehaviour.print((instance.atLevel - 18).ToString());
                // atLevel values of 18 and above select a battleArenaCustom scene by their offset
                // from 18; lower values select battleArena scenes by their own number.
                if (instance.atLevel >= 18)
                {
                    instance.StartLoadScene("battleArenaCustom" + (instance.atLevel - 18).ToString(), GameState.BATTLE_MATCH);
                }
                else
                {
                    instance.StartLoadScene("battleArena" + instance.atLevel.ToString(), GameState.BATTLE_MATCH);
                }
                return;
            case MenuType.START_TOURNAMENT:
                instance.StartLoadScene("TournamentLobby", GameState.TOURNAMENT_LOBBY, 0.1f);
                UnityEngine.Object.Destroy(base.gameObject);
                return;
            case MenuType.PRE_ORDER:
            case MenuType.GREENLIGHT:
            case MenuType.NONE:
                break;
            case MenuType.QUIT_GAME:
                Application.Quit();
                return;
            case MenuType.START_BATTLE_LOBBY:
                instance.StartLoadScene("BattleLobby", GameState.BATTLE_LOBBY, 0.1f);
                UnityEngine.Object.Destroy(base.gameObject);
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Highlights button num, resets every other button of the current entry to normal, and records
    /// num in selectedOption. The select sound plays only when makeSound is on, the button was not
    /// already highlighted, and this is not the first selection since StartMenu. num is not
    /// range-checked and must be a valid index into mb.
    /// </summary>
    private void SetSelectedOption(int num)
    {
        if (this.menu[this.atMenu].mb[num].buttonState != MenuButton.ButtonState.selected && this.makeSound)
        {
            if (this.firstSelectDone)
            {
                GameHandler.Instance.PlayClip(Clip.SELECT);
            }
        }
        this.selectedOption = num;
        this.menu[this.atMenu].mb[num].buttonState = MenuButton.ButtonState.selected;
        for (int i = 0; i < this.menu[this.atMenu].mb.Length; i++)
        {
            if (i != num)
            {
                this.menu[this.atMenu].mb[i].buttonState = MenuButton.ButtonState.normal;
            }
        }
        this.firstSelectDone = true;
    }

    /// <summary>
    /// Clears every highlight without touching selectedOption; OptionSelected is what later notices
    /// that nothing is chosen.
    /// </summary>
    private void NoSelectedOption()
    {
        for (int i = 0; i < this.menu[this.atMenu].mb.Length; i++)
        {
            this.menu[this.atMenu].mb[i].buttonState = MenuButton.ButtonState.normal;
        }
    }

    /// <summary>
    /// Steps the selection in one direction. In level-select entries, navigation treats buttons 0
    /// to 17 as three columns of six (0–5, 6–11, 12–17), with 18, 19 and 20 below those columns and
    /// the last button below all three. Elsewhere, Down and Up step through the list and wrap at
    /// both ends, and Left and Right do nothing.
    /// </summary>
    private void MoveSelectedOption(MainDirection dir)
    {
        if (this.menu[this.atMenu].levelSelect)
        {
            if (dir == MainDirection.DOWN)
            {
                // Down from the foot of a column goes to the button beneath it, from 18–20 it goes
                // to the last button, and from the last button it goes nowhere; otherwise it moves
                // one step down.
                if (this.selectedOption == 5)
                {
                    this.SetSelectedOption(18);
                    return;
                }

                if (this.selectedOption == 11)
                {
                    this.SetSelectedOption(19);
                    return;
                }

                if (this.selectedOption == 17)
                {
                    this.SetSelectedOption(20);
                    return;
                }

                if (this.selectedOption == this.menu[this.atMenu].mb.Length - 1)
                {
                    return;
                }

                if (this.selectedOption == 18 || this.selectedOption == 19 || this.selectedOption == 20)
                {
                    this.SetSelectedOption(this.menu[this.atMenu].mb.Length - 1);
                    return;
                }

                this.SetSelectedOption(this.selectedOption + 1);
                return;
            }
            else if (dir == MainDirection.UP)
            {
                if (this.selectedOption == 18)
                {
                    this.SetSelectedOption(5);
                    return;
                }

                if (this.selectedOption == 19)
                {
                    this.SetSelectedOption(11);
                    return;
                }

                if (this.selectedOption == 20)
                {
                    this.SetSelectedOption(17);
                    return;
                }

                // Up from the last button always goes to 19, and Up at the top of a column (0, 6
                // or 12) stays put.
                if (this.selectedOption == this.menu[this.atMenu].mb.Length - 1)
                {
                    this.SetSelectedOption(19);
                    return;
                }

                if (this.selectedOption == 0 || this.selectedOption == 6 || this.selectedOption == 12)
                {
                    return;
                }
                this.SetSelectedOption(this.selectedOption - 1);
                return;
            }
            else if (dir == MainDirection.RIGHT)
            {
                // Right cycles 18, 19, 20 and back to 18; in the grid it adds 6 and wraps from the
                // third column to the first. Example: 14 goes to 2, and 3 goes to 9.
                if (this.selectedOption == 18)
                {
                    this.SetSelectedOption(19);
                    return;
                }

                if (this.selectedOption == 19)
                {
                    this.SetSelectedOption(20);
                    return;
                }

                if (this.selectedOption == 20)
                {
                    this.SetSelectedOption(18);
                    return;
                }

                if (this.selectedOption == this.menu[this.atMenu].mb.Length - 1)
                {
                    return;
                }
                if (this.selectedOption > 11)
                {
                    this.SetSelectedOption(this.selectedOption - 12);
                    return;
                }
                this.SetSelectedOption(this.selectedOption + 6);
                return;
            }
            else if (dir == MainDirection.LEFT)
            {
                // Left mirrors Right: the row cycles 18, 20, 19 and back to 18, and in the grid it
                // subtracts 6 and wraps from the first column to the third. Example: 2 goes to 14,
                // and 9 goes to 3.
                if (this.selectedOption == 18)
                {
                    this.SetSelectedOption(20);
                    return;
                }

                if (this.selectedOption == 19)
                {
                    this.SetSelectedOption(18);
                    return;
                }

                if (this.selectedOption == 20)
                {
                    this.SetSelectedOption(19);
                    return;
                }

                if (this.selectedOption == this.menu[this.atMenu].mb.Length - 1)
                {
                    return;
                }

                if (this.selectedOption < 6)
                {
                    this.SetSelectedOption(this.selectedOption + 12);
                    return;
                }
                this.SetSelectedOption(this.selectedOption - 6);
                return;
            }
        }
        else
        {
            if (dir == MainDirection.DOWN)
            {
                // Down from the last button wraps to the first, and Up from the first wraps to the
                // last.
                if (this.selectedOption == this.menu[this.atMenu].mb.Length - 1)
                {
                    this.SetSelectedOption(0);
                    return;
                }
                this.SetSelectedOption(this.selectedOption + 1);
                return;
            }
            else if (dir == MainDirection.UP)
            {
                if (this.selectedOption == 0)
                {
                    this.SetSelectedOption(this.menu[this.atMenu].mb.Length - 1);
                    return;
                }
                this.SetSelectedOption(this.selectedOption - 1);
            }
        }
    }

    /// <summary>
    /// True when any button of the current entry is highlighted. It is false after
    /// NoSelectedOption, so a press then does nothing even though selectedOption still holds an
    /// index.
    /// </summary>
    private bool OptionSelected()
    {
        for (int i = 0; i < this.menu[this.atMenu].mb.Length; i++)
        {
            if (this.menu[this.atMenu].mb[i].buttonState == MenuButton.ButtonState.selected)
            {
                return true;
            }
        }
        return false;
    }

    private void Update()
    {
        this.UpdateMenu();
    }

    /// <summary>
    /// Runs one frame of menu input. Move comes first, so a mouse hover can change selectedOption
    /// before the press is read; a press then acts on the selected button. Toggle buttons flip
    /// toggled before DoAction, so DoAction sees the new state.
    /// </summary>
    protected void UpdateMenu()
    {
        this.Move();
        if (this.PressButton() && this.OptionSelected())
        {
            if (this.menu[this.atMenu].mb[this.selectedOption].isToggle)
            {
                if (this.menu[this.atMenu].mb[this.selectedOption].toggled)
                {
                    this.menu[this.atMenu].mb[this.selectedOption].toggled = false;
                    this.DoAction(this.menu[this.atMenu].mb[this.selectedOption]);
                    return;
                }
                this.menu[this.atMenu].mb[this.selectedOption].toggled = true;
                this.DoAction(this.menu[this.atMenu].mb[this.selectedOption]);
                return;
            }
            else
            {
                this.DoAction(this.menu[this.atMenu].mb[this.selectedOption]);
            }
        }
    }

    /// <summary>
    /// Reports a press this frame. A left click counts only if it lands on a button of the current
    /// entry, not necessarily the selected one. Jump or attack on any of the four controllers, or
    /// Return, also counts.
    /// </summary>
    private bool PressButton()
    {
        if (Input.GetMouseButtonDown(0))
        {
            for (int i = 0; i < this.menu[this.atMenu].mb.Length; i++)
            {
                if (this.menu[this.atMenu].mb[i].rect.Contains(new Vector2(Input.mousePosition.x, Mathf.Abs(Input.mousePosition.y - Screen.height))))
                {
                    return true;
                }
            }
        }
        for (int i = 0; i < 4; i++)
        {
            if (Controls.GetNewButton(i, Button.jump) || Controls.GetNewButton(i, Button.attack))
            {
                return true;
            }
        }
        return Input.GetKeyDown(KeyCode.Return);
    }

    /// <summary>
    /// Chooses which setting DoAction applies; NONE and SET_CONTROL change no setting and leave
    /// only navigation.
    /// </summary>
    public enum ActionType
    {
        SET_PLAYER_AMOUNT,
        SET_LEVEL_NUMBER,
        SET_CONTROL,
        SET_SOUND,
        SET_MUSIC,
        NONE,
        GOTO_SCENE,
        MAKE_NEWGAME,
        SET_CUSTOM_LEVEL
    };

    /// <summary>
    /// Each value either identifies an entry in menu or, when no entry has that type, is a command
    /// handled by the switch in DoAction.
    /// </summary>
    public enum MenuType
    {
        MAIN,
        OPTIONS,
        SELECT_PLAYERS_ADVENTURE,
        SELECT_PLAYERS_FIGHT,
        SELECT_LEVEL_FIGHT,
        START_ADVENTURE,
        START_BATTLE,
        QUIT_GAME,
        PRE_ORDER,
        GREENLIGHT,
        NONE,
        NEWGAME_OR_CONTINUE,
        ARE_YOU_SURE_NEWGAME,
        SPLASHSCREEN1,
        SPLASHSCREEN2,
        SPLASHSCREEN3,
        SELECT_FIGHT_MODE,
        START_BATTLE_LOBBY,
        START_TOURNAMENT
    };

    /// <summary>
    /// Adds action data and three more textures to MenuGraphic; OnGUI draws tex, texSelected,
    /// texToggled or texSelectedToggled depending on toggled and buttonState.
    /// </summary>
    [Serializable]
    public class MenuButton : MenuGraphic
    {
        public Texture texSelected;
        [HideInInspector]
        public ButtonState buttonState;
        public string action;
        public string actionToggled;
        public ActionType actionType;
        /// <summary>
        /// Seconds after the entry opens at which the button fires by itself; a value of 0 or less
        /// disables this.
        /// </summary>
        public float activateAfter;
        public MenuType gotoMenu;
        public bool fades;
        public Texture texToggled;
        public Texture texSelectedToggled;
        public bool isToggle;
        public bool toggled;

        public enum ButtonState
        {
            normal,
            selected
        };
    }

    /// <summary>
    /// One screen of the menu. mg are drawn beneath mb, and levelSelect enables grid navigation,
    /// left and right input, and the level checks in DoAction.
    /// </summary>
    [Serializable]
    public class Menu
    {
        public MenuType menuType;
        public MenuGraphic[] mg = new MenuGraphic[0];
        public MenuButton[] mb = new MenuButton[0];
        public bool levelSelect;
    }
}
