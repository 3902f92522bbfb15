/*
 * Posts Wwise sound events for stage controls: angle buttons, power charging and two common
 * clicks, each with this GameObject as the emitter.
 */
using UnityEngine;

public class ClickSound_Stage : MonoBehaviour {
    //调整角度按钮
    public void FireAngel_Up() {
        AkSoundEngine.PostEvent("Ui_Angle_Up", gameObject);
    }

    public void FireAngel_Down() {
        AkSoundEngine.PostEvent("Ui_Angle_Down", gameObject);
    }

    /// <summary>
    /// Release handlers post the "_Stop" events that match the Up and Down press events, so a press
    /// and its release are meant to be wired as a pair.
    /// </summary>
    public void FireAngel_Up_Release() {
        AkSoundEngine.PostEvent("Ui_Angle_Up_Stop", gameObject);
    }

    public void FireAngel_Down_Release() {
        AkSoundEngine.PostEvent("Ui_Angle_Down_Stop", gameObject);
    }

    //调整力度
    public void Power_Click() {
        AkSoundEngine.PostEvent("Ui_Power_Click", gameObject);
    }

    public void Power_Release() {
        AkSoundEngine.PostEvent("Ui_Power_Release", gameObject);
    }

    public void ClickSound_Common() {
        AkSoundEngine.PostEvent("Ui_Click_Common", gameObject);
    }

    public void ClickSound_Cancel() {
        AkSoundEngine.PostEvent("Ui_Click_Cancel", gameObject);
    }
}
