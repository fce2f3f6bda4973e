/*
 * Defines a closed set of DVR device kinds as Headspring enumeration instances, each pairing an
 * integer value with a display name.
 */
namespace SyriRio.Elx
{
	public class DvrDeviceType: Headspring.Enumeration<DvrDeviceType> {
        /// <summary>
        /// DvrDeviceType.Default is here for backwards compatibility. The default should always
        /// be specified explicitly to reduce confusion.
        /// </summary>
        public static DvrDeviceType Default => Ferrari;
        /// <summary>
        /// Display names need not match field names, so text lookups must use "4RE" here, not
        /// "Ferrari".
        /// </summary>
        public static readonly DvrDeviceType Ferrari = new DvrDeviceType(0, "4RE");
        public static readonly DvrDeviceType Vista = new DvrDeviceType(1, "VISTA");
        public static readonly DvrDeviceType V300 = new DvrDeviceType(4, "V300");
        public static readonly DvrDeviceType M500 = new DvrDeviceType(10, "M500");
        public static readonly DvrDeviceType V700 = new DvrDeviceType(12, "V700");
        public static readonly DvrDeviceType M200 = new DvrDeviceType(16, "M200");
        /// <summary>
        /// Here too, the display name is "VX650", not the field name.
        /// </summary>
        public static readonly DvrDeviceType Mjay = new DvrDeviceType(17, "VX650");

		/// <summary>
		/// Being private, this limits instances to the fields above.
		/// </summary>
		private DvrDeviceType (int value, string displayName): base(value, displayName){}
	}
}
