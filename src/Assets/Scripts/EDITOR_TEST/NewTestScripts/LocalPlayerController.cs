/*
 * Declares a component with a serialized target unit and private movement, isometric input and
 * rotation fields, but no methods.
 */
using CombatSystem;
using CombatSystem.GamePlay;
using UnityEngine;

public class LocalPlayerController : MonoBehaviour
{
    [SerializeField] private AttackableUnit targetPlayer;
    private Vector3 input = Vector3.zero;
    private Vector3 isoMetricInput = Vector3.zero;
    private float rotateAngle = 0f;
    private bool isMovementPressing = false;
}
