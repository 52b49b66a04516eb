// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): DiffuseMaterialCore, a flat-lit colour or texture material.
using global::SharpDX;
using global::SharpDX.Direct3D11;

namespace HelixToolkit.Wpf.SharpDX.Model
{
    public class DiffuseMaterialCore : MaterialCore
    {
        private Color4 diffuseColor = Color.White;
        private TextureModel diffuseMap;
        private string diffuseMapFilePath;
        /// <summary>
        /// Starts as the struct's default here; the library starts it with a preset sampler.
        /// </summary>
        private SamplerStateDescription diffuseMapSampler;
        private bool enableFlatShading;
        private bool enableUnLit;
        private bool renderDiffuseMap = true;
        private UVTransform uvTransform = UVTransform.Identity;
        private float vertexColorBlendingFactor;

        public Color4 DiffuseColor
        {
            get { return diffuseColor; }
            set { Set(ref diffuseColor, value); }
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

        public bool EnableUnLit
        {
            get { return enableUnLit; }
            set { Set(ref enableUnLit, value); }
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
    }
}
