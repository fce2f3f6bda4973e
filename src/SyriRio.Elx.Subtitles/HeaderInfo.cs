/*
 * PES stream_id values from the MPEG-2 systems standard; VttGenerator checks against them to tell
 * whether a PES header carries the optional fields after its length.
 */
namespace SyriRio.Elx.Subtitles
{
	using System;

	internal class HeaderInfo
	{
		public const Byte PGRM_STREAM_MAP = 0xbc;
		public const Byte PRIVATE_STREAM_1 = 0xbd;
		public const Byte PADDING_STREAM = 0xbe;
		public const Byte PRIVATE_STREAM_2 = 0xbf;
		/// <summary>
		/// Audio and video stream ids are ranges (0xc0 to 0xdf and 0xe0 to 0xef); these are the
		/// base values of those ranges.
		/// </summary>
		public const Byte ISO_AUDIO_STRM_MSK = 0xc0;
		public const Byte ISO_VIDEO_STRM_MSK = 0xe0;
		public const Byte ECM_STREAM = 0xf0; // 14496 is en/decryption ctrl
		public const Byte EMM_STREAM = 0xf1; // 14996 is en/decryption mgmt
		public const Byte DSMCC_STREAM = 0xf2; // digital storage media ctrl cmds
		public const Byte ISO_13522_STREAM = 0xf3;
		public const Byte H222_TYPE_A_STREAM = 0xf4;
		public const Byte H222_TYPE_B_STREAM = 0xf5;
		public const Byte H222_TYPE_C_STREAM = 0xf6;
		public const Byte H222_TYPE_D_STREAM = 0xf7;
		public const Byte H222_TYPE_E_STREAM = 0xf8;
		public const Byte ANCILLARY_STREAM = 0xf9;
		public const Byte ISO_PKTZED_STREAM = 0xfa;
		public const Byte ISO_FLEX_MUX_STREAM = 0xfb;
		public const Byte PGRM_STREAM_DIR = 0xff; // program stream dir (PTS->file offset mapping)
	}
}
