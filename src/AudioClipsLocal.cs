/// <summary>
/// Sound ids 0 to 2 of RPC "U" (NetworkManager.U), sent for ball contacts: MetalHit sends 0,
/// HeroController's kick 1, FenceHit 2.
/// </summary>
[System.Serializable]
public enum AudioClipsLocal
{
	MetalHit = 0,
	BallKick = 1,
	FenceHit = 2
}
