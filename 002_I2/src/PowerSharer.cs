/*
 * Packs a power's shield border ID, star count, a validity window and the device UTC offset into a
 * slash-separated text that is rendered as a QR texture, and parses such text back into a power
 * and star count. Both directions read time from UnbiasedTime, so a code made on one device is
 * judged against the scanning device's clock. Decoding is tracked in CrittercismManager as a
 * transaction that ends on success and fails on any rejection, and results reach callers only
 * through the success or error callbacks.
 */
using UnityEngine;
using FrimaEngine;
using System;

public class PowerSharer : MonoBehaviour
{
    /// <summary>
    /// Leading token of every generated code; DecodeQRCode rejects any text that does not start
    /// with it.
    /// </summary>
    const string POWER_SHARE_CODE_IDENTIFIER = "SHDPWR";
    const string QR_CODE_SEPARATOR = "/";

    // How much time the generated code is valid ( in seconds )
    public static float QR_CODE_EXPIRATION_DELAY = 300f; // 5 min

    // A bit of time before the current Device Time ( in seconds )
    public static float QR_CODE_START_TIME_BUFFER = 60f; // 1 min

    /// <summary>
    /// The window runs from QR_CODE_START_TIME_BUFFER seconds before now to
    /// QR_CODE_EXPIRATION_DELAY plus aExtraDelaySeconds after it; with now at 12:00:00 and no extra
    /// delay the code is valid from 11:59:00 to 12:05:00. Nothing is generated when aCallback is
    /// null.
    /// </summary>
    public static void GenerateQRCode(EPower aPower, Color aBGColor, Color aFGColor, float aExtraDelaySeconds, Action<Texture2D> aCallback)
    {
        PowerData lPowerdata = PowerUtil.GetPowerData(aPower);
        DateTime lNow = UnbiasedTime.Instance.Now();
        DateTime lStartTime = lNow.AddSeconds(-QR_CODE_START_TIME_BUFFER);
        DateTime lExpirationTime = lNow.AddSeconds(QR_CODE_EXPIRATION_DELAY + aExtraDelaySeconds);

        // UTC offset the local zone reports for DateTime's default value; it is written into the
        // code, and on decode it is only logged, not used in the window check.
        TimeSpan lCurrentTimeZone = TimeZone.CurrentTimeZone.GetUtcOffset(new DateTime ());

        // Field order must match the indices DecodeQRCode reads: 1 border ID, 2 star count, 3
        // start ticks, 4 expiration ticks, 5 offset ticks.
        string lCodeToGenerate = POWER_SHARE_CODE_IDENTIFIER + QR_CODE_SEPARATOR +
            lPowerdata.ShieldBorderID + QR_CODE_SEPARATOR +
            ProgressionManager.PowerProgressionManager.GetProgression(aPower).StarCount + QR_CODE_SEPARATOR +
            lStartTime.Ticks + QR_CODE_SEPARATOR +
            lExpirationTime.Ticks + QR_CODE_SEPARATOR +
            lCurrentTimeZone.Ticks;

        FrimaEngine.Debug.Log("GENERATED CODE : " + lCodeToGenerate);
        
        if( aCallback != null)
        {
            QRCodeHandler.GenerateCode(lCodeToGenerate, aBGColor, aFGColor, aCallback);
        }        
    }

    public static void DecodeQRCode(string aCodeText, Action<PowerData, int> aSuccessCallback, Action<EPowerSharerError> aErrorCallback)
    {
        MonoSingleton<CrittercismManager>.Instance.BeginTransaction(MonoSingleton<CrittercismManager>.Instance.m_SharePowerTransaction + " DecodeQRCode");
        if (aCodeText.StartsWith(POWER_SHARE_CODE_IDENTIFIER))
        {
            // Splitting on '/' yields the six fields written by GenerateQRCode, with index 0
            // holding the identifier.
            string[] lParsedCode = aCodeText.Split(QR_CODE_SEPARATOR.ToCharArray());

            PowerData lPowerData = PowerUtil.GetByShieldBorderID(lParsedCode[1]);
            int lStarCount = int.Parse( lParsedCode[2] );
            DateTime lNow = UnbiasedTime.Instance.Now();
            // Ticks are rebuilt into DateTime values and compared directly with the scanning
            // device's current unbiased time.
            DateTime lStartTime = new DateTime(long.Parse(lParsedCode[3]));
            DateTime lExpirationTime = new DateTime(long.Parse(lParsedCode[4]));
            TimeSpan lCurrentTimeZone = TimeZone.CurrentTimeZone.GetUtcOffset(new DateTime());
            
            TimeSpan lCodeTimeZone = new TimeSpan(long.Parse(lParsedCode[5]));

            string lDebugLog = "ShieldBorderID : " + lParsedCode[1] + " Power Level : " + lStarCount + 
                                "Device Time : " + lNow + " Code Start Time : " + lStartTime +
                                " Code Expiration Time : " + lExpirationTime +
                                " Current TimeZone : " + lCurrentTimeZone +
                                " Code TimeZone : " + lCodeTimeZone;

            MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_SharePowerTransaction + " currentTimeZone" + lStartTime.ToString());
            // Both bounds are strict, so the scan time must fall inside the generated window.
            if ( lNow > lStartTime && lNow < lExpirationTime)
            {
                FrimaEngine.Debug.Log("Power correctly scanned. " + lDebugLog);
                if (aSuccessCallback != null)
                {
                    aSuccessCallback(lPowerData, lStarCount);
                }

                MonoSingleton<CrittercismManager>.Instance.EndTransaction(MonoSingleton<CrittercismManager>.Instance.m_SharePowerTransaction + " DecodeQRCode");
            }
            else
            {
                MonoSingleton<CrittercismManager>.Instance.FailTransaction(MonoSingleton<CrittercismManager>.Instance.m_SharePowerTransaction + " DecodeQRCode");
                
                // A start time still ahead of this device's clock means the two devices' clocks
                // disagree, which is reported as TimeZoneError.
                if (lNow < lStartTime)
                {
                    FrimaEngine.Debug.Log("Tried to read a code before its creation time. " + lDebugLog);

                    if (aErrorCallback != null)
                    {
                        aErrorCallback(EPowerSharerError.TimeZoneError);
                    }
                }
                else if( lNow > lExpirationTime)
                {
                    FrimaEngine.Debug.Log("Tried to receive an expired shared power. " +lDebugLog);
                    
                    if (aErrorCallback != null)
                    {
                        aErrorCallback(EPowerSharerError.CodeExpired);
                    }
                }
            }
        }
        else
        {
            // Text without the identifier fails the transaction and is reported as
            // CodeNotSupported without being split or parsed.
            MonoSingleton<CrittercismManager>.Instance.FailTransaction(MonoSingleton<CrittercismManager>.Instance.m_SharePowerTransaction + " DecodeQRCode");
            FrimaEngine.Debug.Log("Tried to validate a QRCode not compatible with power sharing");

            if (aErrorCallback != null)
            {
                aErrorCallback(EPowerSharerError.CodeNotSupported);
            }
        }
    }
}
