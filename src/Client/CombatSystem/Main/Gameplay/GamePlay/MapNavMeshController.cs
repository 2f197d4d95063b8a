/*
 * Casts a NavMesh ray over all areas from (0, 10, 0) toward the origin and logs the hit position
 * when NavMesh.Raycast reports that the path is blocked before reaching it.
 */
using UnityEngine;
using UnityEngine.AI;

namespace CombatSystem.GamePlay
{
    public class MapNavMeshController : MonoBehaviour
    {
        public void RayCastPosition()
        {
            NavMeshHit hit;
            Vector3 sourcePosition = new Vector3(0, 10, 0);
            int area = NavMesh.AllAreas;
            bool blocked = NavMesh.Raycast(sourcePosition, Vector3.zero, out hit, area);

            if (blocked)
            {
                Debug.Log("hit");
                Debug.Log(hit.position);
            }

        }
    }
}
