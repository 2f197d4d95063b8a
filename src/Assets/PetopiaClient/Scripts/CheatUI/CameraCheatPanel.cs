/*
 * Lets a tester pick a camera setting override from a toggle list built from the camera settings
 * in content storage. A "None" toggle mapped to -1 comes first, then one toggle per setting ID,
 * with the controller's current setting switched on. The shared ToggleGroup keeps one choice, and
 * OnValueChanged writes that choice into the static CheatData fields.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;

public class CameraCheatPanel : MonoBehaviour
{
    [SerializeField] private Transform toggleHolder = default;
    [SerializeField] private ToggleGroup toggleGroup = default;
    [SerializeField] private CheatToggle togglePrefab = default;
    
    /// <summary>
    /// Maps each spawned toggle to its camera ID, with -1 meaning no override; OnValueChanged
    /// searches it for the group's active toggle.
    /// </summary>
    private Dictionary<CheatToggle, int> toggleDictionary = new Dictionary<CheatToggle, int>();

    private void Awake()
    {
        LoadCameraSettings();
    }

    private void LoadCameraSettings()
    {
        var cameraSettings = ContentManager.Instance.Storage.CameraSettings;
        
        var defaultToggle = CreateToggle();
        defaultToggle.Group = toggleGroup;
        defaultToggle.Label = "None";
        toggleDictionary.TryAdd(defaultToggle, -1);
        defaultToggle.Toggle.onValueChanged.AddListener(OnValueChanged);
        
        foreach (var (cameraID, cameraSetting) in cameraSettings)
        {
            var toggle = CreateToggle();
            toggle.Group = toggleGroup;
            // isOn is set before the listener is attached, so this preselection does not write to
            // CheatData during load.
            toggle.Toggle.isOn = CameraController.Instance.CurrentSettings.CameraID == cameraID;
            toggle.Label = $"Setting: {cameraID}  {cameraSetting.Note}";
            toggleDictionary.TryAdd(toggle, cameraID);
            toggle.Toggle.onValueChanged.AddListener(OnValueChanged);
        }
    }

    /// <summary>
    /// Only the on event is handled, because the group also fires false for the toggle turning off.
    /// Example: picking ID 3 sets UseOverrideCameraConfig to true and OverrideCameraConfigId to 3.
    /// Picking None only clears the flag and leaves the old ID in place.
    /// </summary>
    private void OnValueChanged(bool isOn)
    {
        if (!isOn)
        {
            return;
        }

        var activeToggles = toggleGroup.ActiveToggles().ToArray();
        if (activeToggles.Length == 0)
        {
            return;
        }

        foreach (var pair in toggleDictionary)
        {
            if (pair.Key.Toggle == activeToggles[0])
            {
                if (pair.Value == -1)
                {
                    CheatData.UseOverrideCameraConfig = false;
                }
                else
                {
                    CheatData.UseOverrideCameraConfig = true;
                    CheatData.OverrideCameraConfigId = pair.Value;
                }
                break;
            }
        }
    }

    private CheatToggle CreateToggle()
    {
        return Instantiate(togglePrefab, toggleHolder);
    }
}
