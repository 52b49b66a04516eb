// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): PhongMaterialCore, a Blinn-Phong lit material.
using global::SharpDX;
using global::SharpDX.Direct3D11;

namespace HelixToolkit.Wpf.SharpDX.Model
{
    /// <summary>
    /// This stub lacks the library's shininess setting and its normal, specular and emissive maps;
    /// only the values below are held.
    /// </summary>
    public class PhongMaterialCore : MaterialCore
    {
        private Color4 ambientColor = Color.DarkGray;
        private Color4 diffuseColor = Color.White;
        private Color4 emissiveColor = Color.Black;
        private Color4 reflectiveColor = Color.Black;
        private Color4 specularColor = Color.Black;
        private TextureModel diffuseMap;
        private string diffuseMapFilePath;
        /// <summary>
        /// Starts as the struct's default here; the library starts it with a preset sampler.
        /// </summary>
        private SamplerStateDescription diffuseMapSampler;
        private bool enableFlatShading;
        private bool renderDiffuseMap = true;
        private UVTransform uvTransform = UVTransform.Identity;
        private float vertexColorBlendingFactor;
        private bool renderShadowMap;

        public Color4 AmbientColor
        {
            get { return ambientColor; }
            set { Set(ref ambientColor, value); }
        }

        public Color4 DiffuseColor
        {
            get { return diffuseColor; }
            set { Set(ref diffuseColor, value); }
        }

        public Color4 EmissiveColor
        {
            get { return emissiveColor; }
            set { Set(ref emissiveColor, value); }
        }

        public Color4 ReflectiveColor
        {
            get { return reflectiveColor; }
            set { Set(ref reflectiveColor, value); }
        }

        public Color4 SpecularColor
        {
            get { return specularColor; }
            set { Set(ref specularColor, value); }
        }

        public TextureModel DiffuseMap
        {
            get { return diffuseMap; }
            set { Set(ref diffuseMap, value); }
        }

        public string DiffuseMapFilePath
        {
            get { return diffuseMapFilePath; }
            set { Set(ref diffuseMapFilePath, value); }
        }

        public SamplerStateDescription DiffuseMapSampler
        {
            get { return diffuseMapSampler; }
            set { Set(ref diffuseMapSampler, value); }
        }

        public bool EnableFlatShading
        {
            get { return enableFlatShading; }
            set { Set(ref enableFlatShading, value); }
        }

        public bool RenderDiffuseMap
        {
            get { return renderDiffuseMap; }
            set { Set(ref renderDiffuseMap, value); }
        }

        public UVTransform UVTransform
        {
            get { return uvTransform; }
            set { Set(ref uvTransform, value); }
        }

        public float VertexColorBlendingFactor
        {
            get { return vertexColorBlendingFactor; }
            set { Set(ref vertexColorBlendingFactor, value); }
        }

        public bool RenderShadowMap
        {
            get { return renderShadowMap; }
            set { Set(ref renderShadowMap, value); }
        }
    }
}
