/*
 * Plain data holder for a document owner's identifier, login and name.
 */
namespace NordeVan.Publisher
{
    public class DocumentOwner
    {
        public string _id { get; set; }
        public string login { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
    }
}
