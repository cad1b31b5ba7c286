/*
 * Lists the instruction categories: compare, logic, operation and after-operation.
 */
namespace Zallevia.Sequencer.Entities.Logic.Enums
{
    public enum InstructionTypes
    {
        Compare,
        Logic,
        Operation,
        AfterOperation
    }
}
