/// <summary>
/// Bottom bar buttons; BottomBtnType_max is 7, the count of the members before it.
/// </summary>
public enum BottomBtnType
{
    BottomBtnType_mail,
    BottomBtnType_score,
    BottomBtnType_rankPanel,
    BottomBtnType_main,

    BottomBtnType_store,
    BottomBtnType_daily,
    BottomBtnType_set,

    BottomBtnType_max
}
