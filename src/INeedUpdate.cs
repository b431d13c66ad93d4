/*
 * Lets an object be told whether a key is held and queried through KeyHold.
 */
using FlatRedBall;

namespace Trashman
{
    public interface INeedUpdate
    {
        bool IsHolding{ set; }
        bool KeyHold();
    }
    
}
