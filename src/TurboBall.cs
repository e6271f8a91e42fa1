/*
 * While this is the server or no disconnect message is set, keeps the ball at least ballSpeed fast
 * and hides the blocker. Any slower velocity is rescaled to exactly that speed in the same
 * direction. Start takes the rigidbody from GameManager's ball.
 */
using UnityEngine;

[System.Serializable]
public class TurboBall : MonoBehaviour {
	public Rigidbody ballRigidbody;
	public float ballSpeed = 10.0f;

	public void FixedUpdate() {
		if (Network.isServer || string.IsNullOrEmpty(GameManager.instance.disconnectedMessage)) {
			if (ballRigidbody != null) {
				Vector3 ballVelocity = ballRigidbody.velocity;

				if (ballVelocity.magnitude < ballSpeed) {
					// A stopped ball gets a random, mostly sideways direction, except on clients,
					// where it stays stopped.
					if (ballVelocity == Vector3.zero && !Network.isClient) { ballVelocity = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-0.3f, 0.3f)); }
					ballRigidbody.velocity = ballVelocity.normalized * ballSpeed;
				}
			}
			if (GameManager.instance.blocker != null && GameManager.instance.blocker.activeSelf) {
				GameManager.instance.blocker.SetActive(false);
			}
		}
	}

	public void Start() {
		if (GameManager.instance.ballObject != null) { ballRigidbody = GameManager.instance.ballObject.GetComponent<Rigidbody>(); }
	}
}
