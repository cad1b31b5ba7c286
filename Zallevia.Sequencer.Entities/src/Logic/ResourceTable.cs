/*
 * Collects ResourceType tables by name and keeps the one named "Label" in a separate field. It
 * merges the change events of every registered table into a single ResourceUpdate event. A
 * registered table must raise ResourceTypeChange for ResourceUpdate to fire, because SetArgument
 * subscribes to that event when it registers the table. CanCreateClass reports whether both a
 * Label table and a "Program" table are present.
 */
using System;
using System.Collections.Generic;
using Zallevia.Sequencer.Entities.Events;

namespace Zallevia.Sequencer.Entities.Logic
{
    public class ResourceTable
    {
        /// <summary>
        /// Event zum Anstossen der Aktualisierung eines Ressorucetyps im COntainer.
        /// </summary>
        public event EventHandler ResourceUpdate;

        /// <summary>
        /// Holds every registered table except the one registered under "Label".
        /// </summary>
        public Dictionary<string, ResourceType> RessourceLists { get; private set; }

        private ResourceType _label;

        internal ResourceType Label { get { return _label; } }

        public ResourceTable()
        {
            RessourceLists = new Dictionary<string, ResourceType>();
        }

        /// <summary>
        /// The new Label table gets the source's Id and MaxIndex but none of its arguments, and no
        /// change handler is attached to it. The dictionary is the same instance as the source's,
        /// so tables added later through either object show up in both.
        /// </summary>
        public ResourceTable(ResourceTable resourceTable)
        {
            _label = new ResourceType("Label", resourceTable._label.Id, resourceTable._label.MaxIndex);
            RessourceLists = resourceTable.RessourceLists;
        }

        public bool GetArgumentList(string argument, out ResourceType resourceType)
        {
            // The match is case-sensitive, so "label" falls through to the dictionary lookup.
            if (argument.Equals("Label"))
            {
                resourceType = _label;
                return true;                
            }

            return RessourceLists.TryGetValue(argument, out resourceType);
        }

        /// <summary>
        ///     Registriert den Ressorucetype im Container
        /// </summary>
        public void SetArgument(string argument, ResourceType resourceType)
        {
            // The subscription is made before the table is stored. A duplicate key makes
            // Dictionary.Add throw after this subscription is already in place, and a second
            // "Label" table replaces the field without detaching the first one.
            resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;

            if (argument.Equals("Label"))
            {
                _label = resourceType;
                return;
            }


            RessourceLists.Add(argument, resourceType);
        }

        public bool CanCreateClass()
        {
            ResourceType outResourceType;

            // Needs a Label table plus a dictionary entry under the exact key "Program".
            return _label != null && RessourceLists.TryGetValue("Program", out outResourceType);
        }

        private void ResourceTypeOnResourceTypeChange(object sender, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            // The sender is this table and the event arguments are null, so handlers only learn
            // that some registered table changed.
            if (ResourceUpdate != null) ResourceUpdate(this, null);
        }
    }
}
