/*
 * Awards a goal on the host when the match ball or any extra ball enters this trigger during the
 * StartMatch state, and on Start records on GameManager whether this goal is the mini variant.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
	
[Serializable]
public class Goal : MonoBehaviour
{
	public GameObject goalMetalObject;
	
	public bool isMini;
	
	[NonSerialized]
	public int volleyBallCounter;
	
	private double volleyballStayTimer;
	
	public Goal()
	{
	}
	public virtual void Start()
	{
		if (GameManager.instance)
		{
			if (isMini)
			{
				GameManager.instance.isGoalMini = true;
			}
			else
			{
				GameManager.instance.isGoalMini = false;
			}
		}
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if (GameManager.instance)
		{
			if (!Network.isClient)
			{
				if (GameManager.instance.realStadiumState == RealStadiumState.NormalPlay)
				{
					bool isBall = other.gameObject == GameManager.instance.ballObject;
					if (!isBall && GameManager.instance.extraBalls != null)
					{
						isBall = GameManager.instance.extraBalls.Contains(other.gameObject);
					}
					if (isBall)
					{
						// The point goes to the opposing team: a ball in the red goal scores for
						// Blue, one in the blue goal scores for Red, and a goal object matching
						// neither awards nothing.
						if (gameObject == GameManager.instance.goalRed)
						{
							StartCoroutine(GameManager.instance.OnGoalScored(Team.Blue));
							return;
						}
						if (gameObject == GameManager.instance.goalBlue)
						{
							StartCoroutine(GameManager.instance.OnGoalScored(Team.Red));
						}
					}
				}
			}
		}
	}
	
	public virtual void AAAAAAAAAAAOnTriggerStay(Collider other)
	{
	}
	
	public virtual void Main()
	{
	}
}
