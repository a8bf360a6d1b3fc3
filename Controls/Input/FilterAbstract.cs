/*
 * Converts in both directions between filter values shown to the user and the words stored in a
 * device, using a table that each subclass provides. Lookups compare values exactly and return 0
 * when a match is missing or not unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Controls.Input {
    abstract class FilterAbstract {
        abstract protected FiltrStruct[] Values { get; }
        abstract public ushort filterMask { get; }

        public IEnumerable<decimal> GetValues() {
            foreach (var value in Values) {
                yield return value.Showed;
            }
        }

        public UInt16 filtr2hex(decimal filtr) {
            IEnumerable<FiltrStruct> data = Values.Where(x => x.Showed == filtr);
            // Both no match and several matches give 0, which is also the stored word of the 0.0
            // entry, so callers cannot tell these cases apart.
            if (data.Count() != 1) return 0;
            return data.First().Memory;
        }

        /// <summary>
        /// The reverse lookup needs an exact stored word; a word with extra low bits set finds no
        /// entry and yields 0.
        /// </summary>
        public decimal hex2filter(UInt16 hex) {
            IEnumerable<FiltrStruct> data = Values.Where(x => x.Memory == hex);
            if (data.Count() != 1) return 0;
            return data.First().Showed;
        }
    }
}
