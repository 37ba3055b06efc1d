// Stand-in replacement for the maker's DalleRex.CommonData library: only the members this project calls.
namespace DalleRex.CommonData
{
	/// <summary>
	/// How a channel's readings are stored.
	/// </summary>
	public enum ReadingsTypeEnum
	{
		HighResolution,
	}
}
