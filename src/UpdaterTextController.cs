/*
 * Shows a localized status line for one updater, rebuilt every frame from the linked manager's
 * state, versions, download progress and error code. The controller only reads: every value comes
 * through properties that forward to linkedManager, and byte counts and percentages are rounded to
 * one decimal here. Start must find a Text on the same object, or the component disables itself. A
 * launcher-wide disabled flag overrides every state. TimeSpanExtensions formats the remaining time
 * shown during downloads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UpdaterTextController : MonoBehaviour
{
    /// <summary>
    /// Every displayed value is read from this manager each frame.
    /// </summary>
    public UpdaterManager linkedManager;
    Text thisText;

    /// <summary>
    /// A factor of 10 keeps one decimal: a percentage of 45.67 becomes Round(456.7) / 10 = 45.7.
    /// </summary>
    const float sensitivity = 10f;

    //locals
    public Version currentVersion { get { return linkedManager.currentVersion; } }
    public Version onlineVersion { get { return linkedManager.onlineVersion; } }
    float downloadPercentage { get { return linkedManager.downloadPercentage; } }
    float roundedPercentage { get { return Mathf.Round(downloadPercentage * sensitivity) / sensitivity; } }
    int downloadBytes { get { return linkedManager.downloadBytes; } }
    /// <summary>
    /// Multiplying by the float factor first makes the math floating point, so bytes are not
    /// integer-divided; 5,242,880 bytes gives 52,428,800 / 1,048,576 = 50, shown as 5.0 MB.
    /// </summary>
    float downloadMBytes { get { return Mathf.Round(downloadBytes * sensitivity / 1024 / 1024) / sensitivity; } }
    int totalBytes { get { return linkedManager.downloadSize; } }
    float totalMBytes { get { return Mathf.Round(totalBytes * sensitivity / 1024 / 1024) / sensitivity; } }
    string errorCode { get { return linkedManager.errorCode; } }
    TimeSpan timeRemaining { get { return linkedManager.timeRemaining; } }

    // Use this for initialization
    void Start()
    {
        // Without a Text on this object the component turns itself off, so Update never runs with
        // thisText unset.
        thisText = this.GetComponent<Text>();
        if (thisText == null)
        {
            this.enabled = false;
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Always false here, so version strings in this label show the build number when it is not 0.
        bool isPublic = false;

        // The launcher-wide disabled flag wins over any updater state and shows only the update
        // prompt.
        if (RentavexVersionManager.launcherDisabled)
        {
            thisText.text = Localization.getPatchkit("updateRentavex");
            return;
        }

        // If the state matches no case, the label keeps its previous text.
        switch (linkedManager.state)
        {
            case UpdaterManager.State.NoConnexion:
                thisText.text = Localization.getPatchkit("noConnexion");
                break;
            case UpdaterManager.State.Connecting:
                thisText.text = Localization.getPatchkit("connecting");
                break;
            case UpdaterManager.State.Unavailable:
                thisText.text = Localization.getPatchkit("unavailable");
                break;
            case UpdaterManager.State.Uninstalled:
                // The size suffix appears only once the total size is known, that is, greater than
                // 0.
                thisText.text = Localization.getPatchkit("uninstalled") + (totalMBytes > 0 ? " (" + string.Format("{0:0.0}", totalMBytes) + " MB)" : "");
                break;
            case UpdaterManager.State.Updated:
                thisText.text = Localization.getPatchkit("updated") + " " + currentVersion.niceNumber(isPublic);
                break;
            case UpdaterManager.State.Obsolete:
                // The {cur} and {lat} placeholders in the localized template receive the installed
                // and online version numbers.
                thisText.text = Localization.getPatchkit("obsolete") + "\n" + Localization.getPatchkit("obsoleteCurLat").Replace("{cur}", currentVersion.niceNumber(isPublic)).Replace("{lat}", onlineVersion.niceNumber(isPublic))  + (totalMBytes > 0 ? " (" + string.Format("{0:0.0}", totalMBytes) + " MB)" : "") ;
                break;
            case UpdaterManager.State.Downloading:
                // The percentage and the byte counts use one decimal; the time part is left out
                // while the remaining time is zero.
                thisText.text = Localization.getPatchkit("downloading") + " " + onlineVersion.niceNumber(isPublic) + ": " + roundedPercentage + "%, " + string.Format("{0:0.0}", downloadMBytes) + " MB" + (totalMBytes > 0 ? " / " + string.Format("{0:0.0}", totalMBytes) + " MB" : "") + (timeRemaining != default(TimeSpan) ? " (" + timeRemaining.ToHMSString() + ")" : "");
                break;
            case UpdaterManager.State.Installing:
                thisText.text = Localization.getPatchkit("installing").Replace("{lat}", onlineVersion.niceNumber(isPublic));
                break;
            case UpdaterManager.State.Downloaded:
                thisText.text = Localization.getPatchkit("installed") + " (" + onlineVersion.niceNumber(isPublic) + ")";
                break;
            case UpdaterManager.State.Beta:
                thisText.text = Localization.getPatchkit("beta") + "\n[" + currentVersion.niceNumber(isPublic) + "]";
                break;
            case UpdaterManager.State.Error:
                // The error code is appended only when it is non-empty.
                thisText.text = Localization.getPatchkit("error") + (!string.IsNullOrEmpty(errorCode) ? " " + errorCode : "");
                break;

        }
    }
}

public static class TimeSpanExtensions
{
    /// <summary>
    /// Under one hour this gives minutes:seconds, e.g. 5 min 7 s gives 05:07; otherwise whole total
    /// hours lead, so 26 h 3 min 9 s gives 26:03:09.
    /// </summary>
    public static string ToHMSString(this TimeSpan time)
    {
        if (time.TotalMinutes < 60)
        {
            return ((int)time.TotalMinutes).ToString("00") + ":" + (time.Seconds).ToString("00");
        }
        else
        {
            return ((int)time.TotalHours).ToString("00") + ":" + (time.Minutes).ToString("00") + ":" + (time.Seconds).ToString("00");
        }
    }
}
