/// <summary>
/// Plain data for analytics: a games event id constant, value records for a played level and a
/// tutorial step, and the kinds of player properties that are counted.
/// </summary>
public static class GPGSIds
{
    public const string event_test = "YOUR_GPGS_EVENT_ID";
}

public struct LevelAnalyticInfo
{
    public int    PackNumber;
    public int    LevelNumber;
    public int    TownSize;
    public string LevelUid;
    public int    CanceledCells;
    public float  Time;
	public int 	  UsedTips;
}

public enum PropertyType 
{
	PacksBought, 
	HintsSpent, 
	InappsBought, 
	LevelsSolved,
	PacksSolved,
	RewardedWatched,
	HintsSpentOnPacks
}

public struct TutorialStepAnalyticInfo
{
    public string StepName;
    public float  Time;
}
