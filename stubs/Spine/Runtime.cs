// Stand-in for the Spine runtime (spine-csharp / spine-unity): the types that src/Spine's interfaces name,
// as plain types without content. Nothing is loaded or drawn.
namespace Spine
{
	public class AtlasPage
	{
	}

	public class Skin
	{
	}

	public class Attachment
	{
	}

	public class RegionAttachment : Attachment
	{
	}

	public class MeshAttachment : Attachment
	{
	}

	public class WeightedMeshAttachment : Attachment
	{
	}

	public class BoundingBoxAttachment : Attachment
	{
	}

	public class Skeleton
	{
	}

	public class Slot
	{
	}

	public class Event
	{
	}

	public class ExposedList<T>
	{
	}
}

namespace Spine.Unity.MeshGeneration
{
	public class MeshAndMaterials
	{
	}

	public class SubmeshInstruction
	{
	}

	public class SubmeshedMeshInstruction
	{
	}
}
