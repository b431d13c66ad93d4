/*
 * Contract for weapons that can be charged.
 */
namespace Trashman.Weapons {
    public interface IChargeable {
        void Charge();
    }
}
