/*
 * On start, opens StaticVariables.domain through OpenURLTop, then draws a notice naming the
 * official site on every GUI pass.
 */
using UnityEngine;
using System;

[Serializable]
public class Pirated : MonoBehaviour
{
	public GUISkin guiSkin;


	public virtual void Start()
	{

		StaticVariables.OpenURLTop(StaticVariables.domain);

	}

	public virtual void OnGUI()
	{

		GUI.skin = guiSkin;
		// The label spans the full width and is 50 pixels tall, ending at the vertical middle of
		// the screen.
		GUI.Label(new Rect(0, Screen.height * 0.5f - 50, Screen.width, 50), "You can play the game at: www.gamesite.example", "LabelTitle");

	}
}
