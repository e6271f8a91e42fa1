// Stand-in for UnityEngine's Material (plain data: shader, colours and textures by property name).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        Dictionary<string, Texture> textures = new Dictionary<string, Texture> { { "_MainTex", null } };
        HashSet<string> keywords = new HashSet<string>();
        // The renderer this material is the instance of.
        internal Renderer owner;
        // A copy made by Instantiate shares the tables until it changes one.
        Material tablesOf;

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
            tablesOf = this;
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        void Own()
        {
            if (ReferenceEquals(tablesOf, this)) return;
            colors = new Dictionary<string, Color>(colors);
            textures = new Dictionary<string, Texture>(textures);
            keywords = new HashSet<string>(keywords);
            tablesOf = this;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value)
        {
            Own();
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : new Color();
        }

        public void SetTexture(string name, Texture value)
        {
            Own();
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture t;
            return textures.TryGetValue(name, out t) ? t : null;
        }

        /// <summary>
        /// Unity answers from the shader's properties; here a name counts only if it is _Color or
        /// _MainTex, or was set or copied into the tables, whatever the shader.
        /// </summary>
        public bool HasProperty(string name) { return colors.ContainsKey(name) || textures.ContainsKey(name); }

        /// <summary>
        /// Only recorded: nothing here reads the keywords, whereas Unity uses them to pick shader
        /// variants.
        /// </summary>
        public void EnableKeyword(string keyword)
        {
            Own();
            keywords.Add(keyword);
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            shader = mat.shader;
            renderQueue = mat.renderQueue;
            colors = new Dictionary<string, Color>(mat.colors);
            textures = new Dictionary<string, Texture>(mat.textures);
            keywords = new HashSet<string>(mat.keywords);
            tablesOf = this;
        }
    }
}
