/*
 * Facet names as string constants, each prefixed with a dollar sign.
 */
namespace NordeVan.Sdata
{
	public static class FacetType
	{
		public const string query = "$query";
		public const string cube = "$cube";
		public const string details = "$details";
		public const string edit = "$edit";
		public const string create = "$create";
	}
}
