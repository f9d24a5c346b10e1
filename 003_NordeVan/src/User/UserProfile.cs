/*
 * Profile returned by the getProfile service and deserialized by Session.FetchProfile. It holds
 * the selected role, endpoint and locale, the lists they are chosen from, the user, and the add-in
 * version that CheckAddinVersion compares.
 */
using Newtonsoft.Json;
using NordeVan.Administration;
using System.Collections.Generic;

namespace NordeVan.User
{
    public class UserProfile
    {
        public string AddinVersion { get; set; }
        public RoleEntity selectedRole { get; set; }
        public EndpointEntity selectedEndpoint { get; set; }
        public LocalePreferenceEntity selectedLocale { get; set; }
        [JsonProperty("user")]
        public UserEntity User { get; set; }

        [JsonProperty("endpoints")]
        public List<EndpointEntity> Endpoints { get; set; }

        [JsonProperty("roles")]
        public List<RoleEntity> Roles { get; set; }

        [JsonProperty("locales")]
        public List<LocalePreferenceEntity> Locales { get; set; }
    }
}
