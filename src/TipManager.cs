/*
 * Keeps the player's hint balance in PlayerPrefs and lets callers queue changes in tipDelta, which
 * UpdateCurrentTipCount applies in one step. BonusHint applies its change at once, while AddHints,
 * RemoveHints and GetRewardedHints raise a flag that Update consumes on the next frame. OpenGift
 * and UseHint only add to the pending delta, which is applied with the next flush. Each flush
 * saves the count and the last gift time, plays a sound on a gain and raises TipsCountChanged.
 * Usage counters are persisted as well and pushed to analytics on every change. TimeContainer
 * converts milliseconds into hours, minutes and seconds and formats them.
 */
using System;
using Utilities;
using UnityEngine;

[Serializable]
public struct TimeContainer
{
    public int Seconds;
    public int Minutes;
    public int Hours;

    public TimeContainer(ulong milliseconds)
    {
        // Partial seconds round up: 61,001 ms becomes 62 s, giving Seconds 2, Minutes 1, Hours 0.
        var totalSeconds = (ulong)Math.Ceiling(milliseconds / 1000d);
        Seconds = (int)totalSeconds % 60;
        var totalMinutes = totalSeconds / 60;
        Minutes = (int)totalMinutes % 60;
        var totalHours = totalMinutes / 60;
        Hours = (int)totalHours;
    }

    public override string ToString()
    {
        // Minutes and seconds are padded to two digits, and hours appear only when nonzero, so
        // 3,725 s reads "01:02:05" and 125 s reads "02:05"; 10 hours or more are not padded.
        var secondsStr = Seconds < 10 ? "0" + Seconds : Seconds.ToString();
        var minutesSecondsStr = Minutes < 10 ? "0" + Minutes + ":" + secondsStr : Minutes + ":" + secondsStr;
        return Hours > 0 ? 
            (Hours < 10 ? "0" + Hours + ":" +  minutesSecondsStr : Hours + ":" + minutesSecondsStr) : minutesSecondsStr;
    }

    public ulong ToMilliseconds()
    {
        // 1 h 2 min 5 s gives (5 + (2 + 60) * 60) * 1000 = 3,725,000 ms.
        return (ulong)(Seconds + (Minutes + Hours * 60) * 60) * 1000;
    }
}

public class TipManager : MonoSingleton<TipManager>
{
    public delegate void TipsCountChangedHandler(int newTipsCount);

    [Header("Settings")]
    [SerializeField] private int giftReward;
    [SerializeField] private int rewardedTipsCount;
    [SerializeField] private TimeContainer waitTime;

    public TimeContainer WaitTime
    {
        get { return waitTime; }
    }

    public int CurrentTipCount { get; private set; }

    public event TipsCountChangedHandler TipsCountChanged;

    /// <summary>
    /// Holds the DateTime ticks stored by OpenGift; before any gift the string does not parse, so
    /// this returns 0.
    /// </summary>
    public ulong LastTimeGiftOpen
    {
        get
        {
            ulong lastTime;
            if (ulong.TryParse(lastTimeGiftOpen, out lastTime))
                return lastTime;
            return 0;
        }
    }

    /// <summary>
    /// Net change queued since the last flush, positive or negative.
    /// </summary>
    private int tipDelta;

    private readonly string hintsUsedName = "hints_used";
    private readonly string hintsUsedOnPackName = "hints_used_on_packs";
    private readonly string boughtPacksCountName = "bought_packs_count";

    private readonly string rewardedWatchedName = "rewarded_watched";
    /// <summary>
    /// A missing key reads as 0.
    /// </summary>
    private int RewardedWatched
    {
        get { return PlayerPrefs.HasKey(rewardedWatchedName) ? PlayerPrefs.GetInt(rewardedWatchedName) : 0; }
        set
        {
            PlayerPrefs.SetInt(rewardedWatchedName, value);
            AnalyticsManager.Instance.UpdateUserProperty(PropertyType.RewardedWatched, value);
        }
    }
    private int HintsUsed
    {
        get { return PlayerPrefs.HasKey(hintsUsedName) ? PlayerPrefs.GetInt(hintsUsedName) : 0; }
        set
        {
            PlayerPrefs.SetInt(hintsUsedName, value);
            AnalyticsManager.Instance.UpdateUserProperty(PropertyType.HintsSpent, value);
        }
    }
    private int HintsUsedOnPacks
    {
        get { return PlayerPrefs.HasKey(hintsUsedOnPackName) ? PlayerPrefs.GetInt(hintsUsedOnPackName) : 0; }
        set { PlayerPrefs.SetInt(hintsUsedOnPackName, value);
            AnalyticsManager.Instance.UpdateUserProperty(PropertyType.HintsSpentOnPacks, value);
        }
    }
    private int BoughtPacksCount
    {
        get { return PlayerPrefs.HasKey(boughtPacksCountName) ? PlayerPrefs.GetInt(boughtPacksCountName) : 0; }
        set
        {
            PlayerPrefs.SetInt(boughtPacksCountName, value);
            AnalyticsManager.Instance.UpdateUserProperty(PropertyType.PacksBought, value);
        }
    }

    /// <summary>
    /// Set by queuing methods and cleared by Update after it flushes, so those changes are applied
    /// on the next frame.
    /// </summary>
    private bool updateFromOtherThread;
    private string lastTimeGiftOpen;

    public void OpenGift()
    {
        // The gift time changes in memory here but is written to PlayerPrefs only on the next
        // flush.
        lastTimeGiftOpen = DateTime.Now.Ticks.ToString();
        tipDelta += giftReward;
    }

    public void AddHints(int count)
    {
        tipDelta += count;
        updateFromOtherThread = true;
    }

    public void RemoveHints(int count)
    {
        // Every removal counts as one bought pack, whatever the count.
        BoughtPacksCount++;
        HintsUsedOnPacks += count;
        tipDelta -= count;
        updateFromOtherThread = true;
    }

    public void BonusHint()
    {
        tipDelta += 1;
        UpdateCurrentTipCount();
    }

    public void GetRewardedHints()
    {
        RewardedWatched++;
        tipDelta += rewardedTipsCount;
        updateFromOtherThread = true;
    }

    public void UseHint()
    {
        HintsUsed++;
        tipDelta -= 1;
    }

    private void Awake()
    {
        // Survives scene loads, so the balance and pending delta persist across scenes.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // Expects the key seeded at startup; if it is absent, GetInt yields 0.
        CurrentTipCount = PlayerPrefs.GetInt("TipCount");
        lastTimeGiftOpen = PlayerPrefs.GetString("LastTimeGiftOpen");
    }

    private void Update()
    {
        if (!updateFromOtherThread)
            return;
        UpdateCurrentTipCount();
        updateFromOtherThread = false;
    }

    public void UpdateCurrentTipCount()
    {
        // A zero delta skips the save, the sound and the event, even if the gift time changed.
        if (tipDelta == 0)
            return;

        CurrentTipCount += tipDelta;
        PlayerPrefs.SetInt("TipCount", CurrentTipCount);
        PlayerPrefs.SetString("LastTimeGiftOpen", lastTimeGiftOpen);
        // The sound plays only on a net gain, so a gift and a used hint that cancel out stay
        // silent.
        if (tipDelta > 0)
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.TipsAdded);
        }
        tipDelta = 0;

        if (TipsCountChanged != null)
            TipsCountChanged(CurrentTipCount);
    }
}
