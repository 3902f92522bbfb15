public struct HallResDataInfo
{
    /// <summary>
    /// Every field is a resource name string; a default struct leaves them all null.
    /// </summary>
    public string   strRoomItem;
    public string strShopPanel;
    public string strDailyTask;

    //tip
    public string strDailyTaskTips;

    //nlock pic unlock pic
    public string strIconLockPic;
    public string strIconUnLockPic;

    //star icon
    public string strIconStarBG;
    public string strIconStar;
    public string strIconStarFix;

    //----------------star award box----------------
    public string strStarBox;
   
}
