using UnityEngine;
using ProtoMsg;
using UnityEngine.UI;

/// <summary>
/// Panel with a test button whose handler does nothing.
/// </summary>
public class GamePanelCtrl : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Button btnTest = transform.FindChild("bt_test").GetComponent<Button>();
        btnTest.onClick.AddListener(onTestClick);

    }

    void onTestClick()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
