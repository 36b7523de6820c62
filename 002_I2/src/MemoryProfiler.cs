/*
 * Measures the runtime memory of every Unity object currently loaded and writes comparison
 * snapshots to a CSV file. The size getters trigger a full scan through RefreshMemoryCounter when
 * at least a second of unscaled time has passed since the last one, then return cached values.
 * TakeMemorySnapShot runs a scan that also records each object and writes the CSV, split into
 * objects new since the previous snapshot and objects already present. It then moves the current
 * snapshot into the previous slot for the next comparison.
 */
using UnityEngine;
using System.IO;

public class MemoryProfiler
{
    //#0 Name
    //#1 Type
    //#2 GUID
    //#3 RootPath
    //#4 SizeInByte
    private const string DUMP_FILE_FORMAT = "{0}/MemoryDump.csv";           // Dump file location + Dump file name
    private const string DUMP_OBJECT_DATA_FORMAT = "{0};{1};{2};{3};{4}\n";
    private const string DUMP_DATA_HEADER = "Name;Type;GUID;RootPath;SizeInBytes\n";

    private const int BYTES_IN_KILOBYTE = 1024;
    private const int KILOBYTES_IN_MEGABYTE = 1024;

    /// <summary>
    /// Minimum seconds of unscaled time between rescans triggered by the getters. Because the last
    /// update time starts at 0, the getters return 0 until unscaled time reaches one second.
    /// </summary>
    private const float MEMORY_UPDATE_TIME = 1f;


    #region MEMBERS

    private int m_TotalResourcesMemoryInMb;
    private int m_TotalResourcesMemoryInKb;
    private int m_TotalResourcesMemoryInBytes;
    private float m_LastResourcesMemoryUpdateTime;
    /// <summary>
    /// Zero means no scan has run yet; RefreshMemoryVariables takes the first total as the minimum.
    /// </summary>
    private int m_MinMemoryInBytes;
    private int m_MaxMemoryInBytes;
    private ObjectSnapshot[] m_LastSnapshot;
    private ObjectSnapshot[] m_CurrentSnapshot;

    #endregion


    public MemoryProfiler()
    {
        // An empty previous snapshot makes the first dump list every object as new.
        m_LastSnapshot = new ObjectSnapshot[0];
    }


    private void GetTotalResourcesMemory(bool aTakeSnapShot = false)
    {
        // Get All Objects -> heavy-weight call
        Object[] objectList = Resources.FindObjectsOfTypeAll(typeof(Object));
        // Sizes are summed in an int, so the total is bounded by int range, about 2 GB.
        int resourceTotal = 0;
        int currentMemoryInBytes = 0;
        int objectCount = 0;

        if (aTakeSnapShot)
        {
            // Sized to the object count, so each object fills the slot matching its position in
            // the scan.
            m_CurrentSnapshot = new ObjectSnapshot[objectList.Length];
        }

        foreach (Object currentObject in objectList)
        {
            currentMemoryInBytes = Profiler.GetRuntimeMemorySize(currentObject);
            resourceTotal += currentMemoryInBytes;

            if (aTakeSnapShot)
            {
                // The struct is filled as a local and then copied into the array.
                ObjectSnapshot currentObjSnapshot = new ObjectSnapshot();
                currentObjSnapshot.Init(currentObject, currentMemoryInBytes);
                m_CurrentSnapshot[objectCount] = currentObjSnapshot;
            }
            objectCount++;
        }

        // Runs for both kinds of scan, so taking a snapshot also refreshes the counters and the
        // update time.
        RefreshMemoryVariables(resourceTotal);
    }


    private void RefreshMemoryVariables(int aMemoryInbytes)
    {
        if (m_MinMemoryInBytes == 0)
        {
            m_MinMemoryInBytes = aMemoryInbytes;
        }
        else if (aMemoryInbytes < m_MinMemoryInBytes)
        {
            m_MinMemoryInBytes = aMemoryInbytes;
        }

        if (aMemoryInbytes > m_MaxMemoryInBytes)
        {
            m_MaxMemoryInBytes = aMemoryInbytes;
        }

        m_TotalResourcesMemoryInBytes = aMemoryInbytes;
        // Integer division truncates at each step: 5,000,000 bytes give 4,882 KB and then 4 MB.
        m_TotalResourcesMemoryInKb = aMemoryInbytes / BYTES_IN_KILOBYTE;
        m_TotalResourcesMemoryInMb = m_TotalResourcesMemoryInKb / KILOBYTES_IN_MEGABYTE;

        m_LastResourcesMemoryUpdateTime = Time.unscaledTime;
    }


    private void RefreshMemoryCounter()
    {
        float currentTime = Time.unscaledTime;
        float deltaTime = currentTime - m_LastResourcesMemoryUpdateTime;

        if (deltaTime >= MEMORY_UPDATE_TIME)
        {
            GetTotalResourcesMemory(false);
        }
    }
    

