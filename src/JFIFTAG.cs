namespace GetQT
{
    /// <summary>
    /// Marker codes are the byte that follows 0xFF and are compared after a cast to byte. Several
    /// members are sizes or flags rather than markers. 420 and 256 wrap when cast to byte, and
    /// JFIF_TEM and APP14_COLXFM_YCC share the value 1, so ToString may return either name.
    /// </summary>
    enum JFIFTAG
    {
        MAX_IFD_COMPS = 150,

        JFIF_SOF1 = 0xc1,
        JFIF_SOF2 = 0xc2,
        JFIF_SOF3 = 0xc3,
        JFIF_SOF5 = 0xc5,
        JFIF_SOF6 = 0xc6,
        JFIF_SOF7 = 0xc7,

        JFIF_JPG = 0xc8,

        JFIF_SOF9 = 0xc9,
        JFIF_SOF10 = 0xca,
        JFIF_SOF11 = 0xcb,
        JFIF_SOF13 = 0xcd,
        JFIF_SOF14 = 0xce,
        JFIF_SOF15 = 0xcf,

        JFIF_DHT = 0xc4, /* Huffman table (required) */

        JFIF_DAC = 0xcc,

        JFIF_RST0 = 0xd0,
        JFIF_RST1 = 0xd1,
        JFIF_RST2 = 0xd2,
        JFIF_RST3 = 0xd3,
        JFIF_RST4 = 0xd4,
        JFIF_RST5 = 0xd5,
        JFIF_RST6 = 0xd6,
        JFIF_RST7 = 0xd7,

        /// <summary>
        /// SOI and EOI, like RST0 to RST7, stand alone with no length field after them.
        /// </summary>
        JFIF_SOI = 0xd8,
        JFIF_EOI = 0xd9,
        JFIF_SOS = 0xda,

        JFIF_DQT = 0xdb, /* Quantization table (required) */

        JFIF_DNL = 0xdc,
        JFIF_DRI = 0xdd, /* Restart Interval (optional) */
        JFIF_DHP = 0xde,
        JFIF_EXP = 0xdf,

        JFIF_APP0 = 0xe0, /* APP0 (required for JFIF images) */
        JFIF_APP1 = 0xe1,
        JFIF_APP2 = 0xe2,
        JFIF_APP3 = 0xe3,
        JFIF_APP4 = 0xe4,
        JFIF_APP5 = 0xe5,
        JFIF_APP6 = 0xe6,
        JFIF_APP7 = 0xe7,
        JFIF_APP8 = 0xe8,
        JFIF_APP9 = 0xe9,
        JFIF_APP10 = 0xea,
        JFIF_APP11 = 0xeb,
        JFIF_APP12 = 0xec,
        JFIF_APP13 = 0xed,
        JFIF_APP14 = 0xee,
        JFIF_APP15 = 0xef,
        JFIF_JPG0 = 0xf0,
        JFIF_JPG1 = 0xf1,
        JFIF_JPG2 = 0xf2,
        JFIF_JPG3 = 0xf3,
        JFIF_JPG4 = 0xf4,
        JFIF_JPG5 = 0xf5,
        JFIF_JPG6 = 0xf6,
        JFIF_JPG7 = 0xf7,
        JFIF_JPG8 = 0xf8,
        JFIF_JPG9 = 0xf9,
        JFIF_JPG10 = 0xfa,
        JFIF_JPG11 = 0xfb,
        JFIF_JPG12 = 0xfc,
        JFIF_JPG13 = 0xfd,
        JFIF_COM = 0xfe, /* Comment */

        JFIF_TEM = 0x01,
        /* temp for arith decoder */
        JFIF_DHT_FAKE_SZ = 420, /* 256bit codeword lengths + 64bit ac + 256bit dc +
    * padding:3 bits + zerobit:1 bit + destid:4 bits */

        APP14_COLXFM_UNSET = -1, /* the color transform flag isn't set */
        APP14_COLXFM_UNK_RGB = 0, /* The image is encoded in 'unknown' RGB or CMYK */
        APP14_COLXFM_YCC = 1, /* The image is encoded in YCbCr */
        APP14_COLXFM_YCCK = 2, /* The image is encode in YCCK or CMYK */

        MAX_IDENTIFIER = 256,
    };
}
