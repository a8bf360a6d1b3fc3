/*
 * Pairs a decimal value for display with an unsigned 16-bit value held alongside it.
 */
namespace Controls.Input
{
    internal struct FiltrStruct
    {
        public decimal Showed;
        public ushort Memory;

        public FiltrStruct(decimal showed, ushort memory)
        {
            Showed = showed;
            Memory = memory;
        }
    }
}
