/// <summary>
/// Friend presence: offline is 0, then hall, room and game are 1 to 3.
/// </summary>
public enum EnumFriendState
{
	EnumFriendState_off = 0,
	EnumFriendState_hall,
	EnumFriendState_Room,
	EnumFriendState_Game
}
