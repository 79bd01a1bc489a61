/*
 * Shows this scene for two seconds, then loads the Menu level.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinScene : MonoBehaviour {

    void Start() {
        Invoke("GotoMenu", 2);
    }

    void GotoMenu() {
        Application.LoadLevel("Menu");
    }
}
