public enum DynamicSequenceType
{
    /// <summary>
    /// Values 0 and 1 are set explicitly; the choice trades CPU use against clicks at sample
    /// boundaries.
    /// </summary>
    DynamicSequenceType_SampleAccurate		= 0,		///< Samples that do not start or stop on a sample boundary will be resampled (more CPU usage, but remain sample-accurate).
    DynamicSequenceType_NormalTransition	= 1			///< Samples that do not start or stop on a sample boundary will be faded in or out (some amount of attack/release which can contain pops and sound like timing errors).
}
