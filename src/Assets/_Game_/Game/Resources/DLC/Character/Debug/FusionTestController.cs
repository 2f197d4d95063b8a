/*
 * A debug driver: pressing Space applies the assigned fusion data asset to the assigned
 * controller, and nothing happens if either reference is missing.
 */
using UnityEngine;

public class FusionTestController : MonoBehaviour
{
    [SerializeField] CharacterFusionData fusionData;
    [SerializeField] CharacterFusionController fusionController;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (fusionData == null || fusionController == null)
                return;
            fusionController.ApplyFusionData(fusionData);
        }
    }
}
