/*
 * Pairs a success flag with a message for a validity result.
 */
using System;

namespace NordeVan.Publisher
{
    public class PublishDocumentValidity
    {
        public bool success { get; set; }
        public String message { get; set; }
    }
}