    private void DumpMemorySnapShotResult()
    {
        string dumpFilePath = string.Format(DUMP_FILE_FORMAT, Application.persistentDataPath);
        string newObjectsData = string.Empty;
        string persistentObjectsData = string.Empty;

        if (File.Exists(dumpFilePath))
        {
            File.Delete(dumpFilePath);
        }

        // Each current object goes to the persistent list if the previous snapshot holds a match,
        // otherwise to the new list. The check is a linear scan of the previous snapshot for every
        // object.
        foreach (ObjectSnapshot currentObjSnapshot in m_CurrentSnapshot)
        {
            if (IsObjectSnapshotPresentInSnapshot(currentObjSnapshot, m_LastSnapshot))
            {
                persistentObjectsData += currentObjSnapshot.ToCsvData();
            }
            else
            {
                newObjectsData += currentObjSnapshot.ToCsvData();
            }
        }

        string currentMemorySnapshotTextCsv = GetMemorySnapShotTextCsv(newObjectsData, persistentObjectsData);

        // The file holds only the latest snapshot, since any earlier dump at the same path was
        // deleted above.
        File.WriteAllText(dumpFilePath, currentMemorySnapshotTextCsv);
    }


    private bool IsObjectSnapshotPresentInSnapshot(ObjectSnapshot aObjSnapshot, ObjectSnapshot[] aSnapshotInfo)
    {
        bool isPresentInSnapshot = false;

        foreach (ObjectSnapshot currentSnapshotObj in aSnapshotInfo)
        {
            if (aObjSnapshot.IsTheSame(currentSnapshotObj))
            {
                isPresentInSnapshot = true;
                break;
            }
        }

        return isPresentInSnapshot;
    }

    
    private string GetMemorySnapShotTextCsv(string aNewObjectsText, string aPersistentObjectsText)
    {
        string csvSnapshotData = string.Empty;

        // Three sections, each with the header and separated by blank lines: new objects,
        // persistent objects, then every object in the current snapshot.
        csvSnapshotData += DUMP_DATA_HEADER;
        csvSnapshotData += aNewObjectsText;

        csvSnapshotData += "\n\n\n\n";
        csvSnapshotData += DUMP_DATA_HEADER;
        csvSnapshotData += aPersistentObjectsText;

        csvSnapshotData += "\n\n\n\n";
        csvSnapshotData += DUMP_DATA_HEADER;
        foreach (ObjectSnapshot currentObjSnapshot in m_CurrentSnapshot)
        {
            csvSnapshotData += currentObjSnapshot.ToCsvData();
        }

        return csvSnapshotData;
    }


    private void PrepareForNextSnapshot()
    {
        // Must run after the dump, which reads m_CurrentSnapshot; the next TakeMemorySnapShot
        // rebuilds the cleared current snapshot.
        m_LastSnapshot = m_CurrentSnapshot;
        m_CurrentSnapshot = null;
    }


    public void TakeMemorySnapShot()
    {
        // The order matters: the scan fills m_CurrentSnapshot, the dump compares it with
        // m_LastSnapshot, and only then are the two rotated.
        GetTotalResourcesMemory(aTakeSnapShot: true);
        DumpMemorySnapShotResult();
        PrepareForNextSnapshot();
    }


    #region GETTER/SETTER


    /// <summary>
    /// Each getter may run a full scan first, so reading several in a row costs at most one scan
    /// per second.
    /// </summary>
    public int TotalResourcesMemoryInMb
    {
        get
        {
            RefreshMemoryCounter();
            return m_TotalResourcesMemoryInMb;
        }
    }
    public int TotalResourcesMemoryInKb
    {
        get
        {
            RefreshMemoryCounter();
            return m_TotalResourcesMemoryInKb;
        }
    }
    public int TotalResourcesMemoryInBytes
    {
        get
        {
            RefreshMemoryCounter();
            return m_TotalResourcesMemoryInBytes;
        }
    }
    public int MinMemoryInBytes
    {
        get
        {
            RefreshMemoryCounter();
            return m_MinMemoryInBytes;
        }
    }
    public int MaxMemoryInBytes
    {
        get
        {
            RefreshMemoryCounter();
            return m_MaxMemoryInBytes;
        }
    }

    #endregion


    /// <summary>
    /// Per-object record kept for comparing snapshots and writing CSV rows.
    /// </summary>
    private struct ObjectSnapshot
    {
        public string m_Name;
        public int m_GUID;
        public string m_RootPath;
        public string m_Type;
        public int m_MemSizeInBytes;

        public void Init(Object aObject, int aObjectMemoryInBytes)
        {
            m_Name = aObject.name;
            m_GUID = aObject.GetInstanceID();

            // Objects that are not GameObjects keep a null root path.
            if (aObject is GameObject)
            {
                m_RootPath = BuildPathFromRoot((GameObject)aObject);
            }

            m_Type = aObject.GetType().FullName;
            m_MemSizeInBytes = aObjectMemoryInBytes;
        }


        public bool IsTheSame(ObjectSnapshot aSnapshotObject)
        {
            // Two records match when they share an instance ID, or when name, type and root path
            // are all equal.
            if (m_GUID == aSnapshotObject.m_GUID)
            {
                return true;
            }

            if (m_Name == aSnapshotObject.m_Name
                && m_Type == aSnapshotObject.m_Type
                && m_RootPath == aSnapshotObject.m_RootPath)
            {
                return true;
            }

            return false;
        }


        public string ToCsvData()
        {
            return string.Format(DUMP_OBJECT_DATA_FORMAT, m_Name, m_Type, m_GUID, m_RootPath, m_MemSizeInBytes);
        }


        private string BuildPathFromRoot(GameObject aGameObject)
        {
            string objectPath = string.Empty;
            return objectPath;
        }
    }
}
