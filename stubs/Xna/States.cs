// Stand-in for XNA 4.0's render states: plain settings that SpriteBatch reads when it draws.
namespace Microsoft.Xna.Framework.Graphics
{
	public enum Blend { One, Zero, SourceColor, InverseSourceAlpha, DestinationAlpha }
	public enum BlendFunction { Add, ReverseSubtract, Min, Max }
	public enum TextureAddressMode { Wrap, Clamp }
	public enum FillMode { Solid }
	public enum CullMode { None, CullCounterClockwiseFace }

	public class BlendState
	{
		public static readonly BlendState AlphaBlend = new BlendState { ColorDestinationBlend = Blend.InverseSourceAlpha, AlphaDestinationBlend = Blend.InverseSourceAlpha };
		public Blend ColorSourceBlend { get; set; }
		public Blend ColorDestinationBlend { get; set; } = Blend.Zero;
		public BlendFunction ColorBlendFunction { get; set; }
		public Blend AlphaSourceBlend { get; set; }
		public Blend AlphaDestinationBlend { get; set; } = Blend.Zero;
		public BlendFunction AlphaBlendFunction { get; set; }
	}

	public class SamplerState
	{
		/// <summary>
		/// Both are identical here; XNA's PointClamp filters by point and LinearClamp linearly.
		/// </summary>
		public static readonly SamplerState PointClamp = new SamplerState(), LinearClamp = new SamplerState();
		public TextureAddressMode AddressU { get; set; } = TextureAddressMode.Clamp;
		public TextureAddressMode AddressV { get; set; } = TextureAddressMode.Clamp;
	}

	public class RasterizerState
	{
		public bool ScissorTestEnable { get; set; }
		public FillMode FillMode { get; set; }
		public CullMode CullMode { get; set; } = CullMode.CullCounterClockwiseFace;
		public bool MultiSampleAntiAlias { get; set; } = true;
	}

	public class DepthStencilState { }
}
