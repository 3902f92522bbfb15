/*
 * Builds a Unity mesh from a skeleton and keeps the last result; Scale is write-only.
 */
namespace Spine.Unity.MeshGeneration
{
    public interface ISimpleMeshGenerator
    {
        float Scale { set; }

        UnityEngine.Mesh GenerateMesh(Skeleton skeleton);

        UnityEngine.Mesh LastGeneratedMesh { get; }
    }
}
