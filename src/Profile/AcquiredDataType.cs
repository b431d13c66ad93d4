namespace Trashman.Profile
{
	/// <summary>
	/// Upgrades kept in UserProfile.AcquiredData beside the data cubes, whose ids are the
	/// DataCubeType values (0 to 27); the upgrades are numbered after them.
	/// </summary>
	public enum AcquiredDataType
	{
		Max_Hp_1 = 100,
		Max_Hp_2,
		Max_Hp_3,
		Valkyl_By_Dead,
	}
}
