/*
 * A single setting key and value, carried as a resource with its own Href and creation time.
 */
namespace TalroRo.Models.API
{
    public class ApiSetting : Resource
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
