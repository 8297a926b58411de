/*
 * Loading screen built on OpenAndClose that reports status text and a 0-to-1 progress through
 * UnityEvents, and can close itself once progress reaches 1. With fakeLoading on, opening starts a
 * DOTween tween that drives Progress to 1 over fakeLoadingDuration seconds. Closing kills that
 * tween and resets progress to 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class LoadingPage : OpenAndClose
{
    [SerializeField] private string status;
    [SerializeField] private float progress;

    public UnityEventString StatusUpdated;
    public UnityEventFloat ProgressUpdated;

    public bool autoClose;

    [Header("Fake Loading")]
    public bool fakeLoading = false;
    public float fakeLoadingDuration = 1f;

    protected Tween fakeLoadingTween;

    public float Progress {
        get
        {
            return progress;
        }
        set
        {
            if (progress != value)
            {
                progress = value;
                ProgressUpdated?.Invoke(progress);
                // With autoClose on, Close runs from inside this setter, and Close in turn sets
                // Progress back to 0, which fires ProgressUpdated again with 0.
                if(progress >= 1f && autoClose)
                {
                    Close();
                }
            }
        }
    }

    public string Status
    {
        get
        {
            return status;
        }
        set
        {
            if(value != status)
            {
                StatusUpdated?.Invoke(value);
            }
            status = value;
        }
    }

    public virtual void Open(string status = "")
    {
        Status = !string.IsNullOrWhiteSpace(status) ? status : "Loading";
        // The fake loading below starts even when base.Open returned early because the page was
        // already open.
        base.Open();
        if (fakeLoading)
        {
            StartFakeLoading();
        }
    }

    public override void Close()
    {
        base.Close();
        if(fakeLoadingTween != null && fakeLoadingTween.active)
        {
            fakeLoadingTween.Kill();
        }
        Progress = 0f;
    }

    public virtual void StartFakeLoading()
    {
        if (fakeLoadingTween != null && fakeLoadingTween.active)
        {
            fakeLoadingTween.Kill();
        }
        fakeLoadingTween = DOTween.To(() => Progress, x => Progress = x, 1f, fakeLoadingDuration);
    }
}
