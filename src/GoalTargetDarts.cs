/*
 * On the host, when the match ball (not an extra ball) enters this target, stores the target's
 * dartsScore on GameManager and then starts OnGoalScored for the team opposite the target's colour;
 * Start clears isGoalMini.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
	
[Serializable]
public class GoalTargetDarts : MonoBehaviour
{
	public bool redTarget;
	
	public int dartsScore;
	
	public GoalTargetDarts()
	{
	}
	public virtual void Start()
	{
		if (GameManager.instance)
		{
			GameManager.instance.isGoalMini = false;
		}
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if (!Network.isClient)
		{
			if (other.gameObject == GameManager.instance.ballObject)
			{
				GameManager.instance.dartsScore = dartsScore;
				if (redTarget)
				{
					if (!Network.isClient)
					{
						StartCoroutine(GameManager.instance.OnGoalScored(Team.Blue));
					}
				}
				else if (!Network.isClient)
				{
					StartCoroutine(GameManager.instance.OnGoalScored(Team.Red));
				}
			}
		}
	}
	
	public virtual void Main()
	{
	}
}
