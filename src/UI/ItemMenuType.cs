/*
 * Entries in the item menu: consumables, weapon upgrade levels, armor and grenade levels, and
 * movement and special attacks. Each weapon's three levels take three consecutive values, even
 * though its level 3 entry is declared in a later group.
 */
namespace Trashman.UI
{
	public enum ItemMenuType
    {
        RepairKit,
        AmmoPack,
        ZytronBlasterLv1,

        // weapons dlc lv2
        ZytronBlasterLv2 = 3,
        LaserSMGLv1 = 5,
        LaserSMGLv2 = 6,
        PhotonLuancherLv1 = 8,
        PhotonLuancherLv2 = 9,
        WaveEmitterLv1 = 11,
        WaveEmitterLv2 = 12,
        ArchCannonLv1 = 14,
        ArchCannonLv2 = 15,

        // weapons dlc lv3
        ZytronBlasterLv3 = 4,
        LaserSMGLv3 = 7,
        PhotonLuancherLv3 = 10,
        WaveEmitterLv3 = 13,
        ArchCannonLv3 = 16,
        
        // armor
        ArmorLv1 = 17,
        ArmorLv2,
        ArmorLv3,
        
        // Grenade
        HEGrenadeLv1,
        HEGrenadeLv2,
        HEGrenadeLv3,

        EMPGrenadeLv1,
        EMPGrenadeLv2,
        EMPGrenadeLv3,

        // Movement Dlc
        AirJump,

        // BloodMove
        ZypherCannon,

        GrenadeAttack,
        GrenadeAttackUp,
        GrenadeAttackDown,
        BoostAttack,
        BoostAttackUp,

        // WildMove
        DashAttack,
        
        Rank
	}
}
