/*
 * Names twelve data types; None comes first, so the default value 0 selects no type.
 */
using System;

namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public enum DataTypes
    {
        None,
        Bool,
        SInt,
        USInt,
        Int,
        UInt,
        DInt,
        UDInt,
        Byte,
        Word,
        DWord,
        Real,
    }
}
