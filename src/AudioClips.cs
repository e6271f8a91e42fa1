/// <summary>
/// Sound ids of RPC "U" (NetworkManager.U) that the server sends for shared events. They follow
/// AudioClipsLocal's ids; the senders use 3 (whistle), 4 (teleport), 5 to 8, and 9 and 10 come
/// after them.
/// </summary>
[System.Serializable]
public enum AudioClips
{
	Whistle = 3,
	Teleport = 4,
	WaterSplash = 5,
	Overtime = 6,
	WoodFenceHit = 7,
	WoodFloorHit = 8,
	JingleBells = 9,
	Cheer = 10
}
