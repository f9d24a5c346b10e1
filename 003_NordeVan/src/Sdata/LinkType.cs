/*
 * Link kind names as string constants, each prefixed with a dollar sign; being const, their values
 * are compiled into any code that references them.
 */
namespace NordeVan.Sdata
{
	public static class LinkType
	{
		public const string representation = "$representation";
		public const string function = "$function";
		public const string dashboard = "$dashboard";
		public const string external = "$external";
		public const string etna = "$etna";
		public const string calendar = "$calendar";
		public const string request = "$request";
		public const string stats = "$stats";
		public const string process = "$process";
		public const string hrm = "$hrm";
	}
}
