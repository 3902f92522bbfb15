/*
 * Builds a mesh in two steps: first it derives a whole-mesh instruction from a skeleton, then it
 * turns that instruction into a mesh and materials; Separators lists slots.
 */
using System.Collections.Generic;

namespace Spine.Unity.MeshGeneration
{
    public interface ISubmeshedMeshGenerator
    {
        SubmeshedMeshInstruction GenerateInstruction(Skeleton skeleton);

        MeshAndMaterials GenerateMesh(SubmeshedMeshInstruction wholeMeshInstruction);

        List<Slot> Separators { get; }
    }
}
