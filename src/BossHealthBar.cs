using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boss health bar: a slider that follows the bound boss's health and hides once the boss is gone.
/// </summary>
public class BossHealthBar : MonoBehaviour
{
    [SerializeField] private Slider slider;
    private BossAI bossAI;

    /// <summary>
    /// Binds the bar to a boss; the slider's top becomes the boss's max health.
    /// </summary>
    public void SetBossAI(BossAI boss)
    {
        bossAI = boss;
        slider.maxValue = bossAI.GetMaxHealth();
    }

    void Update()
    {
        // A destroyed boss compares equal to null.
        if (bossAI == null) {
            gameObject.SetActive(false);
            return;
        }

        slider.value = bossAI.GetHealth();
    }
}
