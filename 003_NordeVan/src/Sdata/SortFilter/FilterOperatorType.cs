using NordeVan.Administration;

namespace NordeVan.Sdata.SortFilter
{
	/// <summary>
	///  use to tell : how to compare the given filter expression to each item.
	/// </summary>
	public static class FilterOperatorType
	{
		/// <summary>
		/// Lowercase tokens sent as filter operators; "like_s" and "like_e" are separate variants
		/// of "like".
		/// </summary>
		public const string NONE = "none";
		public const string EMPTY = "empty";
		public const string NOTEMPTY = "notempty";
		public const string LIKE = "like";
		public const string LIKE_S = "like_s";
		public const string LIKE_E = "like_e";
		/// <summary>
		/// ge, gt, le and lt are ordered comparisons; eq and ne test equality.
		/// </summary>
		public const string GE = "ge";
		public const string GT = "gt";
		public const string LE = "le";
		public const string LT = "lt";
		public const string EQ = "eq";
		public const string NE = "ne";
	}
}
