/*
 * Shows a loading spinner and an empty-state warning for a renting list.
 */
using Game.Core;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class RentingScrollerOverlay : MonoBehaviour
    {
        [SerializeField] private GameObject ObjectWarning;
        [SerializeField] private GameObject ObjectLoading;

        public void SetWarning(bool isShow) => ObjectWarning.SetActive(isShow);
        public void SetLoading(bool isShow)
        {
            // Showing the spinner hides the warning. Hiding the spinner leaves the warning as it
            // was.
            if (isShow)
            {
                ObjectWarning.SetActive(false);
            }

            ObjectLoading.SetActive(isShow);
        }

        private void Update()
        {
            // Turns the spinner one full turn per second about Z, scaled by deltaTime so the speed
            // does not depend on frame rate.
            ObjectLoading.transform.Rotate(new Vector3(0, 0, -360) * Time.deltaTime);
        }
    }
}
