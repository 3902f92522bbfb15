// Stand-in for the Spine runtime (spine-csharp): animation tracks that keep their time over game time and
// raise Complete at the end of an animation (each loop for a looping one). There is no skeleton data, so
// every animation name is accepted and lasts DefaultDuration unless EndTime is set.
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		public string name;

		public Animation(string name)
		{
			this.name = name;
		}
	}

	public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float Time;
		public float EndTime;
		/// <summary>The track time at the previous update (-1 before the first).</summary>
		public float lastTime = -1f;

		public event CompleteDelegate Complete;

		internal void OnComplete(AnimationState state, int trackIndex, int loopCount)
		{
			if (Complete != null)
				Complete(state, trackIndex, loopCount);
		}
	}

	public class AnimationState
	{
		public const float DefaultDuration = 1f;

		private readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry();
			entry.Animation = new Animation(animationName);
			entry.Loop = loop;
			entry.EndTime = DefaultDuration;
			while (tracks.Count <= trackIndex)
				tracks.Add(null);
			tracks[trackIndex] = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public void ClearTracks()
		{
			tracks.Clear();
		}

		/// <summary>Advances every track; Complete handlers may set or clear tracks.</summary>
		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks[i];
				if (entry == null)
					continue;
				float last = entry.lastTime;
				entry.Time += delta;
				float time = entry.Time;
				entry.lastTime = time;
				if (entry.EndTime <= 0f)
					continue;
				if (entry.Loop)
				{
					int before = last < 0f ? 0 : (int)(last / entry.EndTime);
					int after = (int)(time / entry.EndTime);
					if (after > before)
						entry.OnComplete(this, i, after);
				}
				else if (last < entry.EndTime && time >= entry.EndTime)
				{
					entry.OnComplete(this, i, 1);
				}
			}
		}
	}
}
