/*
 * Shows a target's current health as text that follows the target around. It switches itself and
 * the text off when the target is destroyed or inactive.
 */
using UnityEngine;
using TMPro;

public class HealthDebug : MonoBehaviour
{
    [SerializeField] private GameObject target;
    private CharacterStats stats;
    private TextMeshProUGUI healthText;

    // Start is called before the first frame update
    void Start()
    {
        stats = target.GetComponent<CharacterStats>();
        if (stats == null) {
            Debug.LogError("CharacterStats component not found on target object.");
        }
        healthText = GetComponentInChildren<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if (target == null) {
            Debug.LogError("Health target missing or destroyed.");
            healthText.enabled = false;
            this.enabled = false;
            return;
        }

        // There is no return here, so the text and position are still updated once in this frame
        // before the component stops.
        if (!target.activeInHierarchy) {
            healthText.enabled = false;
            this.enabled = false;
        }

        healthText.text = stats.currentHealth.ToString();
        // Keeps the label 0.3 units right of and 1.5 units above the target.
        transform.position = target.transform.position + new Vector3(0.3f, 1.5f, 0);
    }
}
