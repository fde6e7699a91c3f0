// Stand-in for the host's ESRI.ArcGIS.ADF.CATIDs namespace: component categories. Register and
// Unregister record the CLSID of the registry key they are given, so the host knows what the
// add-in registered.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.ADF.CATIDs
{
	public class ComponentCategory
	{
		private List<Guid> m_clsids = new List<Guid>();

		/// <summary>
		/// The key ends with the CLSID in braces: HKEY_CLASSES_ROOT\CLSID\{guid}.
		/// </summary>
		private static Guid ClsidOf(string regKey)
		{
			return new Guid(regKey.Substring(regKey.LastIndexOf('{')));
		}

		public void Register(string regKey)
		{
			if (!m_clsids.Contains(ClsidOf(regKey))) m_clsids.Add(ClsidOf(regKey));
		}

		public void Unregister(string regKey)
		{
			m_clsids.Remove(ClsidOf(regKey));
		}

		public Guid[] CLSIDs
		{
			get { return m_clsids.ToArray(); }
		}
	}

	public static class MxExtension
	{
		public static readonly ComponentCategory Category = new ComponentCategory();
		public static void Register(string regKey) { Category.Register(regKey); }
		public static void Unregister(string regKey) { Category.Unregister(regKey); }
	}

	public static class MxCommands
	{
		public static readonly ComponentCategory Category = new ComponentCategory();
		public static void Register(string regKey) { Category.Register(regKey); }
		public static void Unregister(string regKey) { Category.Unregister(regKey); }
	}

	public static class MxCommandBars
	{
		public static readonly ComponentCategory Category = new ComponentCategory();
		public static void Register(string regKey) { Category.Register(regKey); }
		public static void Unregister(string regKey) { Category.Unregister(regKey); }
	}

	public static class MxDockableWindows
	{
		public static readonly ComponentCategory Category = new ComponentCategory();
		public static void Register(string regKey) { Category.Register(regKey); }
		public static void Unregister(string regKey) { Category.Unregister(regKey); }
	}
}
