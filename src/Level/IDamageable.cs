/*
 * Internal contract exposing how much damage an object deals.
 */
using FlatRedBall;

namespace Trashman.Level
{
    internal interface IDamageable
    {
        int Damage { get; }
    }    
}
