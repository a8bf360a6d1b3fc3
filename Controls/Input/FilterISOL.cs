/*
 * Provides a second filter table for the shared lookup in FilterAbstract. Its displayed values
 * pair with stored words that all have the low byte clear, which matches the 0xFF00 mask it
 * reports. The private enum lists the same stored words in hex, one member per displayed value.
 */
using System;

namespace Controls.Input {
    class FilterISOL : FilterAbstract {
        /// <summary>
        /// Every stored word is unique, so hex2filter finds exactly one entry for each; e.g.
        /// filtr2hex(1.5m) returns 11520 (0x2D00) and hex2filter(11520) returns 1.5. The words are
        /// not ordered by displayed value, so 0.7 gives 7168, below the 11008 of 0.6.
        /// </summary>
        private FiltrStruct[] _Values = {
                           new FiltrStruct (0.0m , 0
                                            ),
                           new FiltrStruct (0.1m , 1536
                                            ),
                           new FiltrStruct (0.2m , 2560
                                            ),
                           new FiltrStruct (0.3m , 4864
                                            ),
                           new FiltrStruct (0.4m , 6912
                                            ),
                           new FiltrStruct (0.5m , 8960
                                            ),
                           new FiltrStruct (0.6m , 11008
                                            ),
                           new FiltrStruct (0.7m , 7168
                                            ),
                           new FiltrStruct (0.8m , 9216
                                            ),
                           new FiltrStruct (1.0m , 11264
                                            ),
                           new FiltrStruct (1.5m , 11520
                                            ),
                           new FiltrStruct (2.0m , 15616
                                            ),
                           new FiltrStruct (3.0m , 17920
                                            ),
                           new FiltrStruct (5.0m , 24320
                                            ),
                           new FiltrStruct (10.0m, 38400
                                            ),
                           new FiltrStruct (20.0m, 59136
                                            )
        };

        /// <summary>
        /// Each member equals the stored word of the table entry with the matching displayed value,
        /// such as isol_f_1_5 with 0x2D00 = 11520.
        /// </summary>
        private enum FilterISO_Hodnoty {
            isol_f_0_0  = 0x0000,
            isol_f_0_1  = 0x0600,
            isol_f_0_2  = 0x0A00,
            isol_f_0_3  = 0x1300,
            isol_f_0_4  = 0x1B00,
            isol_f_0_5  = 0x2300,
            isol_f_0_6  = 0x2B00,
            isol_f_0_7  = 0x1C00,
            isol_f_0_8  = 0x2400,
            isol_f_1_0  = 0x2C00,
            isol_f_1_5  = 0x2D00,
            isol_f_2_0  = 0x3D00,
            isol_f_3_0  = 0x4600,
            isol_f_5_0  = 0x5F00,
            isol_f_10 =  0x9600,
            isol_f_20 =  0xE700
        };

        protected override FiltrStruct[] Values {
            get { return _Values; }
        }
        /// <summary>
        /// The mask keeps only the high byte; every stored word in the table has its low byte
        /// clear, so applying the mask leaves each of them unchanged.
        /// </summary>
        public override UInt16 filterMask { get { return 0xFF00; } }
    }
}
