namespace Installer.Enums
{
    /// <summary>
    /// Represents app brands app have been fixed.
    /// </summary>
		public enum BundleIdEnum
    {
        /// <summary>
        /// Shortcode for Aurora product.
        /// </summary>
        Aurora = 111,

        /// <summary>
        /// Shortcode for Luminar product.
        /// </summary>
        Luminar = 113,

        /// <summary>
        /// Shortcode for Seldaza product.
        /// </summary>
        Seldaza = 115,

        /// <summary>
        /// Shortcode for AirMagic product.
        /// </summary>
        AirMagic = 117,

        /// <summary>
        /// Shortcode for LuminarFlex product.
        /// </summary>
        LuminarFlex = 119,

        /// <summary>
        /// Shortcode for Luminar-Cn product.
        /// </summary>
        LuminarCn = 121,

        /// <summary>
        /// Shortcode for Luminar-4 product.
        /// </summary>
        Luminar4 = 123
    }
}
