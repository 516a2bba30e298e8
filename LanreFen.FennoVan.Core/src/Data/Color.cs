/*
 * Holds an ARGB colour as four settable bytes and packs them into one 0xAARRGGBB integer, which
 * equality, hashing and the hex text form all compare or print. Only the four channel properties
 * go to JSON because serialization is opt-in. The named colours and factories build fresh
 * instances, and Material carries just a name.
 */
using System;
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Data
{
    /// <summary>
    /// An ARGB colour (one byte per channel) of a visual item.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class Color
    {
        /// <summary>
        /// Defaults to opaque black: alpha 255, all colour channels 0.
        /// </summary>
        public Color() : this(255, 0, 0, 0) { }

        public Color(byte a, byte r, byte g, byte b)
        {
            A = a; R = r; G = g; B = b;
        }

        [JsonProperty] public byte A { get; set; }
        [JsonProperty] public byte R { get; set; }
        [JsonProperty] public byte G { get; set; }
        [JsonProperty] public byte B { get; set; }

        public static Color FromRgb(byte r, byte g, byte b) => new Color(255, r, g, b);

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color(a, r, g, b);

        /// <summary>From a packed 0xAARRGGBB value.</summary>
        public static Color FromInt(uint argb) => new Color((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);

        /// <summary>
        /// Purple (255, 128, 0, 128) packs to 0xFF800080, and FromInt of that value gives the same
        /// channels back.
        /// </summary>
        public uint ToInt() => ((uint)A << 24) | ((uint)R << 16) | ((uint)G << 8) | B;

        public Color Clone() => new Color(A, R, G, B);

        public override bool Equals(object obj) => obj is Color c && c.ToInt() == ToInt();

        /// <summary>
        /// The hash is the packed value, so changing a channel after the colour is used as a
        /// dictionary key changes its hash.
        /// </summary>
        public override int GetHashCode() => (int)ToInt();

        /// <summary>
        /// Purple prints as #FF800080.
        /// </summary>
        public override string ToString() => $"#{ToInt():X8}";

        public static Color Red => FromRgb(255, 0, 0);
        public static Color White => FromRgb(255, 255, 255);
        public static Color Purple => FromRgb(128, 0, 128);
        public static Color Yellow => FromRgb(255, 255, 0);
        public static Color RosyBrown => FromRgb(188, 143, 143);
        public static Color Orange => FromRgb(255, 165, 0);
        public static Color LightGreen => FromRgb(144, 238, 144);
        public static Color LightGoldenrodYellow => FromRgb(250, 250, 210);
        public static Color Gray => FromRgb(128, 128, 128);
        public static Color Blue => FromRgb(0, 0, 255);
    }

    /// <summary>
    /// Surface material of a visual item or of a scanned part.
    /// </summary>
    [Serializable]
    public class Material
    {
        public string Name { get; set; }

        public static Material CreateNormalMaterial() => new Material { Name = "Normal" };
    }
}
