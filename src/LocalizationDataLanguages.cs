/// <summary>
/// Serializable containers for a list of localization key-value pairs.
/// </summary>
[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}
[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}
