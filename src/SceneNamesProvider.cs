/// <summary>
/// The names of the scenes the code loads.
/// </summary>
public static class SceneNamesProvider
{
    public const string Preloader = "Preloader";
    public const string Tutorial = "Tutorial";
    public const string Menu = "Menu";
    public const string Game = "Game";
}
