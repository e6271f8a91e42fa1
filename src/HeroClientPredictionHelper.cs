/*
 * Each physics step copies the horizontal input and the jump and fire flags onto the linked
 * HeroController, turning true into ButtonState.Down and false into Up, so a held button reads
 * Down on every step; nothing happens while no controller is linked.
 */
using System;
using UnityEngine;
	
[Serializable]
public class HeroClientPredictionHelper : MonoBehaviour
{
	public HeroController heroControllerScript;
	
	[NonSerialized]
	public int inputHorizontal;
	
	[NonSerialized]
	public bool inputJumpBool;
	
	[NonSerialized]
	public bool inputFireBool;
	
	public HeroClientPredictionHelper()
	{
	}
	public virtual void FixedUpdate()
	{
		if ((bool)heroControllerScript)
		{
			heroControllerScript.inputHorizontal = inputHorizontal;
			if (inputFireBool)
			{
				heroControllerScript.inputFire = ButtonState.Down;
			}
			else
			{
				heroControllerScript.inputFire = ButtonState.Up;
			}
			if (inputJumpBool)
			{
				heroControllerScript.inputJump = ButtonState.Down;
			}
			else
			{
				heroControllerScript.inputJump = ButtonState.Up;
			}
		}
	}
	
	public virtual void Main()
	{
	}
}
