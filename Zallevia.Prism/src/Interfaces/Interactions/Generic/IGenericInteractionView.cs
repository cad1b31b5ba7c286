/*
 * Sets and reads back the entity that a generic interaction dialog edits.
 */
namespace Zallevia.Prism.Interfaces.Interactions.Generic
{
    public interface IGenericInteractionView<T>
    {
        void SetEntity( T entity );

        T GetEntity();
    }
}
