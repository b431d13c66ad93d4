/*
 * Predicate that reports whether an instruction step is complete.
 */
namespace Trashman.UI
{
    public delegate bool InstructionCompleteCondition();

}
