/*
 * Builds a mesh and materials from the submesh instructions between a start and an end index, with
 * normals optional.
 */
namespace Spine.Unity.MeshGeneration
{
    public interface ISubmeshSetMeshGenerator
    {
        MeshAndMaterials GenerateMesh(ExposedList<SubmeshInstruction> instructions, int startSubmesh, int endSubmesh);

        bool GenerateNormals { get; set; }
    }
}
