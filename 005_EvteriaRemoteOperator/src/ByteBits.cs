/*
 * Wraps a byte so single bits can be read or written by position; Value gives the whole byte.
 */
namespace Evteria.RemoteOperator
{
	public struct ByteBits
	{
        byte bits;

        public ByteBits(byte initialBitValue)
        {
            bits = initialBitValue;
        }

        /// <summary>
        /// Index 0 is the least significant bit; the getter yields 0 or 1, and the setter sets the
        /// bit for any nonzero value.
        /// </summary>
        public int this[int index]
        {
            get
            {
                return (bits & (byte)(1 << index)) >> index;
            }

            set
            {
                if (value != 0) 
                    bits |= (byte)(1 << index);
                else  
                    bits &= (byte)~(1 << index);
            }
        }

        public byte Value {
            get { return this.bits;}
            set {this.bits = value;}
        }
	}
}
