/*
 * PlaySfx sends this component's serialized sound id, pitch, volume, duration and delay to the
 * SfxManager singleton, and does nothing while no manager instance exists.
 */
using CombatSystem.GamePlay;
using UnityEngine;

/// Plays one UI sound effect through the SfxManager.
public class UISfxPlayer : MonoBehaviour
{
    [SerializeField] private int sfxID;
    [SerializeField] private float pitch = 1f;
    [SerializeField] private float volume = 1f;
    [SerializeField] private float duration;
    [SerializeField] private float delay;

    public void PlaySfx()
    {
        if (SfxManager.Instance == null) return;
        SfxManager.Instance.PlayUISfx(sfxID, pitch, volume, duration, delay);
    }
}
