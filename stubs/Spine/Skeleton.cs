// Stand-in for spine-csharp's Skeleton, Slot and Bone: the runtime state of a placeholder skeleton (bones sit at its origin, no mesh).
namespace Spine
{
    public class Skeleton
    {
        public SkeletonData data;
        public ExposedList<Slot> slots = new ExposedList<Slot>();
        internal ExposedList<Bone> bones = new ExposedList<Bone>();
        public Skin skin;
        public float r = 1, g = 1, b = 1, a = 1;

        public SkeletonData Data { get { return data; } }
        public float R { get { return r; } set { r = value; } }
        public float G { get { return g; } set { g = value; } }
        public float B { get { return b; } set { b = value; } }
        public float A { get { return a; } set { a = value; } }

        public Skeleton(SkeletonData data)
        {
            this.data = data;
            foreach (SlotData slotData in data.slots)
                slots.Add(new Slot(slotData, FindBone(slotData.boneData.name)));
        }

        // Placeholder: a bone asked for by name exists.
        public Bone FindBone(string boneName)
        {
            Bone bone = bones.Find(x => x.data.name == boneName);
            // An unknown name gives a new bone in this stub, while spine-csharp's FindBone returns
            // null.
            if (bone == null)
            {
                bone = new Bone(data.FindBone(boneName));
                bones.Add(bone);
            }
            return bone;
        }

        // Placeholder: a slot asked for by name exists.
        public Slot FindSlot(string slotName)
        {
            Slot slot = slots.Find(s => s.data.name == slotName);
            if (slot == null)
            {
                SlotData slotData = data.FindSlot(slotName);
                slot = new Slot(slotData, FindBone(slotData.boneData.name));
                slots.Add(slot);
            }
            return slot;
        }

        public void SetSkin(string skinName)
        {
            SetSkin(data.FindSkin(skinName));
        }

        public void SetSkin(Skin newSkin)
        {
            skin = newSkin;
        }

        /// <summary>
        /// attachmentName is ignored and only the slot is made; spine-csharp sets the slot's
        /// attachment and throws when it is not found.
        /// </summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            FindSlot(slotName);
        }

        /// <summary>
        /// Empty in this stub; spine-csharp resets bones and slots to the setup pose.
        /// </summary>
        public void SetToSetupPose()
        {
        }

        /// <summary>
        /// Empty in this stub; spine-csharp computes every bone's world transform here.
        /// </summary>
        public void UpdateWorldTransform()
        {
        }
    }

    public class Slot
    {
        public SlotData data;
        public Bone bone;

        public SlotData Data { get { return data; } }
        public Bone Bone { get { return bone; } }

        public Slot(SlotData data, Bone bone)
        {
            this.data = data;
            this.bone = bone;
        }
    }

    public class Bone
    {
        public BoneData data;
        public BoneData Data { get { return data; } }

        public Bone(BoneData data) { this.data = data; }
    }
}
