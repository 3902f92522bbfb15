/*
 * Provides parameterless public methods for UI event hooks such as button clicks. Each one posts a
 * single fixed Wwise event with this GameObject as the emitter. Each event name has to match an
 * event in a sound bank that is loaded at the time of the call. The names follow the pattern
 * "Ui_Click_" plus the action, except the two SubMain events, which drop "Click".
 */
using UnityEngine;

public class ClickSound : MonoBehaviour {
    public void ClickSound_Common() {
        AkSoundEngine.PostEvent("Ui_Click_Common", gameObject);
    }

    public void ClickSound_Login() {
        AkSoundEngine.PostEvent("Ui_Click_Login", gameObject);
    }

    public void ClickSound_Switch() {
        AkSoundEngine.PostEvent("Ui_Click_Switch", gameObject);
    }

    public void ClickSound_Arrow_Up() {
        AkSoundEngine.PostEvent("Ui_Click_Arrow_Up", gameObject);
    }

    public void ClickSound_Arrow_Down() {
        AkSoundEngine.PostEvent("Ui_Click_Arrow_Down", gameObject);
    }

    public void ClickSound_SpaceOn() {
        AkSoundEngine.PostEvent("Ui_Click_SpaceOn", gameObject);
    }

    public void ClickSound_SpaceOff() {
        AkSoundEngine.PostEvent("Ui_Click_SpaceOff", gameObject);
    }

    public void ClickSound_GameStart() {
        AkSoundEngine.PostEvent("Ui_Click_GameStart", gameObject);
    }

    public void ClickSound_Cancel() {
        AkSoundEngine.PostEvent("Ui_Click_Cancel", gameObject);
    }

    public void ClickSound_Confirm() {
        AkSoundEngine.PostEvent("Ui_Click_Confirm", gameObject);
    }

    public void ClickSound_Refresh() {
        AkSoundEngine.PostEvent("Ui_Click_Refresh", gameObject);
    }

    public void ClickSound_SelectTeam() {
        AkSoundEngine.PostEvent("Ui_Click_SelectTeam", gameObject);
    }

    /// <summary>
    /// This name and the one in ClickSound_SubMain_Open have no "Click_" part, unlike the others.
    /// </summary>
    public void ClickSound_SubMain_Close() {
        AkSoundEngine.PostEvent("Ui_SubMain_Close", gameObject);
    }

    public void ClickSound_SubMain_Open() {
        AkSoundEngine.PostEvent("Ui_SubMain_Open", gameObject);
    }

    public void ClickSound_WeaponSwitch() {
        AkSoundEngine.PostEvent("Ui_Click_WeaponSwitch", gameObject);
    }
}
