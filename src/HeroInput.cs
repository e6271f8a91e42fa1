/*
 * Reads keyboard and joystick input each frame. It hands HeroController a -1, 0 or 1 direction
 * plus ButtonState flags, and hands NetworkInputExchange simple flags. While stats, the menu or
 * chat are open, or the game lacks focus, all input is zeroed instead. After either branch it
 * copies held jump and fire into this player's CPlayer entry, found by index.
 */
using UnityEngine;

[System.Serializable]
public class HeroInput : MonoBehaviour {

[Header ("Odnośniki")]
public HeroController heroControllerScript;
public NetworkInputExchange networkInputExchange;

/// <summary>
/// True while the Horizontal button is held but the raw axis reads zero, as when both opposite keys
/// are held.
/// </summary>
[System.NonSerialized]
public bool bothHorizontal;
[System.NonSerialized]
public int newInputHorizontal = 0;

/// <summary>
/// Index into GameManager.players for this hero. It stays -1 until found and is retried each frame
/// until then.
/// </summary>
int _myPlayerIndex = -1;

public void Update(){
    if ((StatsManager.instance != null && StatsManager.instance.showStats == 1) || (GameManager.instance != null && (GameManager.instance.isMenuOpened || GameManager.instance.isGameChatOpened || !GameManager.instance.gameHasFocus))) {
        // in this situation don't let player do anything
        bothHorizontal = false;
        newInputHorizontal = 0;
        if (networkInputExchange != null) {
            networkInputExchange.inputHorizontal = 0;
            networkInputExchange.inputVertical = 0;
            networkInputExchange.inputJump = false;
            networkInputExchange.inputFire = false;
        }
        if (heroControllerScript != null) {
            heroControllerScript.inputHorizontal = 0;
            heroControllerScript.inputVertical = 0;
            heroControllerScript.inputJump = ButtonState.None;
            heroControllerScript.inputFire = ButtonState.None;
        }
    } else {
        #region Input

        float rawInputHorizontal = Input.GetAxisRaw("Horizontal");
        // When an opposite key joins a held one, the first fused frame flips the direction, so the
        // newest key wins. E.g. holding right (1) and then adding left gives -1 until a key is
        // released.
        bool fusedHorizontal = rawInputHorizontal == 0.0f && Input.GetButton("Horizontal");
        if (fusedHorizontal) {
            if (!bothHorizontal) {
                newInputHorizontal *= -1;
            }
            bothHorizontal = true;
        } else {
            bothHorizontal = false;
            if (rawInputHorizontal < 0) {
                newInputHorizontal = -1;
            } else if (rawInputHorizontal > 0) {
                newInputHorizontal = 1;
            } else {
                newInputHorizontal = 0;
            }
        }
        // Shoulder buttons 4 and 5 override the axis for left and right.
        if (Input.GetKey(KeyCode.JoystickButton4))
            newInputHorizontal = -1;
        else if (Input.GetKey(KeyCode.JoystickButton5))
            newInputHorizontal = 1;

        bool jumpDown = Input.GetButtonDown("Jump");
        bool jumpUp = Input.GetButtonUp("Jump");
        bool jumpPressed = Input.GetButton("Jump");

        bool kickDown = Input.GetButtonDown("Fire1") || Input.GetButtonDown("Fire2");
        bool kickUp = Input.GetButtonUp("Fire1") || Input.GetButtonUp("Fire2");
        bool kickPressed = Input.GetButton("Fire1") || Input.GetButton("Fire2");

        // Joystick button 0 also jumps and button 1 also kicks.
        jumpDown = jumpDown || Input.GetKeyDown(KeyCode.JoystickButton0);
        jumpUp = jumpUp || Input.GetKeyUp(KeyCode.JoystickButton0);
        jumpPressed = jumpPressed || Input.GetKey(KeyCode.JoystickButton0);

        kickDown = kickDown || Input.GetKeyDown(KeyCode.JoystickButton1);
        kickUp = kickUp || Input.GetKeyUp(KeyCode.JoystickButton1);
        kickPressed = kickPressed || Input.GetKey(KeyCode.JoystickButton1);

        // The exchange receives values only while input is active. This branch never clears them;
        // the blocked branch above does.
        if (networkInputExchange != null) {
            if (newInputHorizontal != 0) networkInputExchange.inputHorizontal = newInputHorizontal;
            if (jumpDown || jumpPressed) networkInputExchange.inputJump = true;
            if (kickDown || kickPressed) networkInputExchange.inputFire = true;
        }

        // Down, Up and Pressed are combined as flags, so one frame can carry Down together with
        // Pressed.
        if (heroControllerScript != null) {
            heroControllerScript.inputHorizontal = newInputHorizontal;
            ButtonState jumpState = ButtonState.None;
            if (jumpDown) jumpState |= ButtonState.Down;
            if (jumpUp) jumpState |= ButtonState.Up;
            if (jumpPressed) jumpState |= ButtonState.Pressed;
            heroControllerScript.inputJump = jumpState;
            ButtonState fireState = ButtonState.None;
            if (kickDown) fireState |= ButtonState.Down;
            if (kickUp) fireState |= ButtonState.Up;
            if (kickPressed) fireState |= ButtonState.Pressed;
            heroControllerScript.inputFire = fireState;
        }

        #endregion
    }

    // Runs after both branches, so blocked input also clears the CPlayer jump and fire status.
    if (heroControllerScript != null && GameManager.instance != null) {
        if (_myPlayerIndex == -1) {
            CachePlayerIndex();
        }
        if (_myPlayerIndex >= 0 && _myPlayerIndex < GameManager.instance.players.Length) {
            CPlayer player = GameManager.instance.players[_myPlayerIndex];
            if (player != null && player.exist) {
                bool jumpNow = (heroControllerScript.inputJump & (ButtonState.Down | ButtonState.Pressed)) > 0;
                bool kickNow = (heroControllerScript.inputFire & (ButtonState.Down | ButtonState.Pressed)) > 0;
                player.jumpStatus = jumpNow;
                player.fireStatus = kickNow;
            }
        }
    }
}

public void Awake(){
    if (heroControllerScript == null)
        heroControllerScript = GetComponent<HeroController>();

    if (networkInputExchange == null)
        networkInputExchange = GetComponent<NetworkInputExchange>();
}

public void Start() {
    CachePlayerIndex();
}

/// <summary>
/// Stores the first existing player entry that owns this game object, and leaves the index
/// unchanged when none matches.
/// </summary>
void CachePlayerIndex() {
    if (GameManager.instance != null && GameManager.instance.players != null) {
        for (int i = 0; i < GameManager.instance.players.Length; i++) {
            if (GameManager.instance.players[i].exist && GameManager.instance.players[i].@object == gameObject) {
                _myPlayerIndex = i;
                break;
            }
        }
    }
}

}
