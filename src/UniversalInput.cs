/*
 * Holds nine static on/off flags, one per game action, shared process-wide with no instance
 * needed. ButtonTouchUI sets a flag on press and clears it on release, and other code reads the
 * flags by polling. A value persists across scene loads until something sets it back to false.
 */
using UnityEngine;

public class UniversalInput
{
    /// <summary>
    /// The other fields have no initializer but also start false, the default for bool.
    /// </summary>
    private static bool leftKey = false;
    public static bool LeftKey
    {
        get { return  leftKey; }
        set { leftKey = value; }
    }

    private static bool rightKey;
    public static bool RightKey
    {
        get { return rightKey; }
        set { rightKey = value; }
    }

    private static bool upKey;
    public static bool UpKey
    {
        get { return upKey; }
        set { upKey = value; }
    }

    private static bool downKey;
    public static bool DownKey
    {
        get { return downKey; }
        set { downKey = value; }
    }

    private static bool nitroKey;
    public static bool NitroKey
    {
        get { return nitroKey; }
        set { nitroKey = value; }
    }

    private static bool prevKey;
    public static bool PrevKey
    {
        get { return prevKey; }
        set { prevKey = value; }
    }

    private static bool skipKey;
    public static bool SkipKey
    {
        get { return skipKey; }
        set { skipKey = value; }
    }

    private static bool pauseKey;
    public static bool PauseKey
    {
        get { return pauseKey; }
        set { pauseKey = value; }
    }

    private static bool resetKey;
    public static bool ResetKey
    {
        get { return resetKey; }
        set { resetKey = value; }
    }
}
