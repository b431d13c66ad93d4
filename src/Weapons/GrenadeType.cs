/*
 * Grenade kinds with explicit values, EMP 5 and HE 6.
 */
namespace Trashman.Weapons
{
    public enum GrenadeType
    {
        EMP = 5,
        HE = 6,
    }
}
