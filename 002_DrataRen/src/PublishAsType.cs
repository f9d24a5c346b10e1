namespace DrataRen
{
    /// <summary>What WordPage.PublishAs publishes the document as.</summary>
    public enum PublishAsType { NewDocument, WordTemplate, MailMergeTemplate }
}
