/*
 * Progress toward an achievement with its point value, name, and description.
 */
namespace Trashman.Profile
{
	public struct AchievementData {
        public int MaxCount;
        public int CurrentCount;
        public int Point;
        public string Description;
        public string Name;
    }
}
