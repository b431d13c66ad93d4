/*
 * Finishing move variants and the callback raised with the result.
 */
namespace Trashman.UI
{
    public enum FinishMoveType
    {
        Rush,
        Push
    }

    public delegate void FinishingMoveResult();

}
