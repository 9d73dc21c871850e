// Stand-in for the Spine runtime (spine-unity 2.x): no skeleton data or drawing; the animation state keeps
// the current animation per track, plays the AddAnimation queue and raises End when a one-shot animation ends.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SkeletonRenderer : MonoBehaviour
{
	// Tint the project's renderer multiplies into the vertex colours (r, g, b).
	public float[] colorFactor = { 1f, 1f, 1f };
	public Spine.Skeleton skeleton = new Spine.Skeleton();
}

public class SkeletonAnimation : SkeletonRenderer
{
	public float timeScale = 1f;
	public Spine.AnimationState state = new Spine.AnimationState();

	public void Update()
	{
		state.Update(Time.deltaTime * timeScale);
	}
}

namespace Spine
{
	public delegate void StartEndDelegate(AnimationState state, int trackIndex);

	public class Animation
	{
		public string Name;
		public float Duration;
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float Delay;
		public float Time;
		public float LastTime = -1f;
		internal TrackEntry next;
	}

	public class AnimationState
	{
		// Without skeleton data every animation lasts one second.
		public const float Duration = 1f;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public event StartEndDelegate End;

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			return tracks[trackIndex] = NewEntry(animationName, loop, 0f);
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) return SetAnimation(trackIndex, animationName, loop);
			while (last.next != null) last = last.next;
			return last.next = NewEntry(animationName, loop, delay);
		}

		static TrackEntry NewEntry(string name, bool loop, float delay)
		{
			return new TrackEntry { Animation = new Animation { Name = name, Duration = Duration }, Loop = loop, Delay = delay };
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry cur = tracks[i];
				if (cur == null) continue;
				cur.LastTime = cur.Time;
				cur.Time += delta;
				// A one-shot entry ends after its duration; a looping one only hands over to a queued entry.
				if (cur.Loop && cur.next == null) continue;
				float end = cur.Animation.Duration + (cur.next != null ? cur.next.Delay : 0f);
				if (cur.Time < end) continue;
				tracks[i] = cur.next;
				if (cur.next != null) cur.next.Time = cur.Time - end;
				if (End != null) End(this, i);
			}
		}
	}

	public class Skin
	{
		public string Name;
	}

	public class SkeletonData
	{
		// Only the default skin: the skeleton files are not part of this project.
		public readonly List<Skin> Skins = new List<Skin> { new Skin { Name = "default" } };

		public Skin FindSkin(string skinName)
		{
			return Skins.Find(s => s.Name == skinName);
		}
	}

	public class Skeleton
	{
		public readonly SkeletonData data = new SkeletonData();
		public Skin Skin { get; private set; }

		public void SetSkin(string skinName)
		{
			Skin skin = data.FindSkin(skinName);
			if (skin == null) throw new System.ArgumentException("Skin not found: " + skinName);
			Skin = skin;
		}

		public void SetSlotsToSetupPose() { }
	}
}
