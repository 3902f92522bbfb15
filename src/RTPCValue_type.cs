public enum RTPCValue_type		///< Indicates the 'from' value for Game Parameter transitions.
{
    /// <summary>
    /// Implicit numbering: Default 0, Global 1, GameObject 2, Unavailable 3; reordering changes
    /// those numbers.
    /// </summary>
    RTPCValue_Default,			///< Global Game Parameter Default value for the associated RTPC. 
    RTPCValue_Global,			///< The current value of the Game Parameter with respect to @ref AK::SoundEngine::SetRTPCValue(AkRtpcID, AkRtpcValue, AkGameObjectID) is used.
    RTPCValue_GameObject,	///< The current value of the Game Parameter with respect to the passed Game Object is used.
    RTPCValue_Unavailable	///< The transition will begin from the next value to be set for the specified Game Parameter.
}
