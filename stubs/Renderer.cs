// Stand-in for UnityEngine's Renderer (draws nothing; keeps its materials).
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats;

        public Renderer()
        {
            mats = new[] { new Material(Shader.Find("Standard")) };
            mats[0].owner = this;
        }

        public bool enabled { get; set; } = true;

        // As in Unity, a material this renderer does not own yet is replaced by its own copy.
        // The renderer's own array is returned, so assignments into it stay.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++) mats[i] = Own(mats[i]);
                return mats;
            }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                if (mats.Length == 0) return null;
                mats[0] = Own(mats[0]);
                return mats[0];
            }
            set { SetFirst(value); }
        }

        public Material sharedMaterial
        {
            get { return mats.Length == 0 ? null : mats[0]; }
            set { SetFirst(value); }
        }

        void SetFirst(Material m)
        {
            if (mats.Length == 0) mats = new Material[1];
            mats[0] = m;
        }

        Material Own(Material m)
        {
            if ((object)m == null || ReferenceEquals(m.owner, this)) return m;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            copy.owner = this;
            return copy;
        }
    }
}
