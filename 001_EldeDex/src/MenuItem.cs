/*
 * Holds twelve string properties with public getters and setters and no logic, so each value,
 * including _id, stays null until something assigns it.
 */
namespace EldeDex
{
    using Newtonsoft.Json;

    public class MenuItem
    {
        public string _id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string linkType { get; set; }
        public string entity { get; set; }
        public string representation { get; set; }
        public string facet { get; set; }
        public string fusionFunction { get; set; }
        public string requestName { get; set; }
        public string requestLevel { get; set; }
        public string statName { get; set; }
        public string url { get; set; }
    }
}
