/*
 * Holds the MenuGameState enum, which names the Main and Disconnected states.
 */
using UnityEngine;

public partial class MenuBallEffect
{
    public enum MenuGameState {
        Main,
        Disconnected,
    }
}
