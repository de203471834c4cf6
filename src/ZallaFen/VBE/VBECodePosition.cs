/*
 * A position in VBA code, given by module name, line and column.
 */
namespace ZallaFen.VBE
{
    public class VBECodePosition
    {
        public string Modulename { get; set; }
        public int Line { get; set; }
        public int Column { get; set; }

    }
}
