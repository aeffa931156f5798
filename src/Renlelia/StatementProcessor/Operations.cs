namespace Renlelia.StatementProcessor
{
    /// <summary>Algoritmic names for runtime logics</summary>
    public enum Operations
    {
        /// <summary>No operation - do nothing</summary>
        None = 0,

        /// <summary>Compare if operand less then</summary>
        Less = 0x1,
        /// <summary>Compare if operand more than</summary>
        More = 0x2,
        /// <summary>Compare if operand less then or eventually equal</summary>
        LessOrEqual = 0x3,
        /// <summary>Compare if operand more then or eventually equal</summary>
        MoreOrEqual = 0x4,
        /// <summary>Compare if operand equal</summary>
        Equal = 0x5,
        /// <summary>Compare if operand not equal</summary>
        NotEqual = 0x6,

        /// <summary>Bitmask</summary>
        And = 0x7,
        /// <summary>Bitmask</summary>
        Or = 0x8,

        /// <summary>Substract second value from first</summary>
        Subtraction = 0x10,
        /// <summary>Add second to first value</summary>
        Addition = 0x11,

        /// <summary>Divide first by second value</summary>
        Division = 0x20,
        /// <summary>Multiple first by second value</summary>
        Multiplication = 0x21,
        /// <summary>Get module if division of first by second value</summary>
        Module = 0x22,

        /// <summary>Degree operation</summary>
        Degree = 0x30,

        /// <summary>Get field of a structure</summary>
        GetField = 0xF0,
        /// <summary>Get element of an array</summary>
        GetElement = 0xF1,
        /// <summary>Call function</summary>
        Call = 0xF2,
        /// <summary>Make NOT logical operation</summary>
        Not = 0xF3
    }
}
