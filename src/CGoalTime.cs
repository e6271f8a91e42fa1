/*
 * One goal on the match timeline: the scorer's stat index and the match time in seconds.
 */
[System.Serializable]
public class CGoalTime
{
	public int index;
	public float time;
}
