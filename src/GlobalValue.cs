/// <summary>
/// Static state shared by scripts across scene loads: level, move speed, jump and key flags,
/// deaths, skip flag.
/// </summary>
public static class GlobalValue
{
    public static int onPlayerLevel = 0;

    public static float playerMoveSpeed = 6f;

    public static bool playerCanJump = false;

    public static bool playerHadKey = false;

    public static int playerDieCount = 0;

    public static bool skipLevel8Animation = false;
}
