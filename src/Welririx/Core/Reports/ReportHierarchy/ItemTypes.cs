namespace Welririx.Core.Reports.ReportHierarchy
{
	/// <summary>
	/// Enumerator for the reporting structure item types.
	/// </summary>
	public enum ItemTypes
	{
		/// <summary>
		/// Values are explicit, so integer casts keep their meaning if members are reordered.
		/// </summary>
		Root = 0,
		Family = 1,
		Page = 2,
		Report = 3,
		Group = 4
	}
}
