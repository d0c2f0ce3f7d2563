/*
 * Pause-screen variant of the menu. It stops time itself only when activated as local, hands the
 * end of the pause back to the PauseScript that created it, and makes a "continue" button leave
 * the pause instead of taking the normal menu path.
 */
using UnityEngine;

public class PauseMenuScript : MenuScript
{
    private float savedTimeScale;
    private bool localPause;
    private PauseScript pauseObject;
    public void Activate(PauseScript pObject, bool local)
    {
        this.pauseObject = pObject;
        this.localPause = local;
        if (this.localPause)
        {
            this.savedTimeScale = Time.timeScale;
            Time.timeScale = 0f;

            MusicHandlerScript.Instance.MuteMusic(true);
        }
    }

    /// <summary>
    /// Restores time only if Activate saved it, lets PauseScript restore its own state, unmutes
    /// music unless it is muted globally, and removes the menu.
    /// </summary>
    public void Deactivate()
    {
        if (this.localPause)
        {
            Time.timeScale = this.savedTimeScale;
        }
        this.pauseObject.EndPause();

        if (!GameHandler.Instance.muteMusic) {
            MusicHandlerScript.Instance.MuteMusic(false);
        }

        Destroy(base.gameObject);
    }

    protected override void DoAction(MenuButton mb)
    {
        if (mb.action == "continue")
        {
            this.Deactivate();
            return;
        }
        base.DoAction(mb);
    }
}
