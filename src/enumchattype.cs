/// <summary>
/// Chat channels; EnumChatType_World shares value 3 with EnumChatType_Game, so the two compare
/// equal.
/// </summary>
public enum EnumChatType
{
	EnumChatType_p2p = 0,
	EnumChatType_Hall,
	EnumChatType_Room,
	EnumChatType_Game,
	EnumChatType_Team,
	EnumChatType_World = EnumChatType_Game,
}
