/*
 * Clears the color buffer, but not depth, to black each time the component is enabled.
 */
using UnityEngine;

public class OpenGLClear : MonoBehaviour
{
    void OnEnable()
    {
        clear();
    }

    void clear()
    {
        GL.Clear(false, true,Color.black);
    }
}
