/*
 * A three-state flag whose names are written into the generated script.
 */
namespace GardaLix.SwiffChartGenerator
{
    // Bool values
    internal enum SLObjectBool
    {
        NotSet = -1,
        False = 0,
        True = 1
    }
}
