/*
 * Achievement list that uses the shared id-keyed collection and adds nothing of its own.
 */
namespace ralnoBex.GameCenter
{
    public class uxAchievementsCollection : uxGameCenterObjectsCollection<uxAchievement>
    {
        public uxAchievementsCollection()
            : base()
        { }
    }
}
