/*
 * Sets physics, frame rate and cursor options once at start. It reloads the current scene as soon
 * as the player object is inactive in the hierarchy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLogic : MonoBehaviour {

    [SerializeField] private int targetFrameRate = 60;
    [SerializeField] private bool disableVSync = true;

    [SerializeField] private GameObject player;

    private void Start() {
        // Layers 7 and 8 collide with each other, while objects on layer 7 pass through one
        // another.
        Physics2D.IgnoreLayerCollision(7, 8, false);
        Physics2D.IgnoreLayerCollision(7, 7, true);

        if (disableVSync) {
            // With vSyncCount at 0, targetFrameRate takes effect. At 1, the frame rate follows the
            // display refresh.
            QualitySettings.vSyncCount = 0;
        } else {
            QualitySettings.vSyncCount = 1;
        }

        Application.targetFrameRate = targetFrameRate;
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = true;
    }

    private void Update() {
        if (!player.activeInHierarchy) {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
}
