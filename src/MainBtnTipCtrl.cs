/*
 * Shows a localized tip bubble for a main-screen button at a given horizontal position, and
 * destroys itself when its own button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * 功能：主界面按钮提示（玩家经验、积分、金币）
 */

public class MainBtnTipCtrl : MonoBehaviour
{
    /*
     *0--score
     *1--box
     *2--gold
     *3--diamond
     *默认--level
     */
    public MainBtnTipCtrl()
    {

    }

    void Start ()
    {
        this.GetComponent<Button>().onClick.AddListener(onBtnClose);
    }

    public void setTipsType(int iType, string args, float posX)
    {
        string strKey = string.Empty;

        switch (iType)
        {
            case 0:
                {
                    strKey = "Main.Score";
                    break;
                }
            case 1:
                {
                    // args matters only for type 1. Exactly "1" picks "Main.BoxFull"; null, empty
                    // or any other value picks "Main.Box".
                    if(!string.IsNullOrEmpty(args) &&
                       args == "1")
                    {
                        strKey = "Main.BoxFull";
                    }
                    else
                    {
                        strKey = "Main.Box";
                    }

                    break;
                }
            case 2:
                {
                    strKey = "Main.Gold";
                    break;
                }
            case 3:
                {
                    strKey = "Main.Diamond";
                    break;
                }
            default:
                {
                    strKey = "Main.LV";
                    break;
                }
        }

        Transform rt = transform.FindChild("img_bg");
        // Only x is replaced and y is kept, e.g. posX 120 moves the bubble to (120, y) in its
        // parent's local space.
        rt.localPosition = new Vector2(posX, rt.localPosition.y);

        transform.FindChild("img_bg/Text").GetComponent<Text>().text = LocalUtil.getText(strKey);
    }

    public void onBtnClose()
    {
        // The whole tip object is destroyed, so each tip needs a new instance.
        Destroy(this.gameObject);
    }
}
