/*
 * Wraps a uint so single bits can be read or written by position; Value gives the whole word.
 */
namespace Evteria.RemoteOperator
{
	public struct UIntBits
	{
        uint bits;

        public UIntBits(uint initialBitValue)
        {
            bits = initialBitValue;
        }

        /// <summary>
        /// Index 0 is the least significant bit, up to 31. The getter yields 0 or 1 as a long, and
        /// writing any nonzero value sets the bit.
        /// </summary>
        public long this[int index]
        {
            get
            {
                return (bits & (uint)(1 << index)) >> index;
            }

            set
            {
                if (value != 0) 
                    bits |= (uint)(1 << index);
                else  
                    bits &= ~(uint)(1 << index);
            }
        }

        public uint Value {
            get { return this.bits;}
            set {this.bits = value;}
        }
	}
}
