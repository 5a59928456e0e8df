using System;

namespace SwitchApp.Class
{
    /// <summary>
    /// An entry of the menu: its title and the page (or LogicService for "detach all") it opens
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }

        public Type TargetType { get; set; }
    }
}
