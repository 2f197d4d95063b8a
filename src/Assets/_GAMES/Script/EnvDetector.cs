/*
 * Removes its GameObject on Awake in every environment except AlphaTest.
 */
using UnityEngine;

public class EnvDetector : MonoBehaviour
{
    void Awake()
    {
        if (APIManager.Config.Environment != VersionEnvironment.Env.AlphaTest) Destroy(gameObject);
    }
}
