using System;

/// <summary>
/// Hands out new row keys (af_row_id) in the format of the code's fixed ids: 16 lower-case hex characters.
/// </summary>
public class ScreenReader
{
    public ScreenReader()
    {
    }

    public string getHashKey()
    {
        return Guid.NewGuid().ToString("N").Substring(0, 16);
    }
}
