public enum MultiPositionTypeLabel     // Label positions in the SpeakerPanner panel
{
	/// <summary>
	/// Each label takes its number from MultiPositionType, so the two enums stay in step.
	/// </summary>
	Simple_Mode	 = (int)MultiPositionType.MultiPositionType_SingleSource,
	Large_Mode	 = (int)MultiPositionType.MultiPositionType_MultiSources,
	MultiPosition_Mode = (int)MultiPositionType.MultiPositionType_MultiDirections,
}
