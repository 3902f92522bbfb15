using UnityEngine;
using System;

// Flags for jobs <AkTypes.h> //
public enum AkMeteringFlags
{
	// flags to enable metering
	AK_NoMetering					= 0x00,
	/// <summary>
	/// Each flag is a single bit, so flags combine with a bitwise OR; for example Peak plus RMS
	/// gives 0x05. The value 0x08 is not used.
	/// </summary>
	AK_EnableBusMeter_Peak			= 0x01,
	AK_EnableBusMeter_TruePeak		= 0x02,
	AK_EnableBusMeter_RMS			= 0x04, 	// RMS Envelope
	AK_EnableBusMeter_KPower		= 0x10, 	// K-Weighted Power
}

// Types for Node/Bus <AkTypes.h> //
public enum AkNodeType
{
	AkNodeType_Default	= 0, 	// Actor-mixer.
	AkNodeType_Bus		= 1 	// Audio Bus.
};

public enum AkPannerType
{
	Ak2D = 0,
	Ak3D = 1
};

public enum AkPanningRule
{
	AkPanningRule_Speakers = 0,
	AkPanningRule_Headphones = 1
};

public enum AkPositionSourceType
{
	AkUserDef = 0,
	AkGameDef = 1
};

public enum AkUnsupportedCallbackType : int
{
	// AK internal sound engine errors.
	AK_SpeakerVolumeMatrix          = 0x0010,
	
	// MusicEngine
	AK_MusicSyncAll                 = 0x07F00,
	
	// Callbacks
	AK_CallbackBits					= 0x000FFFFF,	// Merge of above callback flags.
	
	/// <summary>
	/// These feature flags start at bit 20, just above the AK_CallbackBits mask, so masking with
	/// 0x000FFFFF leaves them out.
	/// </summary>
	AK_EnableGetSourcePlayPosition	= 0x00100000,	// Enable GetSourcePlayPosition() feature
	AK_EnableGetMusicPlayPosition	= 0x00200000,	// Enable GetSourcePlayPosition() feature for music playing nodes
	AK_EnableGetSourceStreamBuffering	= 0x00400000,	// Enable GetSourceStreamBuffering() feature
	
	// Monitor notifications
	AK_Monitoring					= 0x20000000,	// Enable Error and Warning monitoring. (optional for monitoring build configurations)
	AK_Bank                         = 0x40000000,   // Enable bank load / unload notifications. (optional for monitoring build configurations)
	AK_AudioInterruption            = 0x22000000,   // Audio Interruption on pc platforms (Wasapi only) (optional for monitoring build configurations)
};
