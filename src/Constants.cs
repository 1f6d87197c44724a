public class Constants
{
    /// <summary>
    /// The scene names.
    /// </summary>
    public enum Scenes
    {
        Menu,
        Garage,
        Game
    }

    public enum MenuState
    {
        None,
        MainMenu
    }
}
