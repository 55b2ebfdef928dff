/*
 * Region whitelist with a global-update flag. The constructor starts region_info as an empty list
 * rather than null, so it can be enumerated straight away.
 */
using System.Collections.Generic;

namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class WhitelistModel
    {
        public WhitelistModel()
        {
            region_info = new List<RegionItem>();
        }


        public bool is_global_update { get; set; }

        public List<RegionItem> region_info { get; set; }
    }

    public class RegionItem
    {
        public string region_name { get; set; }

        public string region_code { get; set; }


    }
}
