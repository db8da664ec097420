/*
 * Camera resolution choices, each tagged with attributes for its pixel size and for a long and a
 * short description, given as key and text pairs. Other has no Resolution attribute. Numeric
 * values run from 0 for the largest size up to 4 for the smallest, with Other at 5, so declaration
 * order and value order differ.
 */
namespace SyriRen.Werks
{
    using Syriren.Core.Attributes;

    public enum CamRes
    {
        [Resolution(160, 120), Description("CamRes_QSIF_160x120_Description", "QSIF (160x120)"), ShortDescription("CamRes_QSIF_160x120_ShortDescription", "QSIF")]
        QSIF_160x120 = 4,
        [Resolution(176, 144), Description("CamRes_QCIF_176x144_Description", "QCIF (176x144)"), ShortDescription("CamRes_QCIF_176x144_ShortDescription", "QCIF")]
        QCIF_176x144 = 3,
        [Resolution(320, 240), Description("CamRes_QVGA_320x240_Description", "QVGA (320x240)"), ShortDescription("CamRes_QVGA_320x240_ShortDescription", "QVGA")]
        QVGA_320x240 = 2,
        /// <summary>
        /// The hexadecimal Resolution arguments match the name: 0x160 is 352 and 0x120 is 288, as
        /// 0x280 below is 640.
        /// </summary>
        [Resolution(0x160, 0x120), ShortDescription("CamRes_CIF_352x288_ShortDescription", "CIF"), Description("CamRes_CIF_352x288_Description", "CIF (352x288)")]
        CIF_352x288 = 1,
        [ShortDescription("CamRes_VGA_640x480_ShortDescription", "VGA"), Resolution(0x280, 480), Description("CamRes_VGA_640x480_Description", "VGA (640x480)")]
        VGA_640x480 = 0,
        [Description("CamRes_Other_Description", "Other"), ShortDescription("CamRes_Other_ShortDescription", "Other")]
        Other = 5
    }
}
