/*
 * Lists the coordinate categories: hardware limits, software limits and offsets.
 */
namespace Zallevia.Sequencer.Entities.Logic.Enums
{
    public enum CoordinateTypes
    {
        HardwareLimits,
        SoftwareLimits,
        Offset
    }
}
