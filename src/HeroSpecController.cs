/*
 * Moves a spectator camera rig that follows the ball. Each frame it fixes the yaw at -90 degrees
 * and copies the ball's x and z into this object's position, leaving y unchanged.
 */

using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.UI;

[Serializable]
public class HeroSpecController : MonoBehaviour {

    public float moveSpeed;
    public GameObject cameraObject;

    float v;
    float h;
    

    bool prevFollow;

    #region MonoBehavior functions

    /// <summary>
    /// Stores the camera's starting pitch and yaw in v and h, then calls SetGoalTransparent once
    /// for each first-argument value, both times with false.
    /// </summary>
    public void Start() {
        v = cameraObject.transform.eulerAngles.x;
        h = cameraObject.transform.eulerAngles.y;

        GameManager.instance.SetGoalTransparent(true, false);
        GameManager.instance.SetGoalTransparent(false, false);
    }

    public void Update() {
        Vector3 camEuler = this.transform.eulerAngles;
        int camAngle = -90;
        camEuler.y = camAngle;
        this.transform.eulerAngles = camEuler;

        // Position is left alone while there is no ball object; otherwise x and then z are copied
        // in two separate writes.
        if (GameManager.instance.ballObject) {
            Vector3 camPos = this.transform.position;
            camPos.x = GameManager.instance.ballObject.transform.position.x;
            this.transform.position = camPos;

            Vector3 camPos2 = this.transform.position;
            camPos2.z = GameManager.instance.ballObject.transform.position.z;
            this.transform.position = camPos2;
        }
    }

    #endregion

    public void GHOSTNAZWAAAAAAAA() {
    }

}
