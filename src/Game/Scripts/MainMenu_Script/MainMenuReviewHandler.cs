/*
 * Shows the app rating window on a repeating schedule, set in minutes in a config, until the
 * player is marked as having reviewed. The static Activate and Disable wait for a live instance,
 * then start or cancel the timer. CheckReview waits out what remains of the current interval, then
 * calls RefreshReview. RefreshReview restamps the clock, moves to the next interval, opens the
 * popup and schedules the next check. Timing state is static, so it outlives any one instance.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class MainMenuReviewHandler : MonoBehaviour
{
    public static MainMenuReviewHandler Instance { get; private set; }

    [SerializeField]
    private AppRatingConfig ratingConfig;

    private const string HAD_REVIEW = "had_reviewed";

    /// <summary>
    /// This state is set up only on the first activation in a process, guarded by appOpened, so a
    /// later Activate resumes the schedule instead of restarting it.
    /// </summary>
    private static bool hadReviewed = false;
    private static bool appOpened = false;
    private static long lastCheckAppReviewed;
    private static int currentCheckReviewTime;
    private static float[] ratingTimes;
    private static System.Threading.CancellationTokenSource cancellationTokenSource;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        Instance = null;
        Disable();
    }

    /// <summary>
    /// Stores the reviewed flag and cancels any pending wait, so no further popup is scheduled.
    /// </summary>
    public static void SetReviewed()
    {
        PlayerPrefs.SetInt(HAD_REVIEW, 1);
        if (cancellationTokenSource != null)
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource = null;
        }

        hadReviewed = true;
    }

    /// <summary>
    /// This is async void, so failures are caught and logged here rather than passed on.
    /// </summary>
    public static async void Activate()
    {
        try
        {
            if (Instance == null)
            {
                await UniTask.WaitUntil(() => Instance != null);
            }

            Instance.ActiveReviewChecking();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    public static async void Disable()
    {
        try
        {
            if (Instance == null)
            {
                await UniTask.WaitUntil(() => Instance != null);
            }

            Instance.DisableReviewChecking();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    private void DisableReviewChecking()
    {
        Debug.Log($"disable review checking");

        if (cancellationTokenSource != null)
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource = null;
        }
    }

    private void ActiveReviewChecking()
    {
        Debug.Log($"active review checking");
        // Config values are minutes; e.g. 5 becomes 300000 ms.
        ratingTimes = ratingConfig.ratingTimes.Select(time => time * 60 * 1000).ToArray();

        if (!appOpened)
        {
            hadReviewed = PlayerPrefs.GetInt(HAD_REVIEW, 0) == 1;
            lastCheckAppReviewed = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            currentCheckReviewTime = 0;
            appOpened = true;
        }

        if (!hadReviewed)
        {
            CheckReview();
        }
    }

    private async void CheckReview()
    {
        if (hadReviewed)
        {
            return;
        }

        // Clamps the index so the final interval repeats: with three intervals, index 3 falls back
        // to 2.
        if (currentCheckReviewTime >= ratingTimes.Length)
        {
            currentCheckReviewTime = ratingTimes.Length - 1;
        }

        long timeProcessed = DateTimeOffset.Now.ToUnixTimeMilliseconds() - lastCheckAppReviewed;
        // If the interval has already passed since the last stamp, the popup is shown without
        // waiting.
        if (timeProcessed >= ratingTimes[currentCheckReviewTime])
        {
            RefreshReview();
            return;
        }

        cancellationTokenSource = new System.Threading.CancellationTokenSource();
        try
        {
            // Waits the remainder in real time; cancelling the token throws, and the empty catch
            // absorbs it so no popup follows.
            await UniTask.Delay((int)(ratingTimes[currentCheckReviewTime] - timeProcessed), ignoreTimeScale: true,
                cancellationToken: cancellationTokenSource.Token);
            RefreshReview();
        }
        catch (Exception)
        {
        }
    }

    private async void RefreshReview()
    {
        lastCheckAppReviewed = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        currentCheckReviewTime++;
        await UniTask.Delay(250);
        this.ShowPopup(UINameType.AppRatingWindow);
        CheckReview();
    }

    private void OnDisable()
    {
        DisableReviewChecking();
    }
}
