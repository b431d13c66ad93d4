/*
 * Attack kinds for Valkyl, with one cannon entry.
 */
namespace Trashman.Weapons {
    public enum ValkylAttackType {
        CannonAttack,
    }
}
