/*
 * Shows an arc of the given angle: the material's _Fill is set to the angle divided by 720, and
 * two borders turn about Y to minus and plus half the angle.
 */
using UnityEngine;

public class Indicator : MonoBehaviour
{
    [SerializeField] private Material material;
    [SerializeField] private GameObject borderL;
    [SerializeField] private GameObject borderR;
    public void SetAngle(float angleInDegree)
    {
        // For 90 degrees, _Fill is 0.125 and the borders sit at -45 and +45.
        this.material.SetFloat("_Fill", angleInDegree / 2 / 360);
        borderL.transform.localEulerAngles = new Vector3(0, -angleInDegree /2 , 0);
        borderR.transform.localEulerAngles = new Vector3(0, angleInDegree /2 , 0);
    }
}
