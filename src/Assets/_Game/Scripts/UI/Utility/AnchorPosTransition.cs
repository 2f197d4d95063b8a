/*
 * MonoBehaviour whose Start and Update bodies are empty, so attaching it adds no behaviour.
 */
using UnityEngine;

public class AnchorPosTransition : MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }
}
