/*
 * Lists attachment kinds, including linked variants of plain and weighted meshes.
 */
namespace Spine
{
    public enum AttachmentType
    {
        region,
        boundingbox,
        mesh,
        weightedmesh,
        linkedmesh,
        weightedlinkedmesh
    }
}
