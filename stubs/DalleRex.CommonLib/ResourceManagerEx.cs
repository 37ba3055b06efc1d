// Stand-in replacement for the maker's DalleRex.CommonLib library: only the members this project calls.
using System.Reflection;
using System.Resources;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// A resource manager whose strings are never null.
	/// </summary>
	public class ResourceManagerEx : ResourceManager
	{
		public ResourceManagerEx(string baseName, Assembly assembly) : base(baseName, assembly)
		{
		}

		/// <summary>
		/// The string for the key in the current UI culture, or "" when there is no such key.
		/// </summary>
		public override string GetString(string name)
		{
			return base.GetString(name) ?? string.Empty;
		}
	}
}
