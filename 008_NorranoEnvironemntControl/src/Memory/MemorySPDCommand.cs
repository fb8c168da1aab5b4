/*
 * Runs the spddump tool from the executable directory, waits for it to write its XML dump, and
 * deserializes each child element of the dump into a MemoryInfo cached in m_memoryInfos. The
 * constructor does all of this and swallows any failure, so a failed run leaves Count at 0 and
 * MemoryType unset. GetInfo hands the cached entries to callers.
 */
using System;
using System.IO;
using System.Management;
using Norrano.SystemManagement;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Norrano.EnvironemntControl.Memory
{
    public class MemorySPDCommand : Norrano.Xml.XmlBaseFile
    {
        private const string STR_EXE_SPDDUMP = "spddump.exe";
        private const string STR_XML_SPDDUMP = "SPD_Dump.XML";

        private WorkingDirectory m_workingDir;
        private MemoryInfoCollection m_memoryInfos;
        public MemorySPDCommand()
        {
            m_workingDir = new WorkingDirectory(true);
            FilePath = Path.Combine(m_workingDir.ExeDirectory, STR_XML_SPDDUMP);
            try
            {
                m_memoryInfos = new MemoryInfoCollection();
                RetrieveInfo(ref m_memoryInfos);
                if (m_memoryInfos.Count == 0)
                    return;

                //長度大於0
                if (m_memoryInfos.Count > 0)
                {
                    // Count is taken before null entries are removed, so it includes any entries
                    // RemoveNullitem drops.
                    Count = m_memoryInfos.Count;
                    m_memoryInfos.RemoveNullitem();
                    Capacity = 0 * m_memoryInfos.Count;

                    // The type comes from the first module only. SDRAM reports as DDR1, and any
                    // type not listed falls back to DDR3.
                    if (MODULE_TYPE.SDRAM == m_memoryInfos[0].Module_Type)
                    {
                        MemoryType = "DDR1";
                    }
                    else if (MODULE_TYPE.DDR2SDRAM == m_memoryInfos[0].Module_Type)
                    {
                        MemoryType = "DDR2";
                    }
                    else if (MODULE_TYPE.DDR3SDRAM == m_memoryInfos[0].Module_Type)
                    {
                        MemoryType = "DDR3";
                    }
                    else if (MODULE_TYPE.DDR4SDRAM == m_memoryInfos[0].Module_Type)
                    {
                        MemoryType = "DDR4";
                    }
                    else
                    {
                        MemoryType = "DDR3";
                    }
                }
            }
            catch
            {
            }
        }

        public int Count
        {
            get;
            set;
        }

        public long Capacity
        {
            get;
            set;
        }

        public string MemoryType
        {
            get;
            set;
        }

        /// <summary>
        /// Clears the caller's collection, then adds each cached entry; an empty cache leaves it
        /// empty.
        /// </summary>
        public void GetInfo(ref MemoryInfoCollection pMemoryInfos)
        {
            if(pMemoryInfos.Count > 0)
                pMemoryInfos.Clear();
            if (m_memoryInfos.Count == 0)
                return;

            try
            {
                MemoryInfo tmpMemoryInfo;
                foreach (MemoryInfo item in m_memoryInfos)
                {
                    tmpMemoryInfo = new MemoryInfo();
                    tmpMemoryInfo = item;
                    pMemoryInfos.Add(tmpMemoryInfo);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sums the Capacity property, in bytes, over every Win32_PhysicalMemory instance returned
        /// by WMI. Two 8 GiB modules give 17179869184.
        /// </summary>
        private void RetrieveTotalMemorySize(out long memoryCapacity)
        {
            memoryCapacity = 0;

            try
            {
                ManagementScope scope = new ManagementScope();
                ObjectQuery query = new ObjectQuery("SELECT Capacity FROM Win32_PhysicalMemory");
                ManagementObjectSearcher search = new ManagementObjectSearcher(scope, query);
                ManagementObjectCollection items = search.Get();
                long memoryCaps = 0;
                long eachMemoryCaps = 0;
                foreach (ManagementObject obj in items)
                {
                    eachMemoryCaps = Convert.ToInt64(obj["Capacity"]);
                    memoryCaps = memoryCaps + eachMemoryCaps;
                }

                memoryCapacity = memoryCaps;
            }
            catch
            {
                throw;
            }
        }

        private void RetrieveInfo(ref MemoryInfoCollection pMemoryInfos)
        {
            bool result = false;
            if (pMemoryInfos.Count > 0)
                pMemoryInfos.Clear();

            try
            {
                int count = 0;
                // The tool is run at most twice. Each run can wait about 10.5 seconds, so the
                // worst case is about 21 seconds.
                for (count = 0; count < 2; count++)
                {
                    result = ExeCommandLine();
                    if (result == true)
                        break;
                }
                // If neither run produced the dump, the collection stays empty.
                if (result == false)
                    return;

                XElement xmlLoad = XElement.Load(FilePath);
                // Each direct child of the root is one module record. A failure while
                // deserializing stops the loop and is swallowed, keeping the records added so far.
                foreach (XElement xElement in xmlLoad.Elements())
                {
                    MemoryInfo data = DeSerializer(xElement);
                    pMemoryInfos.Add(data);
                }
            }
            catch
            {

            }
        }

        private bool ExeCommandLine()
        {
            bool bResult;
            AppProcess appProcess;
            string strExePath = string.Empty;

            bResult = false;
            strExePath = string.Empty;
            try
            {
                // A leftover dump is removed first, so its presence afterwards shows that this run
                // wrote it.
                if (Exists == true)
                    File.Delete(FilePath);
                strExePath = Path.Combine(m_workingDir.ExeDirectory, STR_EXE_SPDDUMP);
                
                appProcess = new AppProcess();
                appProcess.Initialize(strExePath);
                appProcess.Start();
                // Polls every 500 ms for up to 20 checks, about 10 seconds, and stops early once
                // the process has exited.
                for (int interval = 0; interval < 20; interval++)
                {
                    System.Threading.Thread.Sleep(500);
                    if (!appProcess.IsProcessExist())
                        break;
                }

                // The dump file's existence is the success signal. One more 500 ms wait covers a
                // write that finishes just after the polling ends.
                bResult = Exists;
                if (!bResult)
                {
                    System.Threading.Thread.Sleep(500);
                    bResult = Exists;
                }
            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        private MemoryInfo DeSerializer(XElement element)
        {
            // XmlSerializer requires the element's name to match the XML root name of MemoryInfo.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(MemoryInfo));
            MemoryInfo data = (MemoryInfo)xmlSerializer.Deserialize(element.CreateReader());
            return data;
        }
    }
}
