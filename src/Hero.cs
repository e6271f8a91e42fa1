/*
 * Each frame it pins the hero's yaw and shows circle2 while its player's fireStatus is set. On
 * touching the match ball, the host records the toucher's nick and touch stats and ends the
 * kickoff state, while every peer also applies speed limiting and knockback, both on first contact
 * and while contact lasts.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
	
[Serializable]
public class Hero : MonoBehaviour
{
	public GameObject heroModelObject;
	
	public GameObject circle2;
	
	public Hero()
	{
	}
	public virtual void Update()
	{
		Vector3 vector = transform.eulerAngles;
		vector.y = -90;
		transform.eulerAngles = vector;
		for (int i = 0; i < GameManager.instance.players.Length; i++)
		{
			if (GameManager.instance.players[i].exist)
			{
				if (GameManager.instance.players[i].@object == gameObject)
				{
					circle2.SetActive(GameManager.instance.players[i].fireStatus);
					break;
				}
			}
		}
	}
	
	public virtual void OnCollisionEnter(Collision collision)
	{
		if (!Network.isClient)
		{
			if (collision.gameObject == GameManager.instance.ballObject)
			{
				for (int i = 0; i < GameManager.instance.players.Length; i++)
				{
					if (GameManager.instance.players[i].@object == gameObject)
					{
						if (GameManager.instance.players[i].team == Team.Red)
						{
							GameManager.instance.lastTouchPlayerRedName = GameManager.instance.players[i].nick;
						}
						else if (GameManager.instance.players[i].team == Team.Blue)
						{
							GameManager.instance.lastTouchPlayerBlueName = GameManager.instance.players[i].nick;
						}
						// Only Red or Blue players get a ball touch counted in StatsManager; a
						// player on any other team breaks out without one.
						if (GameManager.instance.players[i].team != Team.Red)
						{
							if (!(GameManager.instance.players[i].team == Team.Blue))
							{
								break;
							}
						}
						StatsManager.instance.AddBallTouchPlayerIndex(i);
						break;
					}
				}
				// The first touch after a kickoff clears isAtCenter, sends the new value to other
				// peers through the "AA" RPC, hides the blocker and resyncs scores and time.
				if (GameManager.instance.isAtCenter)
				{
					GameManager.instance.isAtCenter = false;
					if (Network.isServer)
					{
						NetworkManager.instance.GetComponent<NetworkView>().RPC("AA", RPCMode.Others, GameManager.instance.isAtCenter);
					}
					if (GameManager.instance.blocker)
					{
						GameManager.instance.blocker.SetActiveRecursively(false);
					}
					GameManager.instance.SyncScores();
					GameManager.instance.SyncTime();
				}
			}
		}
		PlayerSpeedWithBallService(collision);
		KnockService(collision);
	}
	
	public virtual void OnCollisionStay(Collision collision)
	{
		PlayerSpeedWithBallService(collision);
		KnockService(collision);
	}
	
	public virtual void KnockService(Collision collision)
	{
		if (collision.gameObject == GameManager.instance.ballObject)
		{
			HeroController heroController = GetComponent("HeroController") as HeroController;
			if (!heroController)
			{
				return;
			}
			if (!(collision.contacts.Length > 0))
			{
				return;
			}
			Vector3 normal = collision.contacts[0].normal;
			Vector3 velocity = GetComponent<Rigidbody>().velocity;
			// Both vectors are unit length or zero, so the sum is longer than 1.5 only when the
			// contact normal and the hero's velocity are less than about 83 degrees apart; a
			// standing hero has zero velocity, the sum has length 1, and nothing is knocked.
			if (!((normal + velocity.normalized).magnitude <= 1.5f))
			{
				Vector3 relativeVelocity = collision.relativeVelocity;
				// Example: a relative speed of 10 gives a push of length 3 along the normal, with
				// sqrMagnitude 9.
				Vector3 vector = normal * relativeVelocity.magnitude * 0.3f;
				float sqrMagnitude = vector.sqrMagnitude;
				if (!(sqrMagnitude <= 0f))
				{
					float knockBackScale = 2f;
					float maxKnockBack = 3f;
					Vector3 scaledKnockBack = heroController.knockBack * knockBackScale;
					// The push replaces knockBack only when it is more than twice as long as the
					// current one; in the example, 9 times 2 is 18, over 3 squared, so knockBack
					// becomes the normal times 3.
					if (sqrMagnitude > scaledKnockBack.sqrMagnitude)
					{
						if (sqrMagnitude * knockBackScale <= maxKnockBack * maxKnockBack)
						{
							heroController.knockBack = vector * knockBackScale;
						}
						else
						{
							heroController.knockBack = vector.normalized * maxKnockBack;
						}
					}
					float maxBallSlowdown = 4f;
					// With a negative ball index, knockBack is still set but the ball is not
					// slowed.
					if (GameManager.instance.currentBallIndex < 0)
					{
						return;
					}
					// Pucks and other balls take the same steps: a push with sqrMagnitude 2 or
					// less leaves the ball alone, and a stronger one is subtracted from its
					// velocity, capped at length 4, so the example takes 3 units off.
					if (StaticVariables.balls[GameManager.instance.currentBallIndex] == "Puck" || StaticVariables.balls[GameManager.instance.currentBallIndex] == "Fire Puck")
					{
						if (sqrMagnitude <= 2f)
						{
							return;
						}
						if (sqrMagnitude > maxBallSlowdown * maxBallSlowdown)
						{
							GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity -= vector.normalized * maxBallSlowdown;
						}
						else
						{
							GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity -= vector;
						}
						return;
					}
					if (!(sqrMagnitude > 2f))
					{
						return;
					}
					if (sqrMagnitude > maxBallSlowdown * maxBallSlowdown)
					{
						GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity -= vector.normalized * maxBallSlowdown;
					}
					else
					{
						GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity -= vector;
					}
				}
			}
		}
	}
	
	public virtual void PlayerSpeedWithBallService(Collision collision)
	{
		if (collision.gameObject == GameManager.instance.ballObject)
		{
			// Direction to the ball on the ground plane and the hero's velocity direction; the
			// offset's z lands in y, so the check below compares the z parts of the two directions
			// to within 0.05.
			Vector3 normalized = (new Vector3(GameManager.instance.ballObject.transform.position.x, GameManager.instance.ballObject.transform.position.z) - new Vector3(gameObject.transform.position.x, gameObject.transform.position.z)).normalized;
			Vector3 normalized2 = GetComponent<Rigidbody>().velocity.normalized;
			if (GetComponent<Rigidbody>().velocity.magnitude > StaticVariables.playerSpeedWithBall)
			{
				HeroController heroController = GetComponent("HeroController") as HeroController;
				if (heroController)
				{
					if (Mathf.Abs(heroController.speedHorizontal) > StaticVariables.playerSpeedWithBall)
					{
						if (!(Mathf.Abs(normalized.y - normalized2.z) >= 0.05f))
						{
							// Example: with speedHorizontal 10 and a playerSpeedWithBall of 4, 10
							// times 0.22 is 2.2, which is raised back to 4; -10 becomes -4,
							// keeping its sign.
							heroController.speedHorizontal *= 0.22f;
							if (Mathf.Abs(heroController.speedHorizontal) < StaticVariables.playerSpeedWithBall)
							{
								heroController.speedHorizontal = StaticVariables.playerSpeedWithBall * ((!(heroController.speedHorizontal <= 0f)) ? 1 : (-1));
							}
						}
					}
				}
			}
		}
	}
	
	public virtual void Main()
	{
	}
}
