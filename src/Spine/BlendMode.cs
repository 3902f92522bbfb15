/*
 * Blend modes normal, additive, multiply and screen; normal is the default value.
 */
namespace Spine
{
    public enum BlendMode
    {
        normal,
        additive,
        multiply,
        screen
    }
}
