using System;
using System.Collections.Generic;

namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    /// <summary>
    /// The Object Diretory entry is used to define the entities that are required to access the CoE object dictionary.
    /// </summary>
    public struct ObjectEntry
    {
        public ObjectEntry(ushort index, byte subIndex, DataTypes dataType)
        {
            Index = index;
            SubIndex = subIndex;
            DataType = dataType;
        }
        /// <summary>
        /// Object index
        /// </summary>
        public ushort Index { get; set; }

        /// <summary>
        /// Object sub-index
        /// </summary>
        public byte SubIndex { get; set; }
        /// <summary>
        /// Data type used when reading or writing the value at this index and sub-index.
        /// </summary>
        public DataTypes DataType { get; set; }
    }

    /// <summary>
    /// The ObjectDirectory holds the entries required to access the CoE object dictionary, index and subindex. 
    /// </summary>
    public class ObjectDirectory
    {
        /// <summary>
        /// All instances return the same shared dictionary, so an entry added or changed through
        /// one instance is seen by every other. Looking up a type with no entry throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<ObjectDirectoryTypes, ObjectEntry> ObjectDirectoryDictionary 
        {
            get
            {
                return _objectDirectory;
            }
        }
        /// <summary>
        /// Object directoory 
        /// </summary>
        private static Dictionary<ObjectDirectoryTypes, ObjectEntry> _objectDirectory;

        /// <summary>
        /// Constructor of the Object Direcotry class. 
        /// </summary>
        public ObjectDirectory()
        {
            // The dictionary is static, so only the first instance fills it and every later
            // instance reuses the same entries.
            if(_objectDirectory == null)
                InitObjectDir();
        }

        /// <summary>
        /// Initialize the object directory with all the indexes, subindexes and Data Types required
        /// to read and write to de CoE object directory.
        /// </summary>
        private void InitObjectDir()
        {
            // Dictionary.Add throws on a duplicate key, so each ObjectDirectoryTypes value may be
            // registered only once.
            _objectDirectory = new Dictionary<ObjectDirectoryTypes, ObjectEntry>();

            // Every entry uses sub-index 0. The indexes run consecutively from 0x2000 to 0x2012.
            _objectDirectory.Add(ObjectDirectoryTypes.ControlWord, new ObjectEntry(0x2000, 0, DataTypes.DWord));
            _objectDirectory.Add(ObjectDirectoryTypes.StatusWord, new ObjectEntry(0x2001, 0, DataTypes.DWord));
            _objectDirectory.Add(ObjectDirectoryTypes.CommunicationMode, new ObjectEntry(0x2002, 0, DataTypes.Byte));
            _objectDirectory.Add(ObjectDirectoryTypes.OffsetForceSensor, new ObjectEntry(0x2003, 0, DataTypes.Real));
            _objectDirectory.Add(ObjectDirectoryTypes.MotionMode, new ObjectEntry(0x2004, 0, DataTypes.Byte));
            _objectDirectory.Add(ObjectDirectoryTypes.MotionVelocity, new ObjectEntry(0x2005, 0, DataTypes.Real));
            _objectDirectory.Add(ObjectDirectoryTypes.MotionPosition, new ObjectEntry(0x2006, 0, DataTypes.Real));
            _objectDirectory.Add(ObjectDirectoryTypes.ProgramNumber, new ObjectEntry(0x2007, 0, DataTypes.UInt));
            _objectDirectory.Add(ObjectDirectoryTypes.DigitalInputs, new ObjectEntry(0x2008, 0, DataTypes.Byte));
            _objectDirectory.Add(ObjectDirectoryTypes.DigitalOutputs, new ObjectEntry(0x2009, 0, DataTypes.Byte));
            _objectDirectory.Add(ObjectDirectoryTypes.ActualPosition, new ObjectEntry(0x200A, 0, DataTypes.Real));
            _objectDirectory.Add(ObjectDirectoryTypes.ActualForce, new ObjectEntry(0x200B, 0, DataTypes.Real));
            _objectDirectory.Add(ObjectDirectoryTypes.ActualVelocity, new ObjectEntry(0x200C, 0, DataTypes.Real));
            _objectDirectory.Add(ObjectDirectoryTypes.MaximumPosition, new ObjectEntry(0x200D, 0, DataTypes.Real));
            _objectDirectory.Add(ObjectDirectoryTypes.MaximumForce, new ObjectEntry(0x200E, 0, DataTypes.Real));
            _objectDirectory.Add(ObjectDirectoryTypes.NOkReason, new ObjectEntry(0x200F, 0, DataTypes.Word));
            _objectDirectory.Add(ObjectDirectoryTypes.PartNumber, new ObjectEntry(0x2010, 0, DataTypes.UDInt));
            _objectDirectory.Add(ObjectDirectoryTypes.PartNumberOk, new ObjectEntry(0x2011, 0, DataTypes.UDInt));
            _objectDirectory.Add(ObjectDirectoryTypes.PartNumberNOk, new ObjectEntry(0x2012, 0, DataTypes.UDInt));
            // Statistic sits at 0x2100, outside the 0x2000 run, and is the only entry registered
            // with DataTypes.None.
            _objectDirectory.Add(ObjectDirectoryTypes.Statistic, new ObjectEntry(0x2100, 0, DataTypes.None));
        }
    }
}
