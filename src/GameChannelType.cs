/// <summary>
/// Distribution channels, starting at 1, so zero matches no member.
/// </summary>
public enum GameChannelType
{
    AppStore = 1,
    GooglePlayer = 2
}
