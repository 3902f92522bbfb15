/*
 * Holds one received voice chat message: sender ID and name, audio string, text content, and the
 * time left.
 */
using UnityEngine;

public struct AudioDataRecive
{
	public uint  senderID;
	public float leftTime;
	public string sender;
	public string audioStr;
	public string content;
}
