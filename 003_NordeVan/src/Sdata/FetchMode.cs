namespace NordeVan.Sdata
{
	/// <summary>
	/// result fetch mode
	/// </summary>
	public enum FetchMode { all, proto, data }
}
