/// <summary>
/// Chooses what stays shown after a swipe: only the current item, the current item and its sides,
/// or all.
/// </summary>
public enum SwipeCompleteShowType
{
	OnlyCurrent,
	CurrentAndSides,
	All
};
