/*
 * The two worlds, each with its own stored mystery box claim time.
 */
namespace BrataRen.CityMerge.WorldArea
{
    public enum WorldType
    {
        City,
        Winter
    }
}
