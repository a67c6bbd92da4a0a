// Stand-in for the NativeShare plug-in (global class): logs what would go to the system share sheet.
using UnityEngine;

public static class NativeShare
{
    public static void ShareText(string subject, string body, string chooserText)
    {
        Debug.Log("NativeShare.ShareText [" + chooserText + "] " + subject + " " + body);
    }
}
