/*
 * Copies Unity log messages into a text file under the persistent data path while EnableLogFile is
 * true. Init creates the file and subscribes to the threaded log callback. Each message is
 * appended to an in-memory buffer. Error and Assert messages flush the buffer at once, and Update
 * flushes whatever is left every frame.
 */
using System;
using System.IO;
using FrimaEngine;
using UnityEngine;

#region LogCatcher

class LogCatcher : MonoSingleton<LogCatcher>
{
    #region Constants
    private const string LOG_FILE_PATH_FORMAT 	= "{0}/Resources/{1}.log";
	private const string LOG_FILE_NAME			= "LegoNex";
    private const string EOL 					= "\n";
    #endregion

    #region Members
    private bool m_EnableLogToFile;
    private string m_LogFilePath;
    private string m_LogBuffer = string.Empty;
    private bool m_IsWritingLog;
    private bool m_IsInitialised;
    #endregion

    #region MonoBehavior Life Cycle
    public bool EnableLogFile
    {
        get { return m_EnableLogToFile; }
        set { m_EnableLogToFile = value; }
    }

    protected override void Init()
    {
        // Setup must run only once, or the log handler would be subscribed a second time.
        if (m_IsInitialised)
            return;

        m_IsInitialised = true;
        m_LogFilePath = string.Format(LOG_FILE_PATH_FORMAT, Application.persistentDataPath, LOG_FILE_NAME);

        if (!File.Exists(m_LogFilePath))
        {
            Debug.Log("LogCatcher Will create log file.");
            Directory.CreateDirectory(Path.GetDirectoryName(m_LogFilePath));
            StreamWriter sw = File.CreateText(m_LogFilePath);
            sw.Close();
            Debug.Log("LogCatcher Will create log file created.");
        }
        Debug.Log("LogCatcher Init completed!");
        // The threaded variant also reports messages logged from threads other than the main one.
        Application.logMessageReceivedThreaded += OnLogReceived;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Application.logMessageReceivedThreaded -= OnLogReceived;
    }


    private void OnLogReceived(String aLog, String aStackTrace, LogType aLogType)
    {
        if (m_EnableLogToFile)
        {
            AppendLogToBuffer(aLog, aStackTrace, aLogType);

            // Unity orders LogType as Error 0, Assert 1, Warning 2, Log 3, Exception 4. Only Error
            // and Assert pass this test, so Warning, Log and Exception messages wait for Update.
            if (aLogType < LogType.Warning || aLogType > LogType.Exception)
            {
                FlushBufferIntoFile();
            }
        }
    }

    private void AppendLogToBuffer(String aLog, String aStackTrace, LogType aLogType)
    {
        m_LogBuffer += aLog + EOL;
        // Stack traces are kept only for those same Error and Assert messages.
        if (aLogType < LogType.Warning || aLogType > LogType.Exception)
        {
            m_LogBuffer += aStackTrace + EOL;
        }
    }

    private void FlushBufferIntoFile()
    {
        // While a write is in progress the flush is skipped, and the buffer waits for a later
        // flush.
        if (m_LogBuffer != string.Empty && !m_IsWritingLog)
        {
            m_IsWritingLog = true;
            File.AppendAllText(m_LogFilePath, m_LogBuffer);
            m_LogBuffer = string.Empty;
            m_IsWritingLog = false;
        }
    }

	// Flush log to file if not empty
	void Update()
	{
		if( m_LogBuffer != string.Empty )
		{
			FlushBufferIntoFile();
		}
	}
#endregion
}
#endregion
