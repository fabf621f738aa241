// Stand-in for the pendant application's resource loading (the host program can't be had here):
// the string table embedded in the owner's assembly.
using System.Linq;
using System.Reflection;

namespace DRAVEVIO.Robotics.Paint.Resources
{
	public class Resources
	{
		private readonly System.Resources.ResourceManager m_Manager;

		internal Resources(System.Resources.ResourceManager manager)
		{
			m_Manager = manager;
		}

		public string GetString(string id)
		{
			return m_Manager.GetString(id);
		}
	}

	public class ResourceManager
	{
		public static ResourceManager Instance { get; } = new ResourceManager();

		/// <summary>
		/// Each assembly embeds one string table; it is read from the assembly that declares the
		/// owner's type.
		/// </summary>
		public Resources LoadResources(object owner)
		{
			Assembly assembly = owner.GetType().Assembly;
			string table = assembly.GetManifestResourceNames().First(name => name.EndsWith(".resources"));
			return new Resources(new System.Resources.ResourceManager(table.Substring(0, table.Length - ".resources".Length), assembly));
		}
	}
}
