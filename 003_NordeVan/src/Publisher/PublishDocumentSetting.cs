/*
 * Arrays of selectable owners, teams, tags and storages. The template variant keeps those same
 * arrays and adds endpoints and purpose strings.
 */
using NordeVan.Administration;
using System;

namespace NordeVan.Publisher
{
    public class PublishDocumentSetting
    {
        public DocumentOwner[] owners { get; set; }
        public AdminEntity[] teams { get; set; }
        public AdminEntity[] tags { get; set; }
        public AdminEntity[] storages { get; set; }
    }

    public class PublishDocumentTemplateSetting : PublishDocumentSetting
    {
        public EndpointEntity[] endpoints { get; set; }
        public String[] purposes { get; set; }
    }
}
