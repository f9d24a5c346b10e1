namespace NordeVan
{
	/// <summary>
	/// Specify the target of the addin : to integrate to and Excel, a Word or an Outlook Syracuse server
	/// </summary>
	public enum AddinType { Excel = 0, Word = 1, Outlook = 3 }
}
