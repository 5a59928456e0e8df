/*
 * Internal list display modes: daily, week/weekend, or special days.
 */
namespace SwitchApp.Page.CommandSwitch
{
    internal enum ListViewMode
    {
        Daily,
        WeekWeekend,
        SpecialDays
    }
}
