/*
 * Supplies one filter table to the shared lookup in FilterAbstract, pairing each value shown to
 * the user with the 16-bit word stored in the device. The base class does all the lookups, so this
 * file only provides the table and the mask width.
 */
using System;

namespace Controls.Input {
    /// <summary>
    /// Uses its table with the lookups inherited from FilterAbstract, so filtr2hex(0.5m) returns
    /// 3616 and hex2filter(3616) returns 0.5.
    /// </summary>
    class Filter : FilterAbstract {
        /// <summary>
        /// Each entry pairs a displayed value with a stored word, and every stored word here
        /// appears only once, which hex2filter needs. The stored words do not rise with the
        /// displayed value (0.4 maps to 6656, but 0.5 maps to 3616), so entries are matched only by
        /// exact equality. Adding a row whose stored word repeats an existing one makes both rows
        /// unreachable by hex2filter.
        /// </summary>
        private FiltrStruct[] _Values = {
                           new FiltrStruct (0.0m , 0
                                            ),
                           new FiltrStruct (0.1m , 1536
                                            ),
                           new FiltrStruct (0.2m , 3328
                                            ),
                           new FiltrStruct (0.3m , 4864
                                            ),
                           new FiltrStruct (0.4m , 6656
                                            ),
                           new FiltrStruct (0.5m , 3616
                                            ),
                           new FiltrStruct (0.6m , 4384
                                            ),
                           new FiltrStruct (0.7m , 5152
                                            ),
                           new FiltrStruct (0.8m , 5920
                                            ),
                           new FiltrStruct (0.9m , 6688
                                            ),
                           new FiltrStruct (1.0m , 7456
                                            ),
                           new FiltrStruct (1.2m , 4672
                                            ),
                           new FiltrStruct (1.5m , 5952
                                            ),
                           new FiltrStruct (2.0m , 8000
                                            ),
                           new FiltrStruct (2.5m , 9792
                                            ),
                           new FiltrStruct (3.0m , 11840
                                            ),
                           new FiltrStruct (4.0m , 9824
                                            ),
                           new FiltrStruct (5.0m , 12128
                                            ),
                           new FiltrStruct (6.0m , 14688
                                            ),
                           new FiltrStruct (7.0m , 17248
                                            ),
                           new FiltrStruct (8.0m , 13696
                                            ),
                           new FiltrStruct (9.0m , 15488
                                            ),
                           new FiltrStruct (10.0m, 17024
                                            ),
                           new FiltrStruct (12.0m, 20608
                                            ),
                           new FiltrStruct (15.0m, 18592
                                            ),
                           new FiltrStruct (20.0m, 24480
                                            ),
                           new FiltrStruct (25.0m, 22976
                                            ),
                           new FiltrStruct (30.0m, 27584
                                            )
        };

        /// <summary>
        /// Returns the same array instance on every call, so the lookups always see this exact
        /// table.
        /// </summary>
        protected override FiltrStruct[] Values {
            get { return _Values; }
        }
        /// <summary>
        /// The mask keeps the upper 11 bits; every stored word in the table has its low five bits
        /// clear, so applying the mask leaves each of them unchanged.
        /// </summary>
        public override UInt16 filterMask { get { return 0xFFE0; } }
    }
}
