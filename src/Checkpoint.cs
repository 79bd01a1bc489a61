/*
 * Saves a respawn point to PlayerPrefs the first time an object tagged "Zombie" enters this
 * trigger, and swaps in the activated texture. Start finds the zombie and ghost so their current
 * heights are saved with the preset X and Z.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
    private bool activated;
    public Texture2D activatedTexture;
    public Vector3 zombieStartPosition;
    public Vector3 ghostStartPosition;
    private Renderer renderer;
    private ZombieMovement zombie;
    private GhostMovement ghost;

    void Awake() {
        renderer = GetComponent<Renderer>();
    }

    void Start() {
        zombie = FindObjectOfType<ZombieMovement>();
        ghost = FindObjectOfType<GhostMovement>();
    }

    void OnTriggerEnter(Collider other) {
        // The flag limits saving to once per checkpoint. SetActivated is public, so other code can
        // mark it without saving.
        if (other.tag == "Zombie" &&! activated) {
            SetActivated();

            PlayerPrefs.SetFloat("ZombieX", zombieStartPosition.x);
            // Y comes from the live position rather than the preset.
            PlayerPrefs.SetFloat("ZombieY", zombie.transform.position.y);
            PlayerPrefs.SetFloat("ZombieZ", zombieStartPosition.z);

            PlayerPrefs.SetFloat("GhostX", ghostStartPosition.x);
            PlayerPrefs.SetFloat("GhostY", ghost.transform.position.y);
            PlayerPrefs.SetFloat("GhostZ", ghostStartPosition.z);

            PlayerPrefs.SetString("LevelName", Application.loadedLevelName);
            PlayerPrefs.SetString("CheckpointName", transform.name);

            // Writes the values to storage now instead of waiting for quit.
            PlayerPrefs.Save();
        }
    }

    public void SetActivated() {
        activated = true;
        renderer.material.mainTexture = activatedTexture;
    }

    void OnDrawGizmos() {
        // Editor markers for the preset start points: red for zombie, blue for ghost.
        Gizmos.color = new Color(1.0f, 0.2f, 0.2f);
        Gizmos.DrawSphere(zombieStartPosition, 0.1f);

        Gizmos.color = new Color(0.2f, 0.2f, 1.0f);
        Gizmos.DrawSphere(ghostStartPosition, 0.1f);
    }
}
