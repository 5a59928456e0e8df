/*
 * Four command kinds; NONE comes first, so it is the enum's default value 0.
 */
namespace SwitchApp.Class
{
    public enum CommandType
    {
        NONE,
        NOTHING,
        DELETE,
        SAVE
    }
}
