// Stand-in for XNA 4's Microsoft.Xna.Framework.Storage.StorageContainer, which MonoGame dropped.
// The game only declares a field of this type and never opens one.
namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer
    {
    }
}
