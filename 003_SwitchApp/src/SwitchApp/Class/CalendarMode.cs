/*
 * Lists the calendar scheduling modes, with None meaning no mode is chosen.
 */
namespace SwitchApp.Class
{
    public enum CalendarMode
    {
        None,
        Daily,
        WeekWeekend,
        SpecialDays
    }
}
