/*
 * Wraps ZXing to turn text into a colored QR texture and to scan camera frames for QR codes on a
 * background thread. Generation is synchronous and hands the texture to a callback. Scanning runs
 * on static state: StartCodeReader spawns the thread, UpdateCodeReaderSource keeps supplying the
 * latest grayscale frame, and StopCodeReader clears the active flag so the loop ends after its
 * current pass. Detected text is passed to the registered callback from the reader thread, not the
 * Unity main thread.
 */
using UnityEngine;
using ZXing;
using System.Threading;
using System;

public static class QRCodeHandler
{
    private static BarcodeReader m_BarcodeReader = null;
    private static Thread m_ReaderThread = null;
    private static Action<string> m_QRCodeDetectedCallback;

    private static byte[] m_ReaderSource = null;
    private static int m_ReaderSourceWidth = 0;
    private static int m_ReaderSourceHeight = 0;
    /// <summary>
    /// Sleep between decode passes in milliseconds, also used to advance the debug log timer.
    /// </summary>
    private static int m_ReaderThreadInterval = 500;
    /// <summary>
    /// Seconds until the next periodic decoder log; starts at 4 and is reset to 2 after each log.
    /// </summary>
    private static float m_DebugDisplayTimer = 4f;
    /// <summary>
    /// Set and cleared by the start and stop calls, and read by the reader thread as its loop
    /// condition.
    /// </summary>
    private static bool m_Active = false;
    
    /// <summary>
    /// aCallback is invoked without a null check and receives either the finished texture or null
    /// when encoding returned no pixels.
    /// </summary>
    public static void GenerateCode(string aTextToEncode, Color aBGColor, Color aFGColor, Action<Texture2D> aCallback, int aTextureWidth = 256, int aTextureHeight = 256, int aMargin = 1)
    {
        FrimaEngine.Debug.Log("Generating QR code with string : " + aTextToEncode);
        Color32 []lEncodedTextures = Encode(aTextToEncode, aTextureWidth, aTextureHeight, aMargin);
        if (lEncodedTextures.Length > 0)
        {           
            Texture2D lTexture = new Texture2D(aTextureWidth, aTextureHeight);
            for (int i = 0; i < lEncodedTextures.Length; ++i)
            {
                // Color32 channels are bytes, so this test holds only for a red value of 0; the
                // encoder's dark modules become aFGColor and everything else becomes aBGColor.
                if (lEncodedTextures[i].r < 0.5f)
                {
                    lEncodedTextures[i] = aFGColor;
                }
                else
                {
                    lEncodedTextures[i] = aBGColor;
                }
            }
            // Apply uploads the recolored pixels before the texture is handed to the callback.
            lTexture.SetPixels32(lEncodedTextures);
            lTexture.Apply();

            aCallback(lTexture);
        }
        else
        {
            FrimaEngine.Debug.LogError("Error generating QR Code");
            aCallback(null);
        }
    }

    private static Color32[] Encode(string aTextToEncode, int aTextureWidth, int aTextureHeight, int aMargin)
    {
        return new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new ZXing.QrCode.QrCodeEncodingOptions
            {
                Height = aTextureHeight,
                Width = aTextureWidth,
                Margin = aMargin
            }
        }.Write(aTextToEncode);
    }

    public static bool IsCodeReaderActive
    {
        get { return m_Active; }
    }

    public static void StartCodeReader(Action<string> aQRCodeDetectedCallback)
    {
        // A second start while already active is ignored, keeping the existing thread and
        // callback.
        if(m_Active)
        {
            return;
        }

        // TryInverted lets ZXing also attempt the inverted image, so light-on-dark codes can be
        // read.
        m_BarcodeReader = new BarcodeReader() { AutoRotate = false, TryInverted = true };
        // Clearing the source makes the new thread wait for a fresh frame instead of decoding one
        // left from an earlier session.
        m_ReaderSource = null;
        m_Active = true;
        m_QRCodeDetectedCallback = aQRCodeDetectedCallback;

        m_ReaderThread = new Thread(DecodeQR);
        m_ReaderThread.Start();

        FrimaEngine.Debug.Log("QRCode reader started");
    }

    public static void StopCodeReader()
    {
        if(!m_Active)
        {
            return;
        }

        // Only the flag changes; the thread notices it at the top of its next loop, up to one
        // sleep interval later.
        m_Active = false;
        FrimaEngine.Debug.Log("QRCode StopCodeReader");
    }

    public static void UpdateCodeReaderSource(byte[] aSource, int aReaderSourceWidth, int aReaderSourceHeight)
    {
        // The array is kept by reference and decoded as one byte per pixel over width times
        // height.
        m_ReaderSource = aSource;
        m_ReaderSourceHeight = aReaderSourceHeight;
        m_ReaderSourceWidth = aReaderSourceWidth;
    }

    private static void DecodeQR()
    {
        FrimaEngine.Debug.Log("QRCodeHandler - DecodeQR Started");
        while (m_Active)
        {
            bool lDebug = false;
            // Each pass subtracts 0.5 seconds: from the initial 4 the first log fires on the
            // eighth pass, then every fourth pass after the reset to 2.
            m_DebugDisplayTimer -= ((float)m_ReaderThreadInterval) / 1000f; ;
            if(m_DebugDisplayTimer <= 0f)
            {
                lDebug = true;
                m_DebugDisplayTimer = 2f;
            }
            try
            {
                if (m_ReaderSource != null && m_ReaderSourceWidth > 0 && m_ReaderSourceHeight > 0)
                {
                    FrimaEngine.Debug.Log("QRCodeHandler Width : " + m_ReaderSourceWidth + " Height : " + m_ReaderSourceHeight);
                    Result lResult = m_BarcodeReader.Decode(m_ReaderSource, m_ReaderSourceWidth, m_ReaderSourceHeight, RGBLuminanceSource.BitmapFormat.Gray8);

                    if (lDebug)
                    {
                        if (lResult == null)
                        {
                            FrimaEngine.Debug.Log("QRCode decoder : No result / " + m_ReaderSource.Length + " / " + m_ReaderSourceWidth + " / " + m_ReaderSourceHeight);
                        }
                        else
                        {
                            FrimaEngine.Debug.Log("QRCode decoder : result : " + lResult.Text + " / " + m_ReaderSource.Length + " / " + m_ReaderSourceWidth + " / " + m_ReaderSourceHeight);
                        }
                    }

                    if (lResult != null && m_QRCodeDetectedCallback != null)
                    {
                        FrimaEngine.Debug.Log("QRCodeHandler Result : " + lResult.Text);
                        // Runs on the reader thread on every pass where a code is visible, so the
                        // same text can be reported repeatedly until the reader stops.
                        m_QRCodeDetectedCallback(lResult.Text);
                    }
                }
                else if (lDebug)
                {
                    FrimaEngine.Debug.Log("QRCode decoder : No valid reader source");
                }

                Thread.Sleep(m_ReaderThreadInterval);
            }
            catch (Exception lException)
            {
                FrimaEngine.Debug.Log("QRCodeHandler - DecodeQR Error : " + lException.ToString());
            }
        }

        m_ReaderThread = null;
    }
}
