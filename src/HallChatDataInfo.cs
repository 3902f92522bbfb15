public struct HallChatDataInfo
{
    /// <summary>
    /// Holds hall chat settings; the picture and prefab fields are resource names stored as
    /// strings.
    /// </summary>
    public float chatCD;
    public int   contextMax;

    //mic and keyBoard
    public string strTextInputPic;
    public string strVoiceInputPic;

    //friend item
    public string strFriendPerfab;

    //voiceTips item
    public string strVoiceTipsPerfab;

}
