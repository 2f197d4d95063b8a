using UnityEngine;

/// Minutes of play after which the main menu asks for a store rating, one entry per request.
[CreateAssetMenu(fileName = "AppRatingConfig", menuName = "ScriptableContent/AppRatingConfig")]
public class AppRatingConfig : ScriptableObject
{
    public float[] ratingTimes = { 10f, 30f, 60f };
}
