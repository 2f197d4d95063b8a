/*
 * Holds an empty Cheat method that a UI event can call; it does nothing.
 */
using UnityEngine;

public class CheatItem : MonoBehaviour
{
    public void Cheat()
    {

    }
}
