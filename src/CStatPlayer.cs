/*
 * Accumulates one player's match statistics and derives a 1 to 10 rating from goals, assists and
 * own goals.
 */
using UnityEngine;

[System.Serializable]
public class CStatPlayer {
public bool isPlaying = true;
	public ushort  goals;
	public ushort  assists;
	public ushort  kicks;
	public ushort  accurateKicks;
	public ushort  ballSteals;
	public ushort  ballLosses;
	public float  possessionTime;
	public float  distance;
	public float  time;
	public ushort  ballReceptions;
	public string  nick="";
	public string  countryCode="";
	public Team  team=Team.None;
	public bool  semiKickDone=true;
	public Vector2  prevPosition;
	public bool  prevPositionDone=false;
	public int  playerIndex=-1;
	public Texture  flagTexture;
	public int  possessionTimePercentage;
	public int  accurateKicksPercentage;
	public float  bestPoints;
	public double  accurateKickTime;
	public ushort  ownGoals;

	/// <summary>
	/// Base 6, plus 1.2 per goal and 0.8 per assist, minus 1 per own goal, clamped to 1..10. For
	/// example, 2 goals and 1 assist give 9.2, and 4 goals alone give 10.8, which is capped to 10.
	/// </summary>
	public float  GetMatchRating (){
		return Mathf.Clamp(6+goals*1.2f+assists*0.8f-ownGoals*1.0f,1,10);
	}
}
