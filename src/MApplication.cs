public class MApplication
{
    /// <summary>
    /// Starts at 1: the round's max score is multiplied by it.
    /// </summary>
    public static int CurrentLevel = 1;

    public static Constants.MenuState MenuState = Constants.MenuState.None;
}
