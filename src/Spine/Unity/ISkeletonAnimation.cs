/*
 * Animation component contract: it exposes its Skeleton, LateUpdate, and three bone update events,
 * local, world and complete.
 */
namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(ISkeletonAnimation skeletonRenderer);

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
        event UpdateBonesDelegate UpdateWorld;
        event UpdateBonesDelegate UpdateComplete;

        void LateUpdate();

        Skeleton Skeleton { get; }
    }
}
