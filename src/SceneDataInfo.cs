/// <summary>
/// sceneID has the same int type as sceneID in roomInfoData.
/// </summary>
public struct SceneDataInfo
{
    /// <summary>
    /// 场景ID
    /// </summary>
    public int sceneID;

    /// <summary>
    /// 名字
    /// </summary>
    public string   name;

    /// <summary>
    /// 图标
    /// </summary>
    public string icon;

    /// <summary>
    /// 资源地址
    /// </summary>
    public string resourceAddr;
}
