/*
 * Bundles a settings map with a list of navigation items. Neither is initialized, so both start
 * null.
 */
using System.Collections.Generic;

namespace Forms.Common.Navigation
{
    public class ConfigurationModel
    {
        public Dictionary<string, string> Settings { get; set; }
        public List<NavigationItemModel> NavigationItems { get; set; }
    }
}
