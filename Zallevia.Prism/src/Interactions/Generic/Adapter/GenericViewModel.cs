/*
 * Holds one entity for a generic interaction view and announces changes made through SetEntity.
 */
using System.ComponentModel;
using Zallevia.Prism.Interfaces.Interactions.Generic.Adapter;

namespace Zallevia.Prism.Interactions.Generic.Adapter
{
    public class GenericViewModel<T> : IGenericViewModel<T>
    {
        /// <summary>
        /// Setting Entity directly raises no PropertyChanged; only SetEntity does.
        /// </summary>
        public T Entity { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void SetEntity( T entity ) {
            Entity = entity;
            OnPropertyChanged("Entity");
        }

        public T GetEntity() {
            return Entity;
        }

        /// <summary>
        /// The handler is copied first so that an unsubscribe between the null check and the call
        /// cannot make the call go through null.
        /// </summary>
        private void OnPropertyChanged(string property) {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }
    }
}
