/*
 * Data-holder hierarchy: PublishDataset extends AdminEntity with an identifier, an owner, team and
 * tag lists, a URL and a read-only flag. PublishDocument and PublishTemplate inherit all of those
 * fields and add their own. Every member is a public field rather than a property.
 */
using NordeVan.Administration;
using System.Collections.Generic;

namespace NordeVan.Publisher
{
    public class PublishDataset : AdminEntity
    {
        public string uuid;
        public AdminEntity owner;
        public List<AdminEntity> teams;
        public List<AdminEntity> tags;
        public string url;
        public bool isReadOnly;
    }

    /// <summary>
    /// Adds only a storage volume reference to the inherited dataset fields.
    /// </summary>
    public class PublishDocument : PublishDataset
    {
        public AdminEntity storageVolume;
    }

    /// <summary>
    /// Adds a code, an endpoint reference and several classification strings to the inherited
    /// dataset fields.
    /// </summary>
    public class PublishTemplate: PublishDataset
    {
        public string code;
        public AdminEntity endpoint;
        public string activ;
        public string leg;
        public string cpy;
        public string templatePurpose;
        public string templateClass;
        public string templateType;
        public string localeCode;
    }
}
