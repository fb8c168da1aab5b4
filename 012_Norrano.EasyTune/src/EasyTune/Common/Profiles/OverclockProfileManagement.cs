using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Norrano.SystemManagement;
using Norrano.WinRegistry;
using Norrano.Xml;

namespace Norrano.EasyTune.Common.Profiles
{
    /// <summary>
    /// Overclock profiles: XML files that hold groups of SaveTunningConfigData. Writing a profile
    /// replaces the entries of the same application id wherever they are, and adds the others to
    /// the group at the same position. The numbered profiles lie in the Profile folder beside the
    /// program; the registry keeps which of them is current (0: none chosen).
    /// </summary>
    public class OverclockProfileManagement
    {
        #region Constants

        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";
        private const string REG_CURRENT_PROFILE_INDEX = "OverclockProfileIndex";
        private const string STR_PROFILE_FOLDER_NAME = "Profile";
        private const string STR_PROFILE_FILE_NAME = "OverclockProfile{0}.xml";

        #endregion

        #region Properties

        public int StartIndex
        {
            get { return 1; }
        }

        public int MaxCount
        {
            get { return 2; }
        }

        #endregion

        #region Public Methods

        public void GetCurrentProfileIndex(out int pProfileIndex)
        {
            UInt32 index = 0;

            new RegistryKeyHandle().ReadDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_CURRENT_PROFILE_INDEX, ref index);
            pProfileIndex = (int)index;
        }

        /// <summary>
        /// Writes the ratio, base clock, memory, voltage and advanced groups to a numbered profile.
        /// </summary>
        public void WriteConfig(int profileIndex, ref List<SaveTunningConfigData> pRatioDatas, ref List<SaveTunningConfigData> pBCLKDatas,
                                ref List<SaveTunningConfigData> pMemDatas, ref List<SaveTunningConfigData> pVoltageDatas,
                                ref List<SaveTunningConfigData> pAdvanceDatas)
        {
            Write(FilePathOf(profileIndex), pRatioDatas, pBCLKDatas, pMemDatas, pVoltageDatas, pAdvanceDatas);
        }

        /// <summary>
        /// Writes the power frequency, phase and voltage groups to the current profile.
        /// </summary>
        public void WritePowerConfig(ref List<SaveTunningConfigData> pFrequencyDatas, ref List<SaveTunningConfigData> pPhaseDatas,
                                     ref List<SaveTunningConfigData> pVoltageDatas)
        {
            int profileIndex = 0;

            GetCurrentProfileIndex(out profileIndex);
            Write(FilePathOf(profileIndex), pFrequencyDatas, pPhaseDatas, pVoltageDatas);
        }

        /// <summary>
        /// Lays the values of a profile file over the items of the six lists, matched by application
        /// id: the current values when bReadValue is set, the editable flags when bReadEditable is.
        /// pLoaded tells whether the file could be read.
        /// </summary>
        public void ReadConfig(string filePath, ref List<TuningConfigData> pDatas1, ref List<TuningConfigData> pDatas2,
                               ref List<TuningConfigData> pDatas3, ref List<TuningConfigData> pDatas4,
                               ref List<TuningConfigData> pDatas5, ref List<TuningConfigData> pDatas6,
                               bool bReadValue, bool bReadEditable, out bool pLoaded)
        {
            List<List<SaveTunningConfigData>> groups = null;
            List<TuningConfigData> datas = new List<TuningConfigData>();

            pLoaded = false;
            try
            {
                groups = Read(filePath);
            }
            catch (Exception)
            {
                return;
            }

            foreach (List<TuningConfigData> list in new[] { pDatas1, pDatas2, pDatas3, pDatas4, pDatas5, pDatas6 })
            {
                datas.AddRange(list);
            }

            foreach (SaveTunningConfigData save in groups.SelectMany(group => group))
            {
                foreach (TuningConfigData data in datas.Where(d => d.ApplicationId == save.ApplicationId))
                {
                    data.CurrentValue = bReadValue ? save.CurrentValue : data.CurrentValue;
                    data.IsEditable = bReadEditable ? save.IsEditable : data.IsEditable;
                }
            }

            pLoaded = true;
        }

        #endregion

        #region Internal Methods

        internal static string FilePathOf(int profileIndex)
        {
            return Path.Combine(WorkingDirectory.GetCurrentDirectory(true), STR_PROFILE_FOLDER_NAME, String.Format(STR_PROFILE_FILE_NAME, profileIndex));
        }

        internal static List<List<SaveTunningConfigData>> Read(string filePath)
        {
            return XmlGenerater.SerializeObjectFromXML<List<List<SaveTunningConfigData>>>(filePath);
        }

        /// <summary>
        /// Fills the lists with the groups of a profile in order; the groups beyond the last list
        /// go into the last list, so every entry is read whatever the number of lists.
        /// </summary>
        internal static void Read(string filePath, params List<SaveTunningConfigData>[] pLists)
        {
            List<List<SaveTunningConfigData>> groups = Read(filePath);

            foreach (List<SaveTunningConfigData> list in pLists)
            {
                list.Clear();
            }

            for (int i = 0; i < groups.Count; i++)
            {
                pLists[Math.Min(i, pLists.Length - 1)].AddRange(groups[i]);
            }
        }

        internal static void Write(string filePath, params List<SaveTunningConfigData>[] pLists)
        {
            List<List<SaveTunningConfigData>> groups = File.Exists(filePath) ? Read(filePath) : new List<List<SaveTunningConfigData>>();

            for (int i = 0; i < pLists.Length; i++)
            {
                if (groups.Count <= i)
                {
                    groups.Add(new List<SaveTunningConfigData>());
                }

                foreach (SaveTunningConfigData data in pLists[i])
                {
                    List<SaveTunningConfigData> group = groups.FirstOrDefault(g => g.Exists(d => d.ApplicationId == data.ApplicationId));
                    if (group == null)
                    {
                        groups[i].Add(data);
                    }
                    else
                    {
                        group[group.FindIndex(d => d.ApplicationId == data.ApplicationId)] = data;
                    }
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            XmlGenerater.SerializeObjectToXML<List<List<SaveTunningConfigData>>>(groups, filePath);
        }

        #endregion
    }
}
