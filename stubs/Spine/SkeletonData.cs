// Stand-in for spine-csharp's SkeletonData, Animation, Skin, EventData, Event, SlotData, BoneData: blank placeholder data where every name asked for exists.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public ExposedList<Skin> skins = new ExposedList<Skin>();
        public ExposedList<Animation> animations = new ExposedList<Animation>();
        public ExposedList<EventData> events = new ExposedList<EventData>();
        public ExposedList<SlotData> slots = new ExposedList<SlotData>();
        public ExposedList<BoneData> bones = new ExposedList<BoneData>();

        public ExposedList<Skin> Skins { get { return skins; } }
        public ExposedList<Animation> Animations { get { return animations; } }

        public SkeletonData()
        {
            skins.Add(new Skin("default"));
        }

        // Placeholder: an animation asked for by name exists (created here with Animation.PlaceholderDuration).
        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException("animationName");
            Animation animation = animations.Find(a => a.name == animationName);
            // An unknown name gives a new animation in this stub, while spine-csharp's
            // FindAnimation returns null.
            if (animation == null)
            {
                animation = new Animation(animationName, Animation.PlaceholderDuration);
                animations.Add(animation);
            }
            return animation;
        }

        // Placeholder: a skin asked for by name exists.
        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new ArgumentNullException("skinName");
            // spine-csharp's FindSkin returns null for an unknown name instead of adding a skin.
            Skin skin = skins.Find(s => s.name == skinName);
            if (skin == null)
            {
                skin = new Skin(skinName);
                skins.Add(skin);
            }
            return skin;
        }

        // Placeholder: a slot asked for by name exists, on a bone of the same name. Skeletons made afterwards have it.
        public SlotData FindSlot(string slotName)
        {
            // No null check on the name, unlike spine-csharp, which throws ArgumentNullException;
            // there an unknown name also gives null rather than a new slot.
            SlotData slot = slots.Find(s => s.name == slotName);
            if (slot == null)
            {
                slot = new SlotData(slotName, FindBone(slotName));
                slots.Add(slot);
            }
            return slot;
        }

        public BoneData FindBone(string boneName)
        {
            // No null check on the name, unlike spine-csharp, which throws ArgumentNullException;
            // there an unknown bone gives null rather than a new one.
            BoneData bone = bones.Find(b => b.name == boneName);
            if (bone == null)
            {
                bone = new BoneData(boneName);
                bones.Add(bone);
            }
            return bone;
        }

        // Stand-in only: declares that the animation fires the event (with its String value) at the given time in seconds.
        public EventData AddEvent(string animationName, string eventName, float time, string stringValue = null)
        {
            EventData eventData = events.Find(e => e.name == eventName);
            if (eventData == null)
            {
                eventData = new EventData(eventName);
                events.Add(eventData);
            }
            FindAnimation(animationName).keys.Add(new Animation.EventKey { time = time, data = eventData, stringValue = stringValue });
            return eventData;
        }
    }

    public class Animation
    {
        // Stand-in only: the duration of an animation nobody declared otherwise.
        public const float PlaceholderDuration = 0.5f;

        internal struct EventKey
        {
            public float time;
            public EventData data;
            public string stringValue;
        }

        internal readonly List<EventKey> keys = new List<EventKey>();

        public string name;
        public float duration;

        public string Name { get { return name; } }

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        // Poses nothing (blank art); adds the events keyed in (lastTime, time], every loop when looping.
        public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events)
        {
            if (events == null || keys.Count == 0) return;
            if (loop && duration > 0)
            {
                int first = lastTime < 0 ? 0 : (int)(lastTime / duration);
                int last = (int)(time / duration);
                for (int loopIndex = first; loopIndex <= last; loopIndex++)
                    AddEvents(lastTime, time, loopIndex * duration, events);
            }
            else
            {
                AddEvents(lastTime, Math.Min(time, duration), 0, events);
            }
        }

        private void AddEvents(float lastTime, float time, float offset, ExposedList<Event> events)
        {
            foreach (EventKey key in keys)
            {
                float keyTime = key.time + offset;
                if (keyTime > lastTime && keyTime <= time)
                    events.Add(new Event(key.time, key.data) { String = key.stringValue });
            }
        }
    }

    public class Skin
    {
        public string name;
        public string Name { get { return name; } }

        public Skin(string name) { this.name = name; }
    }

    public class EventData
    {
        public string name;
        public string Name { get { return name; } }

        public EventData(string name) { this.name = name; }
    }

    public class Event
    {
        public EventData data;

        public EventData Data { get { return data; } }
        public string String { get; set; }

        /// <summary>
        /// time is ignored, so this Event carries no Time, unlike spine-csharp's Event.
        /// </summary>
        public Event(float time, EventData data)
        {
            this.data = data;
        }
    }

    public class SlotData
    {
        public string name;
        public BoneData boneData;


        public SlotData(string name, BoneData boneData)
        {
            this.name = name;
            this.boneData = boneData;
        }
    }

    public class BoneData
    {
        public string name;
        public string Name { get { return name; } }

        public BoneData(string name) { this.name = name; }
    }
}
