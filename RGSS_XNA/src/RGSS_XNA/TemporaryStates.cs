/*
 * Shared, preconfigured XNA device states: samplers for wrapped or clamped texture addressing,
 * blend states that choose how a drawn pixel (source) combines with the pixel already in the
 * render target (destination), and a rasterizer that clips drawing to the scissor rectangle. XNA
 * blends each channel as source × SourceBlend combined by the blend function with destination ×
 * DestinationBlend, where ReverseSubtract means destination minus source and Min or Max keep the
 * smaller or larger value. Colour and alpha are configured apart, so one state can add colour
 * while it subtracts alpha.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RGSS_XNA
{
    public static class GraphicStates
    {
        /// <summary>
        /// Wrap addressing repeats the texture once coordinates pass outside 0..1, so a texture can
        /// tile across a larger quad.
        /// </summary>
        public static SamplerState wrappingSampler = new SamplerState { AddressU = TextureAddressMode.Wrap, AddressV = TextureAddressMode.Wrap };
        /// <summary>
        /// The source factor is zero and the destination factor is the source colour, so the target
        /// is multiplied by what is drawn: a white pixel leaves it unchanged and a black one turns
        /// it black. In the alpha channel the same factor multiplies destination alpha by source
        /// alpha.
        /// </summary>
        public static BlendState transition_multiply = new BlendState() 
        { 
            ColorDestinationBlend = Blend.SourceColor, ColorBlendFunction = BlendFunction.Add, ColorSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.SourceColor, AlphaSourceBlend = Blend.Zero, AlphaBlendFunction = BlendFunction.Add
        };
        public static BlendState lightMapMaxMax = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Max,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Max,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        public static BlendState lightMapMinMax = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Min,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Max,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        /// <summary>
        /// Colour channels are summed while alpha becomes destination minus source, so drawing
        /// lowers the stored alpha by the source alpha.
        /// </summary>
        public static BlendState lightMapAddSub = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.ReverseSubtract,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        public static BlendState lightMapAdd = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        public static BlendState lightMapMaxMin = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Max,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Min,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        public static BlendState lightMapMinMin = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Min,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Min,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        public static BlendState blendSubtract = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.ReverseSubtract,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        /// <summary>
        /// These settings are identical to lightMapAdd.
        /// </summary>
        public static BlendState blendAdd = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        /// <summary>
        /// Every factor is destination alpha, so the result is (destination − source) × destination
        /// alpha, and wherever the target alpha is 0 the pixel becomes 0.
        /// </summary>
        public static BlendState tintSubtract = new BlendState()
        {
            ColorDestinationBlend = Blend.DestinationAlpha,
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            ColorSourceBlend = Blend.DestinationAlpha,
            AlphaDestinationBlend = Blend.DestinationAlpha,
            AlphaBlendFunction = BlendFunction.ReverseSubtract,
            AlphaSourceBlend = Blend.DestinationAlpha
        };
        /// <summary>
        /// Computes (source + destination) × destination alpha; colorSprite below has the same
        /// settings.
        /// </summary>
        public static BlendState tintAdd = new BlendState()
        {
            ColorDestinationBlend = Blend.DestinationAlpha,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.DestinationAlpha,
            AlphaDestinationBlend = Blend.DestinationAlpha,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.DestinationAlpha
        };
        public static BlendState colorSprite = new BlendState()
        {
            ColorDestinationBlend = Blend.DestinationAlpha,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.DestinationAlpha,
            AlphaDestinationBlend = Blend.DestinationAlpha,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.DestinationAlpha
        };
        /// <summary>
        /// A zero destination factor means the target pixel is replaced by the source scaled by the
        /// target's own alpha: alpha 1 copies the source, 0.5 halves it and 0 clears it.
        /// </summary>
        public static BlendState blendMask = new BlendState()
        {
            ColorDestinationBlend = Blend.Zero,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.DestinationAlpha,
            AlphaDestinationBlend = Blend.Zero,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.DestinationAlpha
        };

        /// <summary>
        /// Pixels outside GraphicsDevice.ScissorRectangle are discarded, and with culling off,
        /// triangles of either winding are drawn.
        /// </summary>
        public static RasterizerState ScissorTestRasterizer = new RasterizerState
        {
            ScissorTestEnable = true,
            FillMode = FillMode.Solid,
            CullMode = CullMode.None,
            MultiSampleAntiAlias = false,
        };

        /// <summary>
        /// These refer to XNA's built-in PointClamp and LinearClamp instances, which clamp
        /// coordinates at the texture edge instead of wrapping.
        /// </summary>
        public static SamplerState CompatiblePointSampler = SamplerState.PointClamp; 
        public static SamplerState CompatibleLinearSampler = SamplerState.LinearClamp; 
    }
    public class TextPos
    {
        public TextPos(int x, int y, int new_x, int height)
        {
            this.x = x;
            this.y = y;
            this.new_x = new_x;
            this.height = height;
        }
        /// <summary>
        /// The parameterless constructor leaves all four fields at 0.
        /// </summary>
        public TextPos() { }
        public int x, y, new_x, height;
    }

    
}
