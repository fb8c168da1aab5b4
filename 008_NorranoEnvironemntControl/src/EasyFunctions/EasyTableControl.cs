/*
 * Thin wrapper over EasyTableComWrapper that passes through its file path, its existence check,
 * its file update and its language-pack query. After either constructor, m_easyTableMgr is never
 * null.
 */
using P = Norrano.EasyFunctions;

namespace Norrano.EnvironemntControl.EasyFunctions
{
	/// <summary>
	/// 開放管理功能，如判斷是否EasySetupTable存在及目前System SMI狀態下的EasySetupTable檔案的完整路徑。
	/// </summary>
	public class EasyTableControl
	{
		private P.EasyTableComWrapper m_easyTableMgr;
		
		public EasyTableControl()
		{
			m_easyTableMgr = new P.EasyTableComWrapper();
		}
		
		/// <summary>
		/// The given wrapper is stored by reference. Null falls back to a fresh instance.
		/// </summary>
		public EasyTableControl(P.EasyTableComWrapper oEasyTableComWrapper)
		{
			if (oEasyTableComWrapper != null)
				m_easyTableMgr = oEasyTableComWrapper;
			else
				m_easyTableMgr = new P.EasyTableComWrapper();
		}
		
		/// <summary>
		/// 取得System SMI Table完整路徑。
		/// </summary>
		public string FilePath
		{
			get
			{
				return m_easyTableMgr.FilePath;
			}
		}

		/// <summary>
		/// 檢查System SMI Table是否存在。
		/// </summary>
		public bool FileExists
		{
			get
			{
				return m_easyTableMgr.FileExists;
			}
		}
		
		/// <summary>
		/// 更新System SMI Table檔案。
		/// </summary>
		public void UpdateSmiDataFile()
		{
			// Exceptions from the update are rethrown unchanged, with their original stack.
			try
			{
				m_easyTableMgr.UpdateFile();
			}
			catch ( System.Exception )
			{
				throw ;
			}
		}
		
		/// <summary>
		/// 是否支援語言包英文選單顯示。
		/// </summary>
		/// 
		/// <returns>支援語言包回true，反之回false。</returns>
		public bool IsLanguagePackSupported()
		{
			return m_easyTableMgr.IsLanguagePackSupported();
		}
	}
}
