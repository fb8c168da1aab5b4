namespace Norrano.EnvironemntControl.OCPanel
{
    using System.Collections.Generic;

    internal static class FindData
    {
        /// <summary>
        /// Position of the first OC panel item with the application ID, or -1.
        /// </summary>
        public static int IndexOf(int applicationID, ref List<OCPanelConfigData> sourceConfigDatas)
        {
            return sourceConfigDatas.FindIndex(item => item.ApplicationID == applicationID);
        }
    }
}
