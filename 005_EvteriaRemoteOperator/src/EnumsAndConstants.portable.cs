/*
 * Declares small value types and enums shared across the remote operator: screen memory layout,
 * queued key and mouse input, operand read/write requests, stop reasons, symbol screen rectangles,
 * remote PLC error kinds and view modes. The file has no behaviour, only fields and enum members.
 */
namespace Evteria.RemoteOperator
{
    public struct DosScreen
    {
        public int Address;
        public int Length;
        public int LineSize;
    }

    public struct KeyEvent
    {
        public bool NeedToBeSent;
        public int KeyID;
    }

    public struct MouseEvent
    {
        public int X;
        public int Y;
        public Utils.en_MouseEvent ButtonStatus;
    }

    struct OperandRequest
    {
        public Utils.en_OperandTypes OperandType;
        public int OperandAddress;
        /// <summary>
        /// Values is an untyped array, so anyone reading it must cast each item to the type its
        /// OperandType implies.
        /// </summary>
        public object[] Values;
    }

    public enum StopReason
    {
        None,
        UserStop,
        Exception
    }

    public struct SymbolsScreenRect
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;
    }

    public enum eRemotePlcException
    {
        GeneralException,
        MissingFile,
        CannotCreateFile,
        UnsupportedPlcModel,
        PlcOsIsTooOld,
        UnexpectedError,
        BadPlcXmlConfiguration,
        InvalidAction
    }

    public enum en_ViewMode
    {
        DisplayOnly,
        DisplayWithCase,
        EnStatus
    }
}
