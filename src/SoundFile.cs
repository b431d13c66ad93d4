/*
 * Named sound effects, identified by enum member rather than by string.
 */
namespace Trashman
{
    public enum SoundFile 
    {
        Boom,
        HPRefill,
        Number,
        EMPBlast,
    }
    

    
}
