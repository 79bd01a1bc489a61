/*
 * Checks every half second whether a Zombie-tagged and a Ghost-tagged collider are both inside
 * this trigger and, if so, calls GameController.instance.WinLevel.
 */
using UnityEngine;
using System.Collections;

public class WinZone : MonoBehaviour {

    private bool zombieIn;
    private bool GhostIn;

    void Start() {
        StartCoroutine(CheckForWin());
    }

    IEnumerator CheckForWin() {
        while (true) {
            // The check is polled rather than made in the trigger callbacks, so WinLevel is called
            // again every 0.5 s while both stay inside.
            if ((zombieIn == true) && (GhostIn == true)) {
                GameController.instance.WinLevel();
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag == "Zombie") {
            zombieIn = true;
        } else if (other.tag == "Ghost") {
            GhostIn = true;
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.tag == "Zombie") {
            zombieIn = false;
        } else if (other.tag == "Ghost") {
            GhostIn = false;
        }
    }
}
