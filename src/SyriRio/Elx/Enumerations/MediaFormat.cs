/*
 * Classifies recording media and drives, and reports which disc kinds each can burn. Burn support
 * comes from a private subclass chain: the Blu-ray class derives from the DVD class, which derives
 * from the CD class. Each level turns on one more flag.
 */
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	public class MediaFormat : Enumeration<MediaFormat>
	{
		public static readonly MediaFormat Unknown = new MediaFormat(0, "Unknown media type");

		public static readonly MediaFormat CdROM = new MediaFormat(1, "CD-ROM or CD-R/RW");
		/// <summary>
		/// A CD burning type reports true only for SupportsBurningCds.
		/// </summary>
		public static readonly MediaFormat CdR = new CdBurningMediaFormat(2, "CD-R");
		public static readonly MediaFormat CdRW = new CdBurningMediaFormat(3, "CD-RW");

		public static readonly MediaFormat DvdROM = new MediaFormat(4, "DVD-ROM");
		public static readonly MediaFormat DvdRAM = new DvdBurningMediaFormat(5, "DVD-RAM");
		public static readonly MediaFormat DvdPlusR = new DvdBurningMediaFormat(6, "DVD+R");
		public static readonly MediaFormat DvdPlusRW = new DvdBurningMediaFormat(7, "DVD+RW");
		public static readonly MediaFormat DvdPlusR_DualLayer = new DvdBurningMediaFormat(8, "DVD+R Dual Layer");
		public static readonly MediaFormat DvdDashR = new DvdBurningMediaFormat(9, "DVD-R");
		public static readonly MediaFormat DvdDashRW = new DvdBurningMediaFormat(10, "DVD-RW");
		public static readonly MediaFormat DvdDashR_DualLayer = new DvdBurningMediaFormat(11, "DVD-R Dual Layer");
		public static readonly MediaFormat Disk = new MediaFormat(12, "Disk Drive");
		public static readonly MediaFormat DvdPlusRW_DualLayer = new DvdBurningMediaFormat(13, "DVD+RW Dual Layer");

		public static readonly MediaFormat HdDvdROM = new MediaFormat(14, "HD DVD-ROM");
		public static readonly MediaFormat HdDvdR = new MediaFormat(15, "HD DVD-R");
		public static readonly MediaFormat HdDvdRAM = new MediaFormat(16, "HD DVD-RAM");

		public static readonly MediaFormat BluRayROM = new MediaFormat(17, "BluRay");
		public static readonly MediaFormat BluRayR = new BlurayBurningMediaFormat(18, "BD-R");
		public static readonly MediaFormat BluRayRE = new BlurayBurningMediaFormat(19, "BD-RE");
		public static readonly MediaFormat Network = new MediaFormat(20, "Network Drive");
		public static readonly MediaFormat Removable = new MediaFormat(21, "Removable Drive");

		public static MediaFormat Default => Unknown;

		/// <summary>
		/// The constructor is protected, so only the nested private subclasses can add instances
		/// beyond these fields.
		/// </summary>
		protected MediaFormat(int value, string displayName) : base(value, displayName)
		{
		}

		/// <summary>
		/// Plain MediaFormat members, such as Disk, Network, HdDvdR and every ROM type, report
		/// false for all three flags.
		/// </summary>
		public virtual bool SupportsBurningCds => false;
		public virtual bool SupportsBurningDvds => false;
		public virtual bool SupportsBurningBluRays => false;

		private class CdBurningMediaFormat : MediaFormat
		{
			public CdBurningMediaFormat(int value, string displayName) : base(value, displayName)
			{
			}

			public override bool SupportsBurningCds => true;
		}

		/// <summary>
		/// Inherits CD burning, so a type such as DVD-RAM or DVD+R reports true for both CDs and
		/// DVDs.
		/// </summary>
		private class DvdBurningMediaFormat : CdBurningMediaFormat
		{
			public DvdBurningMediaFormat(int value, string displayName) : base(value, displayName)
			{
			}
			
			public override bool SupportsBurningDvds => true;
		}
		
		/// <summary>
		/// Inherits DVD and CD burning, so BD-R and BD-RE report true for all three flags.
		/// </summary>
		private class BlurayBurningMediaFormat : DvdBurningMediaFormat
		{
			public BlurayBurningMediaFormat(int value, string displayName) : base(value, displayName)
			{
			}
			
			public override bool SupportsBurningBluRays => true;
		}
	}
}
