/*
 * Enumerates the view types: screen, world and local.
 */
namespace Alpha
{
    public enum ViewType
    {
        Screen,
        World,
        Local
    }
}
