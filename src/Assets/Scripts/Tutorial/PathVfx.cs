/*
 * Holds evenly spaced points from the local player to the tutorial trigger for other code to read
 * through Points. Play switches the path on and builds it, NewPath rebuilds it from the current
 * positions, and OnReset switches it off and empties it.
 */
using System.Collections.Generic;
using CombatSystem.GamePlay;
using UnityEngine;

/// The tutorial's guide path on the ground: once played, redrawn every frame from the hero to the shown trigger point.
public class PathVfx : MonoBehaviour
{
    [SerializeField] float pointSpacing = 1f;

    readonly List<Vector3> points = new List<Vector3>();
    bool isPlaying;

    public IReadOnlyList<Vector3> Points => points;

    public void Init()
    {
        OnReset();
    }

    public void Play()
    {
        isPlaying = true;
        gameObject.SetActive(true);
        NewPath();
    }

    public void OnReset()
    {
        isPlaying = false;
        points.Clear();
    }

    public void NewPath()
    {
        points.Clear();
        // A path that is not playing stays empty, so readers of Points get no points.
        if (!isPlaying) return;

        var target = TutorialSystem.Instance != null ? TutorialSystem.Instance.TriggerPos : null;
        var controller = GameController.Instance;
        var player = controller != null ? controller.GameControllerStates?.LocalPlayer : null;
        // A missing or inactive trigger, or no local player, also leaves the list empty.
        if (target == null || !target.gameObject.activeInHierarchy || player == null) return;

        Vector3 from = player.Position, to = target.position;
        // The distance divided by the spacing, rounded up and at least 1, gives the segment count;
        // for example, 4.5 units at spacing 1 gives 5 segments, or 6 points with both ends.
        // Spacing below 0.01 is raised to 0.01, so it never divides by zero.
        int count = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / Mathf.Max(0.01f, pointSpacing)));
        for (int i = 0; i <= count; i++)
        {
            points.Add(Vector3.Lerp(from, to, (float)i / count));
        }
    }
}
