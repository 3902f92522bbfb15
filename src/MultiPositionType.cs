public enum MultiPositionType
{
	/// <summary>
	/// Values 0 to 2 are reused by MultiPositionTypeLabel through int casts, so renumbering here
	/// also changes those labels.
	/// </summary>
	MultiPositionType_SingleSource = 0,						///< All events will be posted on the main audio object (specified object of the PostEvent call). The sound will thus somewhat follow the object around as it moves.
	MultiPositionType_MultiSources = 1,						///< Each event requires multiple positions; the event will be posted on as many audio objects as there are positions. The audio objects are created and destroyed internally. Wwise will silently ignore duplicates.
	MultiPositionType_MultiDirections = 2						///< Each event requires multiple positions; the event will be posted once on the main audio object (specified object of the PostEvent call), and then one ghost audio object will be used per direction, mirroring the position and orientation of the main audio object except for the direction. Internally, the "direction" = "position" - "position of the main game object". Ghost audio objects are created and destroyed whenever the number of directions changes.
}
