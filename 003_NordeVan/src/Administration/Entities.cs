/*
 * Plain data classes for administration records, filled by Newtonsoft.Json through their public
 * settable properties; endpoint and role records inherit the id and description of the shared
 * base, while user records declare their own id.
 */
using Newtonsoft.Json;

namespace NordeVan.Administration
{
	public class AdminEntity
	{
		public string _id { get; set; }
		public string description { get; set; }
	}

	public static class ApplicationProtocol
	{
		public static readonly string syracuse = "syracuse";
		public static readonly string x3 = "x3";
	}

	public class EndpointEntity : AdminEntity
	{
		public string application { get; set; }
		public string contract { get; set; }
		public string dataset { get; set; }
		public string protocol { get; set; }
	}

	public class RoleEntity : AdminEntity
	{
		public string code { get; set; }
	}

	public class UserEntity
	{
		public string _id { get; set; }
		public string login { get; set; }
		public string firstName { get; set; }
		public string lastName { get; set; }
		public string email { get; set; }
	}
}
