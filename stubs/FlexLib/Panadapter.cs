// Stand-in for FlexLib, the radio maker's client library: only the members that the program
// calls. See README.md.
namespace Flex.Smoothlake.FlexLib
{
    public class Panadapter
    {
        public string Band { get; internal set; }
        public int RFGain { get; internal set; }
    }
}
